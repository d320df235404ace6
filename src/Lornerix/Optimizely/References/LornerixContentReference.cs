/*
 * Builds the content reference of a library file. The upload answers with the media content's own
 * id as the file id, so the file id is the content id.
 */
using EPiServer.Core;

namespace Lornerix.Optimizely.References;

public static class LornerixContentReference
{
    public static ContentReference FromFileId(int fileId) => new ContentReference(fileId);
}
