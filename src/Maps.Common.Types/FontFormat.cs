namespace Maps.Common.Types
{
    /// <summary>
    /// The font format of the text of an annotation or measurement layer.
    /// </summary>
    public class FontFormat
    {
    }
}
