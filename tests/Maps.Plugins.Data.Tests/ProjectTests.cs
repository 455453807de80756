/*
 * Tests the project adapter: reading the project's fields, caching the adapter, mapping in both
 * directions with null giving null, unique layer names, setting a holder by Guid and reading saved
 * project info. It also swaps the directories that Adapters uses and resets them, so the default
 * behaviour is back for later tests.
 */
using System;
using Fei.Applications.Perseus.HolderManager;
using Fei.Applications.Perseus.Interfaces;
using Fei.Applications.Perseus.Project;
using Maps.Plugins.Data.Layers.Interfaces;
using Maps.Plugins.Data.Projects.Adapters;
using Maps.Plugins.Data.Projects.Interfaces;
using Maps.Plugins.Data.Templates.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Xunit;

namespace Maps.Plugins.Data.Tests
{
    public class ProjectTests
    {
        private readonly Host host = new Host();

        [Fact]
        public void ProjectAdapter_ReadsTheProject_AndGivesItBack()
        {
            IProject adapter = Adapters.CreateAdapter(host.Project);

            Assert.Equal(host.Project.DisplayName, adapter.DisplayName);
            Assert.Equal(host.Project.Guid, adapter.Guid);
            Assert.Equal(host.Project.Description, adapter.Description);
            Assert.Equal(host.Project.FileSystemLocation, adapter.FileSystemLocation);
            // Caching and the reverse lookup work for projects in the same way as for layers.
            Assert.Same(adapter, Adapters.CreateAdapter(host.Project));
            Assert.Same(host.Project, Adapters.GetProjectFromAdapter(adapter));
            // A null project gives a null adapter, and a null adapter gives a null project.
            Assert.Null(Adapters.CreateAdapter((PerseusProject)null));
            Assert.Null(Adapters.GetProjectFromAdapter(null));
        }

        [Fact]
        public void AssignUniqueLayerName_RenamesTheNewLayerAmongItsGroup()
        {
            var group = host.Add(new LayerGroup { DisplayName = "Group" });
            group.Layers.Add(new Layer { DisplayName = "Overview" });
            var newLayer = new Layer { DisplayName = "Overview" };
            group.Layers.Add(newLayer);

            // The new layer's name collides with its sibling's, so it becomes "Overview (2)";
            // uniqueness is judged within the group.
            Adapters.CreateAdapter(host.Project).AssignUniqueLayerName(Adapters.CreateAdapter(group), Adapters.CreateAdapter((Fei.Applications.Perseus.Project.ILayer)newLayer));

            Assert.Equal("Overview (2)", newLayer.DisplayName);
        }

        [Fact]
        public void SetHolder_PutsTheKnownHolderOnTheProject_AndAnUnknownGuidClearsIt()
        {
            var holder = new HolderDefinition(Guid.NewGuid(), "Holder");
            // SetHolder finds holders only in the holder manager's AvailableHolders, so the holder
            // is added there first.
            host.Holders.AvailableHolders.Add(holder.HolderGuid, holder);
            IProject project = Adapters.CreateAdapter(host.Project);

            project.SetHolder(holder.HolderGuid);
            Assert.Same(holder, project.Holder);
            Assert.Same(holder, host.Project.HolderDefinition);

            // A Guid that no available holder has clears the holder instead of keeping the old
            // one.
            project.SetHolder(Guid.NewGuid());
            Assert.Null(project.Holder);
        }

        [Fact]
        public void ProjectInfoAdapter_ReadsTheSavedProjectInfo()
        {
            // The constructor arguments are the Guid, name, description and location, in that
            // order.
            var info = new ProjectInfo(Guid.NewGuid(), "Saved", "A saved project", "/projects/saved");

            var adapter = new ProjectInfoAdapter(info);

            Assert.Equal(info.Guid, adapter.Guid);
            Assert.Equal("Saved", adapter.DisplayName);
            Assert.Equal("A saved project", adapter.Description);
            Assert.Equal("/projects/saved", adapter.FileSystemLocation);
        }

        [Fact]
        public void SetUpDirectories_SwapsTheDirectoriesIn_AndResetDirectoriesSwapsThemOut()
        {
            var directory = new RecordingProjectsDirectory();
            // The layers and templates factories give null, and the projects factory gives the
            // recording directory, so CreateAdapter for a project goes through it.
            Adapters.SetUpDirectories(() => (ILayersDirectory)null, () => (ITemplatesDirectory)null, () => directory);
            try
            {
                // The adapter is null because the recording directory returns null, and Asked
                // shows the project was passed to it.
                Assert.Null(Adapters.CreateAdapter(host.Project));
                Assert.Same(host.Project, directory.Asked);
            }
            finally
            {
                // Adapters state is shared by all tests, so the reset sits in finally and runs
                // even when an assertion above fails.
                Adapters.ResetDirectories();
            }
            // After the reset, the default directory again gives a real adapter.
            Assert.NotNull(Adapters.CreateAdapter(host.Project));
        }

        /// <summary>
        /// Records the last project asked for and returns null in both directions.
        /// </summary>
        private class RecordingProjectsDirectory : IProjectsDirectory
        {
            public PerseusProject Asked { get; private set; }

            public IProject GetAdapter(PerseusProject project)
            {
                Asked = project;
                return null;
            }

            public PerseusProject GetProjectForAdapter(IProject adapter)
            {
                return null;
            }
        }
    }
}
