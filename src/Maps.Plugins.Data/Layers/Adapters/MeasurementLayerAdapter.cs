/*
 * Presents a project measurement layer to plugins, reading the weakly held layer and converting
 * project types to plugin types on each access. The measurement kind is mapped from the project
 * enum to the plugin enum. The points are copied into a new list on every read, so editing that
 * list leaves the layer unchanged. Font format passes through unchanged.
 */
namespace Maps.Plugins.Data.Layers.Adapters
{
    using System.Collections.Generic;
    using Fei.Applications.Perseus.Project;
    using FeiBase = Fei.Types;
    using Maps.Plugins.Interfaces;
    using Maps.Common.Extensions;
    using Fei.Applications.Perseus.Base.Types;
    using Fei.Applications.Perseus.Project.VectorGraphics;
    using Maps.Common.Types;
    using Maps.Plugins.Interfaces.VectorGraphics;

    /// <summary>
    /// Provides an adapter layer that presents and handle Measurement Layers.
    /// </summary>
    public class MeasurementLayerAdapter : VisibleLayerAdapter, IMeasurementLayer
    {
        public MeasurementLayerAdapter(Fei.Applications.Perseus.Project.ILayer layer)
            : base(layer)
        {
        }

        /// <summary>
        /// Gets the private MeasurementLayer member.
        /// </summary>
        protected MeasurementLayer MeasurementLayer
        {
            get
            {
                // Because of the as cast, this is null when the layer is not a MeasurementLayer or
                // has been collected, and the members below then fail on dereference.
                return this.Layer as MeasurementLayer;
            }
        }

        /// <summary>
        /// Gets or sets the font format of the layer.
        /// </summary>
        public FontFormat FontFormat
        {
            get
            {
                return MeasurementLayer.FontFormat;
            }
            set
            {
                MeasurementLayer.FontFormat = value;
            }
        }

        public Maps.Plugins.Interfaces.MeasurementType MeasurementType
        {
            get
            {
                switch( MeasurementLayer.MeasurementType )
                {
                    case Fei.Applications.Perseus.Project.MeasurementType.Line:
                        return Maps.Plugins.Interfaces.MeasurementType.Line;
                    case Fei.Applications.Perseus.Project.MeasurementType.Rectangle:
                        return Maps.Plugins.Interfaces.MeasurementType.Rectangle;
                    case Fei.Applications.Perseus.Project.MeasurementType.PolyLine:
                        return Maps.Plugins.Interfaces.MeasurementType.PolyLine;
                    // Only Line, Rectangle and PolyLine have plugin counterparts; any other
                    // project type makes this getter throw, naming the type.
                    default:
                        throw new System.NotSupportedException( string.Format( "Measurement type {0} not supported for plugins", MeasurementLayer.MeasurementType.ToString() ));
                }
            }
        }

        public IList<Position> Points
        {
            get
            {
                List<Position> result = new List<Position>();
                foreach( FeiBase.PointLength point in MeasurementLayer.MeasurementPoints )
                {
                    // Each Position is built from just the point's X and Y, each converted with
                    // ToBaseType.
                    result.Add( new Position( point.X.ToBaseType(), point.Y.ToBaseType() ));
                }

                return result;
            }
        }
    }
}
