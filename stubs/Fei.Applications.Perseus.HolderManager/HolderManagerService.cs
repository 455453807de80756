// Stand-in for Perseus (host application): the holders known to the application. Not the real Perseus.
using System;
using System.Collections.Generic;
using Maps.Plugins.Interfaces;

namespace Fei.Applications.Perseus.HolderManager
{
    /// <summary>
    /// A sample holder the application knows.
    /// </summary>
    public class HolderDefinition : IHolderInfo
    {
        public HolderDefinition(Guid holderGuid, string name)
        {
            HolderGuid = holderGuid;
            Name = name;
        }

        public Guid HolderGuid { get; }

        public string Name { get; }
    }

    /// <summary>
    /// A holder definition could not be read.
    /// </summary>
    public class HolderDefinitionException : Exception
    {
        public HolderDefinitionException()
        {
        }

        public HolderDefinitionException(string message)
            : base(message)
        {
        }

        public HolderDefinitionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public interface IHolderManager
    {
        IDictionary<Guid, HolderDefinition> AvailableHolders { get; }
    }

    public interface IHolderManagerService
    {
        IHolderManager GetHolderManager();
    }

    /// <summary>
    /// The holder manager and its service in one; the host fills AvailableHolders.
    /// </summary>
    public class HolderManagerService : IHolderManagerService, IHolderManager
    {
        public IDictionary<Guid, HolderDefinition> AvailableHolders { get; } = new Dictionary<Guid, HolderDefinition>();

        public IHolderManager GetHolderManager()
        {
            return this;
        }
    }
}
