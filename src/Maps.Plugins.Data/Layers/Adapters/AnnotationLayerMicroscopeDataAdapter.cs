/*
 * Exposes the microscope details stored with an annotation layer through the plugin interface by
 * forwarding every property get and set to the wrapped project object. It keeps no state besides
 * that one reference, so reads always reflect the project data and writes land there directly. The
 * Length alias pins Focus to the Perseus base length type.
 */
namespace Maps.Plugins.Data.Layers.Adapters
{
    using System;

    using Fei.Applications.Perseus.Project;
    using Fei.Applications.Perseus.Base.Types;

    using Maps.Common.Types;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.DataTypes;

    using Length = Fei.Applications.Perseus.Base.Types.Length;

    public class AnnotationLayerMicroscopeDataAdapter :  IAnnotationLayerMicroscopeData
    {
        /// <summary>
        /// The wrapped project object, set once in the constructor and dereferenced by every
        /// property.
        /// </summary>
        private AnnotationLayerMicroscopeData projectData;

        public AnnotationLayerMicroscopeDataAdapter(AnnotationLayerMicroscopeData projectData)
        {
            this.projectData = projectData;
        }

        public Guid PluginGuid
        {
            get { return projectData.PluginGuid; }
            set { projectData.PluginGuid = value; }
        }

        public string ComputerName
        {
            get { return projectData.ComputerName; }
            set { projectData.ComputerName = value; }
        }

        public string MicroscopeModel
        {
            get { return projectData.MicroscopeModel; }
            set { projectData.MicroscopeModel = value; }
        }

        public Version MicroscopeVersion
        {
            get { return projectData.MicroscopeVersion; }
            set { projectData.MicroscopeVersion = value;}
        }

        public Version ApplicationVersion
        {
            get { return projectData.ApplicationVersion; }
            set { projectData.ApplicationVersion = value; }
        }

        public Length? Focus
        {
            get { return projectData.Focus; }
            set { projectData.Focus = value; }
        }
    }
}
