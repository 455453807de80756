// Stand-in for Perseus (host application): the vector graphics layer. Not the real Perseus.
using System.Collections.Generic;
using Maps.Plugins.Interfaces.VectorGraphics;
using BaseLength = Fei.Applications.Perseus.Base.Types.Length;

namespace Fei.Applications.Perseus.Project.VectorGraphics
{
    /// <summary>
    /// A visible layer drawing vector graphics objects.
    /// </summary>
    public class VectorGraphicsLayer : VisibleLayerBase
    {
        private BaseLength? minVisibleLength;

        public List<VectorGraphicsObject> VectorGraphics { get; } = new List<VectorGraphicsObject>();

        public BaseLength? MinVisibleLength { get { return minVisibleLength; } set { SetProperty(ref minVisibleLength, value); } }
    }
}
