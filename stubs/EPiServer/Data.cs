/*
 * Stand-in for the CMS host: dynamic data stores kept in memory, one per type, holding each
 * saved object as JSON under its identity.
 */
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;

namespace EPiServer.Data
{
    public class Identity
    {
        public Guid ExternalId { get; set; }

        public static Identity NewIdentity() => new Identity { ExternalId = Guid.NewGuid() };

        public override string ToString() => ExternalId.ToString();
    }
}

namespace EPiServer.Data.Dynamic
{
    public interface IDynamicData
    {
        Identity Id { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class EPiServerDataStoreAttribute : Attribute
    {
        public string? StoreName { get; set; }

        public bool AutomaticallyRemapStore { get; set; }
    }

    public class DynamicDataStore
    {
        private readonly ConcurrentDictionary<Guid, string> _records = new();

        public DynamicDataStore(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IEnumerable<T> LoadAll<T>() =>
            _records.Values.Select(json => JsonSerializer.Deserialize<T>(json)!).ToList();

        public Identity Save(object value)
        {
            var data = value as IDynamicData;
            if (data != null && (data.Id == null || data.Id.ExternalId == Guid.Empty))
            {
                data.Id = Identity.NewIdentity();
            }
            var id = data?.Id ?? Identity.NewIdentity();
            // The stub keeps each record as System.Text.Json text in memory rather than in the
            // CMS's database, so only what that serializer writes and reads back survives a save.
            _records[id.ExternalId] = JsonSerializer.Serialize(value, value.GetType());
            return id;
        }

        public void DeleteAll() => _records.Clear();
    }

    public class DynamicDataStoreFactory
    {
        private readonly ConcurrentDictionary<string, DynamicDataStore> _stores = new();

        public static DynamicDataStoreFactory Instance { get; set; } = new DynamicDataStoreFactory();

        public DynamicDataStore? GetStore(Type type) =>
            _stores.TryGetValue(StoreName(type), out var store) ? store : null;

        public DynamicDataStore CreateStore(Type type) =>
            _stores.GetOrAdd(StoreName(type), name => new DynamicDataStore(name));

        private static string StoreName(Type type) =>
            type.GetCustomAttribute<EPiServerDataStoreAttribute>()?.StoreName ?? type.FullName!;
    }

    public static class DynamicDataStoreExtensions
    {
        public static DynamicDataStore GetOrCreateStore(this Type type) =>
            DynamicDataStoreFactory.Instance.CreateStore(type);
    }
}
