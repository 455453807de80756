/*
 * Manages holder definitions for one plugin across two locations: a definition folder holding the
 * latest XML per holder GUID, and a project folder holding a serialized copy plus copies of the
 * fiducial images. GetHolderDefinition compares the two by DefinitionVersion and writes the folder
 * version into the project only when it is newer or nothing is stored. Saving copies images into a
 * subfolder per fiducial GUID and repoints their FilePath there before serializing, and loading a
 * stored copy repoints them again. Nothing here assigns the two protected fields, so a subclass
 * must set them before use.
 */
using Maps.Common.Utils;
using Maps.Plugins.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace Maps.Plugins.Data.Holder
{
    /// <summary>
    /// T is the concrete definition type used to deserialize stored copies.
    /// </summary>
    public abstract class PluginHolderProvider<T> where T: IPluginHolderDefinition
    {
        protected string holderDefinitionFolderPath;

        protected IPluginDescriptor pluginDescriptor;

        /// <summary>
        /// Загружает определение кассеты
        /// </summary>
        protected abstract IHolderDefinition LoadHolderDefinition(string holderDefinitionPath);        

        public Guid PluginGuid
        {
            get
            {
                return this.pluginDescriptor.PluginGuid;
            }
        }

        public IHolderDefinition GetHolderDefinition(IHolderInfo holder, string projectHolderDefinitionPath)
        {
            // Stored holder definition in current project.
            IHolderDefinition storedHolderDefinition = null;
            // New holder definition from defition file in file system.
            IHolderDefinition curHolderDef = null;

            // The stored copy is loaded first and the folder XML second; either may be null when
            // its file is missing.
            storedHolderDefinition = this.LoadStoredHolderDefinition(holder, projectHolderDefinitionPath);
            curHolderDef = this.LoadHolderDefinition(holder); // Latest holder definition.

            // Example: a stored version of 2.1 with a folder version of 2.1 or lower returns the
            // stored copy. A folder version of 2.2 is saved into the project, which also repoints
            // its image paths, and is then returned.
            if (curHolderDef != null)
            {
                //no change
                if (storedHolderDefinition != null && curHolderDef.DefinitionVersion <= storedHolderDefinition.DefinitionVersion)
                {
                    return storedHolderDefinition;
                }

                //formal update or reload changes
                this.SaveHolderDefinition(holder, curHolderDef, projectHolderDefinitionPath);
                return curHolderDef;
            }

            return storedHolderDefinition;
        }

        /// <summary>
        /// A null or zero-length stream yields null. Length needs a seekable stream, and holder is
        /// not used.
        /// </summary>
        public IHolderDefinition GetHolderDefinition(IHolderInfo holder, Stream storedDefinitionStream)
        {
            if (storedDefinitionStream != null && storedDefinitionStream.Length > 0)
            {
                return this.LoadHolderDefinition(storedDefinitionStream);
            }

            return null;
        }

        /// <summary>
        /// Expects the holder's XML in the definition folder, since the save below reads the loaded
        /// definition's fiducials.
        /// </summary>
        public void SaveHolderDefinition(IHolderInfo holder, string projectHolderDefinitionPath)
        {
            IHolderDefinition holderDefinition = this.LoadHolderDefinition(holder);

            this.SaveHolderDefinition(holder, holderDefinition, projectHolderDefinitionPath);
        }

        public void SaveHolderDefinition(IHolderInfo holder, IHolderDefinition holderDefinition, string projectHolderDefinitionPath)
        {
            // With project folder P, the definition goes to P\H.dat for holder GUID H, and each
            // fiducial's images go to P\F for fiducial GUID F.
            string definitionFilePath = this.DetermineHolderDefinitionProjectFilename(holder, projectHolderDefinitionPath);
            EnsureDirectoryExists(Path.GetDirectoryName(definitionFilePath));

            //the fiducial images
            foreach (var fiducial in holderDefinition.FiducialDefinitions.Values)
            {
                var fidDirectory = Path.Combine(projectHolderDefinitionPath, fiducial.FiducialGuid.ToString());
                Directory.CreateDirectory(fidDirectory);

                // Only reference images of this concrete type are copied; other implementations
                // keep their original paths.
                var refPluginDef = fiducial.ReferenceImage as PluginReferenceImageDefinition;

                //copy the reference image to managed location
                if (refPluginDef != null)
                {
                    var fileName = Path.GetFileName(refPluginDef.FilePath);

                    var assetFilePath = Path.Combine(fidDirectory, fileName);
                    // Keeps only the file name and overwrites an earlier copy, so
                    // D:\Holders\ref.png becomes P\F\ref.png. FilePath is changed after the copy
                    // so the serialized definition points at the project copy.
                    File.Copy(fiducial.ReferenceImage.FilePath, assetFilePath, true);
                    refPluginDef.FilePath = assetFilePath;
                }

                //copy the guidance image to managed location
                if (fiducial.GuidanceImage != null)
                {
                    var guideDef = fiducial.GuidanceImage as PluginGuidanceImageDefinition;
                    var fileName = Path.GetFileName(guideDef.FilePath);
                    var assetFilePath = Path.Combine(fidDirectory, fileName);
                    File.Copy(fiducial.GuidanceImage.FilePath, assetFilePath, true);
                    guideDef.FilePath = assetFilePath;
                }
            }

            // The source XML is copied only for plugin definitions that recorded where they were
            // loaded from.
            var plDef = holderDefinition as IPluginHolderDefinition;
            //copy the definition XML file
            if (plDef != null && !string.IsNullOrEmpty(plDef.OriginalDefinitionXmlFilePath))
            {
                File.Copy(
                    plDef.OriginalDefinitionXmlFilePath, 
                    Path.Combine(projectHolderDefinitionPath, 
                    Path.GetFileName(plDef.OriginalDefinitionXmlFilePath)), true);
            }

            // FileMode.Create replaces any earlier stored copy.
            using (Stream stream = GetStream(definitionFilePath, FileMode.Create))
            {
                SaveHolderDefinition(holderDefinition, stream);
            }
        }

        /// <summary>
        /// Writes to the caller's stream without copying any images; holder is not used.
        /// </summary>
        public void SaveHolderDefinition(IHolderInfo holder, IHolderDefinition holderDefinition, Stream localStoredDefinitionStream)
        {
            this.SaveHolderDefinition(holderDefinition, localStoredDefinitionStream);
        }

        /// <summary>
        /// Returns null unless a subclass overrides it.
        /// </summary>
        public virtual IList<string> GetHolderDefinitionFiles()
        {
            return null;
        }

        /// <summary>
        /// For example, calibration folder C, plugin GUID P and holder GUID H give
        /// C\P\Calibration_H.xml.
        /// </summary>
        public virtual string DeterminePluginOffsetFilePath(string calibrationFolderPath, IHolderInfo holderInfo)
        {
            return Path.Combine(this.DeterminePluginCalibrationFolderPath(calibrationFolderPath), "Calibration_" + holderInfo.HolderGuid + ".xml");
        }

        /// <summary>
        /// Unlike the offset file, one Calibration.dat is shared by all holders of the plugin.
        /// </summary>
        public virtual string DeterminePluginCalibrationFilePath(string calibrationFolderPath, IHolderInfo holderInfo)
        {
            return Path.Combine(this.DeterminePluginCalibrationFolderPath(calibrationFolderPath), "Calibration.dat");
        }

        /// <summary>
        /// Opening a missing file returns null instead of throwing; every other mode goes straight
        /// to FileStream.
        /// </summary>
        protected Stream GetStream(string path, FileMode mode)
        {
            if (!File.Exists(path) && mode == FileMode.Open)
            {
                return null;
            }

            return new FileStream(path, mode);
        }

        /// <summary>
        /// CreateDirectory does nothing when the folder already exists.
        /// </summary>
        protected void EnsureDirectoryExists(string path)
        {
            System.IO.Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Looks for the holder GUID plus .xml in the definition folder and parses it through the
        /// subclass, returning null when the file is absent.
        /// </summary>
        protected IHolderDefinition LoadHolderDefinition(IHolderInfo holder)
        {
            IHolderDefinition holderDefinition = null;
            string fileName = DetermineHolderDefinitionFilename(holder);
            string path = Path.Combine(this.holderDefinitionFolderPath, fileName);

            if (File.Exists(path))
            {
                holderDefinition = this.LoadHolderDefinition(path);
            }
            return holderDefinition;
        }

        /// <summary>
        /// Deserializes the stored .dat file, then rebuilds each image path from the current
        /// project folder and fiducial GUID, keeping only the file name, regardless of the absolute
        /// path that was stored.
        /// </summary>
        protected virtual IHolderDefinition LoadStoredHolderDefinition(IHolderInfo holder, string projectHolderDefinitionPath)
        {
            IHolderDefinition holderDefinition = null;
            string path = DetermineHolderDefinitionProjectFilename(holder, projectHolderDefinitionPath);
            using (Stream stream = GetStream(path, FileMode.Open))
            {
                if (stream != null)
                {
                    // A missing file gives a null stream, so the definition stays null.
                    holderDefinition = (IHolderDefinition)DataContractSerializer.Deserialize<T>(stream);
                }
            }

            if (holderDefinition != null && holderDefinition.FiducialDefinitions != null)
            {
                //update the file paths
                foreach (var fiducial in holderDefinition.FiducialDefinitions.Values)
                {
                    var fidDirectory = Path.Combine(projectHolderDefinitionPath, fiducial.FiducialGuid.ToString());

                    var refPluginDef = fiducial.ReferenceImage as PluginReferenceImageDefinition;
                    //update the file path
                    if (refPluginDef!=null)
                    {
                        var fileName = Path.GetFileName(refPluginDef.FilePath);
                        refPluginDef.FilePath = Path.Combine(fidDirectory, fileName);
                    }

                    var guideDef = fiducial.GuidanceImage as PluginGuidanceImageDefinition;
                    //update the file path
                    if (guideDef != null)
                    {
                        var fileName = Path.GetFileName(guideDef.FilePath);
                        guideDef.FilePath= Path.Combine(fidDirectory, fileName);
                    }
                }
            }

            return holderDefinition;
        }

        protected IHolderDefinition LoadHolderDefinition(Stream stream)
        {
            return (IHolderDefinition)DataContractSerializer.Deserialize<T>(stream);
        }

        protected void SaveHolderDefinition(IHolderDefinition holderDefinition, Stream stream)
        {
            DataContractSerializer.Serialize(stream, holderDefinition);
        }
        
        protected string DetermineHolderDefinitionFilename(IHolderInfo holder)
        {
            return holder.HolderGuid.ToString() + ".xml";
        }

        protected string DeterminePluginCalibrationFolderPath(string calibrationFolderPath)
        {
            return System.IO.Path.Combine(calibrationFolderPath, this.PluginGuid.ToString());
        }

        /// <summary>
        /// For example, project folder P and holder GUID H give P\H.dat by default.
        /// </summary>
        protected string DetermineHolderDefinitionProjectFilename(IHolderInfo holder, 
            string projectHolderDefinitionPath, string extension="dat")
        {
            var filename = holder.HolderGuid + "." + extension;
            return Path.Combine(projectHolderDefinitionPath, filename);
        }
    }
}
