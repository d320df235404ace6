/// <summary>
/// Lowercase media kind names; Upload compares its lowercased mediaType against Image and Vector.
/// </summary>
public static class LornerixObjectType
{
    public const string Image = "image";
    public const string Video = "video";
    public const string Vector = "vector";
    public const string Audio = "audio";
}
