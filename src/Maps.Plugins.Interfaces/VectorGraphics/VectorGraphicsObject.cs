namespace Maps.Plugins.Interfaces.VectorGraphics
{
    /// <summary>
    ///     A graphic element of an annotation layer.
    /// </summary>
    public class VectorGraphicsObject
    {
    }
}
