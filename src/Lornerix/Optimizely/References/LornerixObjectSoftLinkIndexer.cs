/*
 * Declares three soft-link indexers, one per library property value type, registered with the CMS.
 * Each hands off to a shared helper that yields at most one soft link, from the owning content to
 * a content reference built from the file id. Through this, the CMS reference reports show which
 * content uses which library file.
 */
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using EPiServer.SpecializedProperties;
using Lornerix.Optimizely.Models;

namespace Lornerix.Optimizely.References;

/// <summary>
/// Reports the Lornerix file held by a property as a soft link of the owning content.
/// </summary>
[ServiceConfiguration(typeof(IPropertySoftLinkIndexer))]
public class LornerixObjectSoftLinkIndexer : IPropertySoftLinkIndexer<LornerixObject>
{
    public IEnumerable<SoftLink> ResolveReferences(LornerixObject propertyValue, IContent owner)
        => LornerixSoftLinkHelper.Resolve(propertyValue, owner);
}

/// <inheritdoc cref="LornerixObjectSoftLinkIndexer"/>
[ServiceConfiguration(typeof(IPropertySoftLinkIndexer))]
public class LornerixImageMediaDataSoftLinkIndexer : IPropertySoftLinkIndexer<LornerixImageMediaData>
{
    public IEnumerable<SoftLink> ResolveReferences(LornerixImageMediaData propertyValue, IContent owner)
        => LornerixSoftLinkHelper.Resolve(propertyValue, owner);
}

/// <inheritdoc cref="LornerixObjectSoftLinkIndexer"/>
[ServiceConfiguration(typeof(IPropertySoftLinkIndexer))]
public class LornerixSvgMediaDataSoftLinkIndexer : IPropertySoftLinkIndexer<LornerixSvgMediaData>
{
    public IEnumerable<SoftLink> ResolveReferences(LornerixSvgMediaData propertyValue, IContent owner)
        => LornerixSoftLinkHelper.Resolve(propertyValue, owner);
}

internal static class LornerixSoftLinkHelper
{
    /// <summary>
    /// Yields nothing when FileId is null, zero or negative.
    /// </summary>
    public static IEnumerable<SoftLink> Resolve(LornerixObjectBase? value, IContent owner)
    {
        if (value?.FileId is null || value.FileId.Value <= 0)
        {
            yield break;
        }

        // OwnerLanguage is null when the owner does not implement ILocale. The link is recorded as
        // a PageLinkReference.
        yield return new SoftLink
        {
            OwnerContentLink = owner.ContentLink,
            OwnerLanguage = (owner as ILocale)?.Language,
            ReferencedContentLink = LornerixContentReference.FromFileId(value.FileId.Value),
            SoftLinkType = ReferenceType.PageLinkReference
        };
    }
}
