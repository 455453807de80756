/*
 * Parses a fiducial and its reference and guidance images from holder-definition XML into
 * data-contract objects stored with the holder. The generic fiducial definition reads its name,
 * GUID, prompt flag and optional stage angle. It leaves the acquisition parameters to a subclass
 * together with the holder-level parameters, then builds a mandatory reference image and an
 * optional guidance image. Both image types look for their file relative to the holder definition
 * folder and then in a subfolder named by the fiducial GUID. Each constructor rethrows any failure
 * as a HolderDefinitionException naming whatever was read before the error.
 */
using Fei.Applications.Perseus.HolderManager;
using Maps.Common.Extensions;
using Maps.Plugins.Interfaces;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Fei.Applications.Perseus.Base.Types;
using System.Windows;

namespace Maps.Plugins.Data.Holder
{
    /// <summary>
    /// IsReference = true makes the data-contract serializer keep object identity, so one
    /// definition reached through several references is written once.
    /// </summary>
    [DataContract(IsReference = true, Namespace = "Maps.Plugins.Manager")]
    public abstract class PluginFiducialDefinition<T>: IFiducialDefition where T : class
    {
        [DataMember]
        public string Name { get; protected set; }

        [DataMember]
        public Guid FiducialGuid { get; protected set; }

        [DataMember]
        public IFiducialReferenceImage ReferenceImage { get; private set; }

        [DataMember]
        public IFiducialGuidanceImage GuidanceImage { get; private set; }

        [DataMember]
        public bool PromptForUser { get; private set; }

        [DataMember]
        public object FiducialParameters { get; protected set; }

        [DataMember]
        public Angle? RequiredStageAngle { get; private set; }

        /// <summary>
        /// Subclass hook that builds the typed parameters. parametersNode is null when the fiducial
        /// has no AcquisitionParameters element, and masterParameters is the holder-level object,
        /// which may itself be null.
        /// </summary>
        protected abstract T ReadAcquisitionParameters(XmlNode parametersNode, T masterParameters);
        
        /// <summary>
        /// Name and FiducialGuid are read first so the catch block can include them in its message
        /// if any later step fails.
        /// </summary>
        public PluginFiducialDefinition(XmlNode definitionNode, T holderFiducialParameters, string holderDefinitionFolderPath)
        {
            try
            {
                this.Name = DefinitionUtils.ReadName(definitionNode);
                this.FiducialGuid = DefinitionUtils.ReadGuid(definitionNode, "Guid");
                // PromptForUser defaults to true when the element is absent.
                this.PromptForUser = DefinitionUtils.ReadBool(definitionNode, "PromptForUser", defaultValue: true);

                var requiredAngle = DefinitionUtils.ReadAngle(definitionNode, "RequiredStageAngle", null,
                    "Invalid definition of the required stage angle", true);

                // A missing angle stays null rather than becoming a zero angle.
                this.RequiredStageAngle = requiredAngle != null ? requiredAngle.ToBaseType() : (Angle?) null;

                var acquParamNode = definitionNode.SelectSingleNode("AcquisitionParameters");
                this.FiducialParameters = this.ReadAcquisitionParameters(acquParamNode, holderFiducialParameters);

                // Reference image.
                var refImageNode = definitionNode.SelectSingleNode("ReferenceImage");

                // Reference image definition is mandatory.
                if (refImageNode == null)
                {
                    throw new HolderDefinitionException(
                        "Missing reference image definition");
                }

                this.ReferenceImage = new PluginReferenceImageDefinition(
                    refImageNode, this.FiducialGuid, holderDefinitionFolderPath);

                // Guidance image.
                var guideImageNode = definitionNode.SelectSingleNode("GuidanceImage");

                // The guidance image is optional and stays null when its element is absent, so
                // readers such as the holder provider must check it.
                if (guideImageNode == null)
                {
                    this.GuidanceImage = null;
                }
                else
                {
                    this.GuidanceImage = new PluginGuidanceImageDefinition(
                        guideImageNode, this.FiducialGuid, holderDefinitionFolderPath);
                }
            }
            catch (Exception ex)
            {
                // Produces for example: Cannot read definition of fiducial 'Top' [guid]. Missing
                // reference image definition. Only the inner message text is kept, not the
                // exception itself.
                var sbMsg = new StringBuilder("Cannot read definition of fiducial");

                if (this.Name != null)
                {
                    sbMsg.Append(" '" + this.Name + "'");
                }

                if (this.FiducialGuid != Guid.Empty)
                {
                    sbMsg.Append(" [" + this.FiducialGuid.ToString() + "]");
                }

                sbMsg.Append(". " + ex.Message);

                throw new HolderDefinitionException(sbMsg.ToString());
            }
        }

        /// <summary>
        /// Builds a definition from existing fiducial info without XML. Name, both images and
        /// RequiredStageAngle stay null, and PromptForUser is false, unlike the XML default of
        /// true.
        /// </summary>
        public PluginFiducialDefinition(IFiducialInfo fiducial, T parameters)
        {
            this.FiducialGuid = fiducial.FiducialGuid;
            this.FiducialParameters = parameters;
        }
    }

    [DataContract(IsReference = true, Namespace = "Maps.Plugins.Manager")]
    public class PluginReferenceImageDefinition : IFiducialReferenceImage
    {
        public const string FiducialReferenceImageName = "ReferenceImage";

        [DataMember]
        public Guid ReferenceImageGuid { get; private set; }

        /// <summary>
        /// FilePath is publicly settable because the holder provider repoints it at copied image
        /// files when saving and loading project copies.
        /// </summary>
        [DataMember]
        public string FilePath { get; set; }

        [DataMember]
        public Length PixelSizeWidth { get; private set; }

        [DataMember]
        public double? MatchingThreshold { get; private set; }

        [DataMember]
        public Angle Rotation { get; private set; }

        /// <summary>
        /// Members with an Order value are serialized after those without one, in ascending order.
        /// </summary>
        [DataMember(Order=2)]
        public Point LocationOffset { get; private set; }

        [DataMember(Order = 3)]
        public int MaxClippedWidth { get; private set; }

        [DataMember(Order = 3)]
        public int MaxClippedHeight { get; private set; }

        /// <summary>
        /// fiducialGuid is used only to build the fallback folder for the image file.
        /// </summary>
        public PluginReferenceImageDefinition(XmlNode definitionNode, Guid fiducialGuid, string holderDefinitionFolderPath)
        {
            try
            {
                this.ReferenceImageGuid = DefinitionUtils.ReadGuid(definitionNode);
                this.PixelSizeWidth = DefinitionUtils.ReadLength(definitionNode, "PixelSizeWidth", 
                    "Missing pixel size definition.", "Invalid pixel size value.").ToBaseType();

                var filePathNode = definitionNode.SelectSingleNode("FilePath");
                if (filePathNode == null)
                {
                    throw new HolderDefinitionException("Missing file path.");
                }

                // Surrounding whitespace is trimmed, so a FilePath containing only spaces counts
                // as missing.
                var filePath = filePathNode.InnerText.Trim();
                if (string.IsNullOrEmpty(filePath))
                {
                    throw new HolderDefinitionException("Missing file path");
                }

                // Lookup order: with folder D:\Holders and file ref.png it tries
                // D:\Holders\ref.png, then D:\Holders\ followed by the fiducial GUID and ref.png.
                // An absolute file path makes Path.Combine ignore the folder.
                this.FilePath = Path.Combine(holderDefinitionFolderPath, filePath);
                if (!File.Exists(this.FilePath))
                {
                    this.FilePath = Path.Combine(holderDefinitionFolderPath, fiducialGuid.ToString(), filePath);
                }

                if (!File.Exists(this.FilePath)) 
                { 
                    throw new HolderDefinitionException("The image file cannot be found.");
                }

                var thresholdNode = definitionNode.SelectSingleNode("Threshold");

                // Null means the definition gives no matching threshold.
                this.MatchingThreshold = null;
                if (thresholdNode != null)
                {
                    // Any error here, whether from parsing or from the range check, is replaced by
                    // one message. The accepted range includes both 0.0 and 1.0.
                    try
                    {
                        this.MatchingThreshold = DefinitionUtils.ReadDouble(thresholdNode, "");

                        if (this.MatchingThreshold.Value < 0.0 || this.MatchingThreshold.Value > 1.0)
                        {
                            throw new HolderDefinitionException();
                        }
                    }
                    catch
                    {
                        throw new HolderDefinitionException(
                            "Invalid treshold definition. It must be a double value between 0.0 and 1.0.");
                    }
                }


                // Rotation defaults to 0 degrees when not given.
                this.Rotation = DefinitionUtils.ReadAngle(definitionNode, "Rotation", 
                    "", "Invalid Rotation value", true, new global::Fei.Types.Angle(0.0, global::Fei.Types.AngleUnit.Degrees)).ToBaseType();

                // Each offset coordinate falls back to 0.0 when its element is missing.
                var x = DefinitionUtils.ReadDouble(definitionNode, "LocationOffset/X", null, "Invalid Local Offset X value", 0.0).Value;
                var y = DefinitionUtils.ReadDouble(definitionNode, "LocationOffset/Y", null, "Invalid Local Offset Y value", 0.0).Value;
                this.LocationOffset = new Point(x, y);

                // Clipping limits default to 0.
                this.MaxClippedWidth = DefinitionUtils.ReadInt(definitionNode, "MaxClippedWidth",  null, "Invalid MaxClippedWidth value", 0).Value;
                this.MaxClippedHeight = DefinitionUtils.ReadInt(definitionNode, "MaxClippedHeight", null, "Invalid MaxClippedHeight value", 0).Value;
            }
            catch (Exception ex)
            {
                // Only the image GUID, when already read, is added to the message; the enclosing
                // fiducial constructor then rewraps it with its own context.
                var sbMsg = new StringBuilder("Cannot read definition of reference image");

                if (this.ReferenceImageGuid != Guid.Empty)
                {
                    sbMsg.Append(" [" + this.ReferenceImageGuid.ToString() + "]");
                }

                sbMsg.Append(". " + ex.Message);

                throw new HolderDefinitionException(sbMsg.ToString());
            }
        }
    }

    /// <summary>
    /// Describes the optional guidance image. It follows the same file lookup and error wrapping as
    /// the reference image but carries only a GUID, a file path and a location offset.
    /// </summary>
    [DataContract(IsReference = true, Namespace = "Maps.Plugins.Manager")]
    public class PluginGuidanceImageDefinition : IFiducialGuidanceImage
    {
        public const string FiducialGuidanceImageName = "GuidanceImage";

        [DataMember]
        public Guid GuidanceImageGuid { get; private set; }

        [DataMember]
        public string FilePath { get; set; }

        [DataMember(Order = 2)]
        public Point LocationOffset { get; private set; }

        public PluginGuidanceImageDefinition(XmlNode definitionNode, Guid fiducialGuid, string holderDefinitionFolderPath)
        {
            try
            {
                this.GuidanceImageGuid = DefinitionUtils.ReadGuid(definitionNode);

                var filePathNode = definitionNode.SelectSingleNode("FilePath");
                if (filePathNode == null)
                {
                    throw new HolderDefinitionException("Missing file path.");
                }

                var filePath = filePathNode.InnerText.Trim();
                if (string.IsNullOrEmpty(filePath))
                {
                    throw new HolderDefinitionException("Missing file path");
                }

                // Same two-step lookup as the reference image: the definition folder first, then
                // the fiducial GUID subfolder, failing if neither holds the file.
                this.FilePath = Path.Combine(holderDefinitionFolderPath, filePath);
                if (!File.Exists(this.FilePath))
                {
                    this.FilePath = Path.Combine(holderDefinitionFolderPath, fiducialGuid.ToString(), filePath);
                }

                if (!File.Exists(this.FilePath))
                {
                    throw new HolderDefinitionException("The image file cannot be found.");
                }

                var x = DefinitionUtils.ReadDouble(definitionNode, "LocationOffset/X", null, "Invalid Local Offset X value", 0.0).Value;
                var y = DefinitionUtils.ReadDouble(definitionNode, "LocationOffset/Y", null, "Invalid Local Offset Y value", 0.0).Value;
                this.LocationOffset = new Point(x, y);
            }
            catch (Exception ex)
            {
                // As with the reference image, the enclosing fiducial constructor rewraps this
                // exception with its own name and GUID.
                var sbMsg = new StringBuilder("Cannot read definition of guidance image");

                if (this.GuidanceImageGuid != Guid.Empty)
                {
                    sbMsg.Append(" [" + this.GuidanceImageGuid.ToString() + "]");
                }

                sbMsg.Append(". " + ex.Message);

                throw new HolderDefinitionException(sbMsg.ToString());
            }
        }
    }
}
