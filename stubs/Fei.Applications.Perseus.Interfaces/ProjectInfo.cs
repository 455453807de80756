// Stand-in for Perseus (host application): the description of a known project. Not the real Perseus.
using System;

namespace Fei.Applications.Perseus.Interfaces
{
    public class ProjectInfo
    {
        public ProjectInfo(Guid guid, string displayName, string description, string fileSystemLocation)
        {
            Guid = guid;
            DisplayName = displayName;
            Description = description;
            FileSystemLocation = fileSystemLocation;
        }

        public Guid Guid { get; }

        public string DisplayName { get; }

        public string Description { get; }

        public string FileSystemLocation { get; }
    }
}
