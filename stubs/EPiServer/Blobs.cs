/*
 * Stand-in for the CMS host: an in-memory blob store. A blob is named by its container URI and
 * a random file name; what is written becomes readable when the write stream is closed.
 */
using System.Collections.Concurrent;

namespace EPiServer.Framework.Blobs
{
    public class Blob
    {
        private readonly ConcurrentDictionary<Uri, byte[]> _store;

        public Blob(Uri id, ConcurrentDictionary<Uri, byte[]> store)
        {
            ID = id;
            _store = store;
        }

        public Uri ID { get; }

        public Stream OpenRead() =>
            new MemoryStream(_store.TryGetValue(ID, out var bytes) ? bytes : Array.Empty<byte>(), false);

        public Stream OpenWrite() => new CommitStream(bytes => _store[ID] = bytes);

        private sealed class CommitStream : MemoryStream
        {
            private readonly Action<byte[]> _commit;

            public CommitStream(Action<byte[]> commit)
            {
                _commit = commit;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _commit(ToArray());
                }
                base.Dispose(disposing);
            }
        }
    }

    public interface IBlobFactory
    {
        Blob CreateBlob(Uri container, string extension);

        Blob GetBlob(Uri id);
    }

    public class InMemoryBlobFactory : IBlobFactory
    {
        private readonly ConcurrentDictionary<Uri, byte[]> _store = new();

        public Blob CreateBlob(Uri container, string extension) =>
            new Blob(new Uri(container, Guid.NewGuid().ToString("N") + extension), _store);

        public Blob GetBlob(Uri id) => new Blob(id, _store);
    }
}
