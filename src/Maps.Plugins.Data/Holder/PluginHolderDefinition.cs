/*
 * Loads a holder definition from its XML file into a serializable object holding the timestamp,
 * version, name, GUID, holder offset, holder-level acquisition parameters and the fiducial
 * definitions keyed by GUID. Subclasses supply typed parameter parsing and the fiducial factory.
 * The holder-level parameters are read before any fiducial and passed to each fiducial reader.
 * CopyFromDefinition instead takes the values of another definition and shares its fiducial
 * objects. Load errors are rewrapped in a HolderDefinitionException that keeps the original as its
 * inner exception.
 */
using Fei.Applications.Perseus.Base.Types;
using Fei.Applications.Perseus.HolderManager;
using Maps.Common.Extensions;
using Maps.Plugins.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace Maps.Plugins.Data.Holder
{
    /// <summary>
    /// Adds the source XML path so the holder provider can copy that file into a project when
    /// saving.
    /// </summary>
    public interface IPluginHolderDefinition : IHolderDefinition
    {
        string OriginalDefinitionXmlFilePath { get; set; }
    }

    [DataContract(IsReference = true, Namespace = "Maps.Plugins.Manager")]
    public abstract class PluginHolderDefinition<T>: IPluginHolderDefinition where T : class
    {
        /// <summary>
        /// Null when the XML has no holder-level AcquisitionParameters element. It is serialized
        /// with the definition but not copied by CopyFromDefinition.
        /// </summary>
        [DataMember]
        private T globalFiducialParameters;

        #region Abstract methods
        protected abstract T ReadAcquisitionParameters(XmlNode parametersNode);
        protected abstract PluginFiducialDefinition<T> ReadFiducialDefinition(
            XmlNode fiducialDefinitionNode, T masterFiducialParameters, string holderDefinitionFolderPath);
        #endregion

        // The path of the holder definition xml file used to load this definition.
        [DataMember]
        public string OriginalDefinitionXmlFilePath { get; set; }

        /// <summary>
        /// Starts with an empty dictionary so FiducialDefinitions is not null before a load or
        /// copy.
        /// </summary>
        protected PluginHolderDefinition()
        {
            this.FiducialDefinitions = new Dictionary<Guid, IFiducialDefition>();
        }

        protected void LoadFromDefinitionFile(string definitionFilePath)
        {
            // Recorded before parsing, so the path remains set even when loading fails.
            this.OriginalDefinitionXmlFilePath = definitionFilePath;
            try
            {
                // Path to holder definition folder, used to disovery of referenced definition files. 
                var holderDefinitionFolderPath = Path.GetDirectoryName(definitionFilePath);

                var xmlDocumnet = new XmlDocument();
                xmlDocumnet.Load(definitionFilePath);

                var hDefNode = xmlDocumnet.DocumentElement;

                var timestapNode = hDefNode.SelectSingleNode("DefinitionTimeStamp");
                if (timestapNode != null)
                {
                    // Timestamp of the definition.
                    try
                    {
                        // The timestamp is mandatory and, after trimming, must match the
                        // yyyy-MM-dd HH:mm:ss layout exactly; any other layout throws and is
                        // reported with the expected format.
                        this.DefinitionTimeStamp = DateTime.ParseExact(
                            timestapNode.InnerText.Trim(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        throw new HolderDefinitionException("Incorrect format of timestamp. Use yyyy-MM-dd HH:mm:ss.");
                    }
                }
                else
                {
                    throw new HolderDefinitionException("Timestamp not defined.");
                }

                // Version of the definition.
                this.DefinitionVersion = DefinitionUtils.ReadVersion(hDefNode,
                    "DefinitionVersion", "Definition version missing.",
                    "Incorrect specification of the definition version", includeMinorPart: true);

                // Holder name and guid.
                this.Name = DefinitionUtils.ReadName(hDefNode);
                // From here on the catch block can add the holder GUID to its message.
                this.HolderGuid = DefinitionUtils.ReadGuid(hDefNode);

                // Holder offset.
                var offsetNode = hDefNode.SelectSingleNode("HolderOffset");
                // The default passed in is a Position with zero lengths and angle and null
                // remaining parts; .Value unwraps the nullable result.
                this.HolderOffset = DefinitionUtils.ReadPosition(
                    offsetNode, "Holder offset definition error", false,
                    new Position(default(Length), default(Length), default(Length), default(Angle), null, null)).Value;

                // Read acquisition parameters.
                var acquParamNode = hDefNode.SelectSingleNode("AcquisitionParameters");
                if (acquParamNode != null)
                {
                    this.globalFiducialParameters = this.ReadAcquisitionParameters(acquParamNode);
                }
                else
                {
                    this.globalFiducialParameters = null;
                }

                // Load fiducial defintions.
                this.FiducialDefinitions = new Dictionary<Guid, IFiducialDefition>();

                // Fiducials are read in document order. A later one with the same GUID overwrites
                // the earlier entry, because the indexer replaces instead of throwing.
                foreach (XmlNode fiducialNode in hDefNode.SelectNodes("FiducialDefinitions/Fiducial"))
                {
                    var fDef = this.ReadFiducialDefinition(fiducialNode, this.globalFiducialParameters, holderDefinitionFolderPath);
                    this.FiducialDefinitions[fDef.FiducialGuid] = fDef;
                }
            }
            catch (Exception ex)
            {
                var sbMsg = new StringBuilder("Cannot read definition of holder");

                if (this.HolderGuid != Guid.Empty)
                {
                    sbMsg.Append(" [" + this.HolderGuid.ToString() + "]");
                }

                // Unlike the fiducial and image wrappers, this one keeps the original exception as
                // InnerException.
                sbMsg.Append(". Error:\r\n" + ex.Message);

                throw new HolderDefinitionException(sbMsg.ToString(), ex);
            }
        }

        /// <summary>
        /// A null source leaves only an empty dictionary. Otherwise the fiducial objects are
        /// shared, not cloned, and Add throws ArgumentException if two of them report the same
        /// FiducialGuid.
        /// </summary>
        protected void CopyFromDefinition(IHolderDefinition holderDefinition)
        {
            this.FiducialDefinitions = new Dictionary<Guid, IFiducialDefition>();

            if (holderDefinition != null)
            {
                this.Name = holderDefinition.Name;
                this.HolderGuid = holderDefinition.HolderGuid;
                this.DefinitionTimeStamp = holderDefinition.DefinitionTimeStamp;
                this.DefinitionVersion = holderDefinition.DefinitionVersion;
                this.HolderOffset = holderDefinition.HolderOffset;

                foreach (var fiducialDefition in holderDefinition.FiducialDefinitions.Values)
                {
                    this.FiducialDefinitions.Add(fiducialDefition.FiducialGuid, fiducialDefition);
                }
            }
        }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public Guid HolderGuid { get; private set; }

        [DataMember]
        public DateTime DefinitionTimeStamp { get; private set; }

        [DataMember]
        public Version DefinitionVersion { get; private set; }

        [DataMember]
        public Position HolderOffset { get; protected set; }

        [DataMember]
        public IDictionary<Guid, IFiducialDefition> FiducialDefinitions { get; private set; }
    }
}
