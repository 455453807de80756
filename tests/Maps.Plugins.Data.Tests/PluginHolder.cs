/*
 * Defines the plugin-side types that the holder tests load. ScanParameters is a data contract read
 * from an XML node, with a master set of parameters passed in for fields the node may lack. The
 * holder definition reads its own parameters with no master and builds fiducials that receive the
 * holder's parameters as their master. TestHolderProvider points the base provider at a folder and
 * a plugin Guid and loads each definition path as a TestHolderDefinition.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using Fei.Applications.Perseus.HolderManager;
using Maps.Plugins.Data.Holder;
using Maps.Plugins.Interfaces;

namespace Maps.Plugins.Data.Tests
{
    // The plugin's part: its acquisition parameters, holder and fiducial definitions and holder provider.
    [DataContract(Namespace = "Maps.Plugins.Tests")]
    public class ScanParameters
    {
        [DataMember]
        public double DwellTime { get; set; }

        [DataMember]
        public int Resolution { get; set; }

        /// <summary>
        /// A null node returns the master object itself, which may be null. Otherwise each field is
        /// read with the master's value as the last argument, and a null result becomes 0.
        /// </summary>
        public static ScanParameters Read(XmlNode node, ScanParameters master)
        {
            return node == null ? master : new ScanParameters
            {
                DwellTime = DefinitionUtils.ReadDouble(node, "DwellTime", null, "Invalid DwellTime", master?.DwellTime) ?? 0,
                Resolution = DefinitionUtils.ReadInt(node, "Resolution", null, "Invalid Resolution", master?.Resolution) ?? 0
            };
        }
    }

    [DataContract(IsReference = true, Namespace = "Maps.Plugins.Tests")]
    public class TestHolderDefinition : PluginHolderDefinition<ScanParameters>
    {
        public TestHolderDefinition(string definitionFilePath)
        {
            LoadFromDefinitionFile(definitionFilePath);
        }

        protected override ScanParameters ReadAcquisitionParameters(XmlNode parametersNode)
        {
            // Holder-level parameters have no master, so a missing node gives null.
            return ScanParameters.Read(parametersNode, null);
        }

        protected override PluginFiducialDefinition<ScanParameters> ReadFiducialDefinition(
            XmlNode fiducialDefinitionNode, ScanParameters masterFiducialParameters, string holderDefinitionFolderPath)
        {
            return new TestFiducialDefinition(fiducialDefinitionNode, masterFiducialParameters, holderDefinitionFolderPath);
        }
    }

    [DataContract(IsReference = true, Namespace = "Maps.Plugins.Tests")]
    public class TestFiducialDefinition : PluginFiducialDefinition<ScanParameters>
    {
        public TestFiducialDefinition(XmlNode definitionNode, ScanParameters holderParameters, string holderDefinitionFolderPath)
            : base(definitionNode, holderParameters, holderDefinitionFolderPath)
        {
        }

        protected override ScanParameters ReadAcquisitionParameters(XmlNode parametersNode, ScanParameters masterParameters)
        {
            // The holder's parameters, handed in through the constructor, are used as the master
            // for this fiducial.
            return ScanParameters.Read(parametersNode, masterParameters);
        }
    }

    public class TestHolderProvider : PluginHolderProvider<TestHolderDefinition>
    {
        public TestHolderProvider(string holderFolder, Guid pluginGuid)
        {
            // Sets the base provider's protected fields directly, since there are no constructor
            // arguments to pass them through.
            holderDefinitionFolderPath = holderFolder;
            pluginDescriptor = new Descriptor { PluginGuid = pluginGuid };
        }

        protected override IHolderDefinition LoadHolderDefinition(string holderDefinitionPath)
        {
            return new TestHolderDefinition(holderDefinitionPath);
        }

        /// <summary>
        /// Carries only the plugin Guid.
        /// </summary>
        private class Descriptor : IPluginDescriptor
        {
            public Guid PluginGuid { get; set; }
        }
    }
}
