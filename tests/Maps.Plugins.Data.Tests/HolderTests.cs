/*
 * Tests that read a holder definition from XML and that store it in, and read it back from, a
 * project folder. Each test instance gets its own temporary folder with a Holders subfolder, and
 * Dispose deletes all of it, so tests share no files. WriteDefinition writes the XML template as
 * the definition named after the holder guid, optionally with one piece of text swapped, and puts
 * two small image files beside it. The tests then check the parsed values, the messages for broken
 * entries, where images are looked up, copying into a project, replacement by version, and
 * calibration file paths.
 */
using System;
using System.IO;
using Fei.Applications.Perseus.Base.Types;
using Fei.Applications.Perseus.HolderManager;
using Maps.Plugins.Data.Holder;
using Maps.Plugins.DataTypes;
using Maps.Plugins.Interfaces;
using Xunit;

namespace Maps.Plugins.Data.Tests
{
    public class HolderTests : IDisposable
    {
        /// <summary>
        /// H is the holder guid in the XML and the file name of the definition and its stored
        /// copies; F is the fiducial guid and also the name of the folder where that fiducial's
        /// images are expected.
        /// </summary>
        private const string H = "11111111-1111-1111-1111-111111111111";
        private const string F = "22222222-2222-2222-2222-222222222222";
        /// <summary>
        /// WriteDefinition fills in {V} and {N}. The image paths are relative, and the tests expect
        /// them to resolve against the folder that holds the XML.
        /// </summary>
        private const string Xml = "<HolderDefinition><DefinitionTimeStamp>2021-03-04 05:06:07</DefinitionTimeStamp>"
            + "<DefinitionVersion>{V}</DefinitionVersion><Name>{N}</Name><Guid>" + H + "</Guid>"
            + "<HolderOffset><X>0.001</X><Y>0.002</Y></HolderOffset>"
            + "<AcquisitionParameters><DwellTime>3E-06</DwellTime><Resolution>1024</Resolution></AcquisitionParameters>"
            + "<FiducialDefinitions><Fiducial><Name>Mark A</Name><Guid>" + F + "</Guid>"
            + "<AcquisitionParameters><Resolution>2048</Resolution></AcquisitionParameters>"
            + "<ReferenceImage><Guid>33333333-3333-3333-3333-333333333333</Guid><PixelSizeWidth>1E-06</PixelSizeWidth>"
            + "<FilePath>ref.png</FilePath><Threshold>0.8</Threshold><Rotation>90</Rotation>"
            + "<LocationOffset><X>1.5</X><Y>-2</Y></LocationOffset><MaxClippedWidth>640</MaxClippedWidth><MaxClippedHeight>480</MaxClippedHeight></ReferenceImage>"
            + "<GuidanceImage><Guid>44444444-4444-4444-4444-444444444444</Guid><FilePath>guide.png</FilePath></GuidanceImage>"
            + "</Fiducial></FiducialDefinitions></HolderDefinition>";

        /// <summary>
        /// Static, so every test in the run uses the same plugin guid; the calibration test builds
        /// its expected folder from it.
        /// </summary>
        private static readonly Guid PluginGuid = Guid.NewGuid();
        /// <summary>
        /// A new guid per instance, and xUnit makes a new instance for each test, so each test
        /// writes to a folder of its own.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string holders;
        private readonly string project;
        private readonly HolderDefinition holder = new HolderDefinition(new Guid(H), "Grid holder");
        private readonly TestHolderProvider provider;

        public HolderTests()
        {
            // The holders folder is created here, and with it the base folder. The project folder
            // is only a path, so the storing tests expect the provider to write into a folder that
            // does not yet exist.
            holders = Directory.CreateDirectory(Path.Combine(folder, "Holders")).FullName;
            project = Path.Combine(folder, "Project");
            provider = new TestHolderProvider(holders, PluginGuid);
        }

        public void Dispose()
        {
            // Deleting recursively also removes the project folder and the Moved folder that some
            // tests create.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// An empty oldText leaves the XML as it is. Otherwise string.Replace changes every
        /// occurrence: "ReferenceImage&gt;" becomes "Image&gt;" in both the opening and the closing
        /// tag, so no ReferenceImage element is left. The images are rewritten on each call, so
        /// calling this again in one test puts them back.
        /// </summary>
        private string WriteDefinition(string version = "1.0", string name = "Grid holder", string oldText = "", string newText = "")
        {
            var path = Path.Combine(holders, H + ".xml");
            var xml = Xml.Replace("{V}", version).Replace("{N}", name);
            File.WriteAllText(path, oldText.Length > 0 ? xml.Replace(oldText, newText) : xml);
            File.WriteAllBytes(Path.Combine(holders, "ref.png"), new byte[] { 1, 2, 3 });
            File.WriteAllBytes(Path.Combine(holders, "guide.png"), new byte[] { 4, 5 });
            return path;
        }

        [Fact]
        public void HolderDefinition_ReadsHolderAndFiducialsFromXml()
        {
            IHolderDefinition definition = new TestHolderDefinition(WriteDefinition("1.2"));

            Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7), definition.DefinitionTimeStamp);
            Assert.Equal((new Version(1, 2), "Grid holder", new Guid(H)), (definition.DefinitionVersion, definition.Name, definition.HolderGuid));
            Assert.Equal(0.002, definition.HolderOffset.Y.Value.Meters);
            var fiducial = definition.FiducialDefinitions[new Guid(F)];
            // The fiducial sets only Resolution (2048, not the holder's 1024), yet DwellTime is
            // expected to be 3E-06, which is the holder-level value. So values the fiducial leaves
            // out are expected to come from the holder.
            var parameters = (ScanParameters)fiducial.FiducialParameters;
            Assert.Equal((3E-06, 2048), (parameters.DwellTime, parameters.Resolution));
            var image = fiducial.ReferenceImage;
            // FilePath is expected as a full path in the holders folder, not as the relative
            // "ref.png".
            Assert.Equal((Path.Combine(holders, "ref.png"), 1E-06, 0.8), (image.FilePath, image.PixelSizeWidth.Meters, image.MatchingThreshold.Value));
            // Compared to 12 decimals, because 90 degrees converted to radians is a floating-point
            // result.
            Assert.Equal(Math.PI / 2, image.Rotation.Radians, 12);
            Assert.Equal((1.5, -2.0, 640, 480), (image.LocationOffset.X, image.LocationOffset.Y, image.MaxClippedWidth, image.MaxClippedHeight));
            Assert.Equal(Path.Combine(holders, "guide.png"), fiducial.GuidanceImage.FilePath);
        }

        /// <summary>
        /// Each row gives the text to replace, its replacement, who the message should blame and
        /// the expected cause: a removed timestamp, a badly formatted timestamp, a renamed
        /// reference image element, two image files that cannot be found, and a threshold outside 0
        /// to 1.
        /// </summary>
        [Theory]
        [InlineData("<DefinitionTimeStamp>2021-03-04 05:06:07</DefinitionTimeStamp>", "", "holder", "Timestamp not defined.")]
        [InlineData("2021-03-04 05:06:07", "04.03.2021 05:06", "holder", "Incorrect format of timestamp")]
        [InlineData("ReferenceImage>", "Image>", "fiducial 'Mark A' [" + F + "]", "Missing reference image definition")]
        [InlineData("<FilePath>ref.png", "<FilePath>elsewhere.png", "fiducial 'Mark A' [" + F + "]", "The image file cannot be found.")]
        [InlineData("<FilePath>guide.png", "<FilePath>elsewhere.png", "fiducial 'Mark A' [" + F + "]", "guidance image [44444444-4444-4444-4444-444444444444]. The image file cannot be found.")]
        [InlineData("<Threshold>0.8", "<Threshold>1.5", "fiducial 'Mark A' [" + F + "]", "between 0.0 and 1.0")]
        public void HolderDefinition_BrokenEntry_ThrowsNamingHolderOrFiducialAndCause(string oldText, string newText, string who, string cause)
        {
            var path = WriteDefinition(oldText: oldText, newText: newText);

            // xUnit's Assert.Throws passes only for exactly this exception type, not for a derived
            // one.
            var message = Assert.Throws<HolderDefinitionException>(() => new TestHolderDefinition(path)).Message;

            Assert.Contains("Cannot read definition of " + who, message);
            Assert.Contains(cause, message);
        }

        [Fact]
        public void HolderDefinition_ImagesNotBesideXml_AreFoundInFiducialGuidFolder()
        {
            var path = WriteDefinition();
            // The reference image is moved into the subfolder named F, so it exists only at the
            // fallback location.
            var image = Path.Combine(Directory.CreateDirectory(Path.Combine(holders, F)).FullName, "ref.png");
            File.Move(Path.Combine(holders, "ref.png"), image);
            var guide = Path.Combine(holders, F, "guide.png");
            File.Move(Path.Combine(holders, "guide.png"), guide);

            var fiducial = new TestHolderDefinition(path).FiducialDefinitions[new Guid(F)];
            Assert.Equal((image, guide), (fiducial.ReferenceImage.FilePath, fiducial.GuidanceImage.FilePath));
        }

        [Fact]
        public void GetHolderDefinition_NothingStored_StoresFolderDefinitionInProject()
        {
            // Nothing is stored in the project yet, so the provider has to copy the definition
            // from the holders folder.
            WriteDefinition();

            Assert.Equal("Grid holder", provider.GetHolderDefinition(holder, project).Name);
            // The stored copy is expected as a .dat file and an .xml file, both named by the
            // holder guid, with the images in the subfolder named by the fiducial guid.
            Assert.True(File.Exists(Path.Combine(project, H + ".dat")) && File.Exists(Path.Combine(project, H + ".xml")));
            Assert.True(File.Exists(Path.Combine(project, F, "ref.png")) && File.Exists(Path.Combine(project, F, "guide.png")));
        }

        [Fact]
        public void GetHolderDefinition_StoredDefinition_KeptUnlessFolderVersionIsNewer()
        {
            // Trace: this first call stores "Old" at version 1.0. Version 1.0 again still gives
            // "Old"; 1.1 replaces it with "New"; 1.1 again keeps "New". Only a strictly newer
            // version replaces the stored definition.
            WriteDefinition("1.0", "Old");
            provider.GetHolderDefinition(holder, project);

            WriteDefinition("1.0", "Same version");
            Assert.Equal("Old", provider.GetHolderDefinition(holder, project).Name);
            WriteDefinition("1.1", "New");
            Assert.Equal("New", provider.GetHolderDefinition(holder, project).Name);
            WriteDefinition("1.1", "Same version");
            Assert.Equal("New", provider.GetHolderDefinition(holder, project).Name);
        }

        [Fact]
        public void StoredDefinition_ReadsBackWithFiducialsAndImagesInProjectFolder()
        {
            var path = WriteDefinition("1.2");
            provider.GetHolderDefinition(holder, project);
            // With the source XML gone, anything read below must come from the stored copy.
            File.Delete(path);
            IHolderDefinition fromStream;
            using (var stream = File.OpenRead(Path.Combine(project, H + ".dat")))
            {
                // Read through the stream overload, the image paths are still expected to point
                // into the project folder.
                fromStream = provider.GetHolderDefinition(holder, stream);
            }
            var moved = Path.Combine(folder, "Moved");
            // Moving the project shows that paths resolve against the folder passed in, not
            // against where the definition was first stored.
            Directory.Move(project, moved);
            var fromFolder = provider.GetHolderDefinition(holder, moved);

            // Both reads must give the same version, fiducial parameters and image paths, each
            // under its own folder.
            foreach (var (definition, projectFolder) in new[] { (fromStream, project), (fromFolder, moved) })
            {
                Assert.Equal(new Version(1, 2), definition.DefinitionVersion);
                var fiducial = definition.FiducialDefinitions[new Guid(F)];
                Assert.Equal(2048, ((ScanParameters)fiducial.FiducialParameters).Resolution);
                Assert.Equal(Path.Combine(projectFolder, F, "ref.png"), fiducial.ReferenceImage.FilePath);
                Assert.Equal(Path.Combine(projectFolder, F, "guide.png"), fiducial.GuidanceImage.FilePath);
            }
        }

        [Fact]
        public void CalibrationFilePaths_LieInPluginFolderOfCalibrationFolder()
        {
            var pluginFolder = Path.Combine(folder, PluginGuid.ToString());

            // The offset file name contains the holder guid, but the calibration file is always
            // Calibration.dat. Both lie in a subfolder named by the plugin guid.
            Assert.Equal(Path.Combine(pluginFolder, "Calibration_" + H + ".xml"), provider.DeterminePluginOffsetFilePath(folder, holder));
            Assert.Equal(Path.Combine(pluginFolder, "Calibration.dat"), provider.DeterminePluginCalibrationFilePath(folder, holder));
        }

        [Fact]
        public void AcquisitionInfo_PixelSizeWidthAndHeight_ComeFromPixelSize()
        {
            // The field of view divided by the pixel counts gives 5E-04 / 500 = 1E-06 for the
            // height, but 2E-06 is expected. So the height must come from the SizeLength argument,
            // not from the field of view.
            IFiducialAcquisitionInfo info = new AcquisitionInfo("fiducial.tif", new ScanParameters(), new Position(new Length(0), new Length(0)),
                new FovRectangle(new LengthValue(1E-03), new LengthValue(5E-04)), 1000, 500, new SizeLength(new Length(1E-06), new Length(2E-06)));

            Assert.Equal((1E-06, 2E-06), (info.PixelSizeWidth.Meters, info.PixelSizeHeight.Meters));
        }
    }
}
