namespace RalleNix
{
    /// <summary>
    /// Marks the assembly that holds the embedded images under RalleNix.Assets.Images.
    /// </summary>
    public class EmbeddedImages
    {
    }
}
