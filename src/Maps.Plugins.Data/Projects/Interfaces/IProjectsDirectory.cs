using Fei.Applications.Perseus.Project;
using Maps.Plugins.Interfaces.Services;

namespace Maps.Plugins.Data.Projects.Interfaces
{
    /// <summary>
    /// Решает проблему Project<->IProject
    /// </summary>
    public interface IProjectsDirectory
    {
        /// <summary>
        /// Получает адаптер, представляющий проект <paramref name="project"/>
        /// </summary>
        IProject GetAdapter(PerseusProject project);

        /// <summary>
        /// Пытается получить проект, представленный адаптером <paramref name="adapter"/>
        /// </summary>
        PerseusProject GetProjectForAdapter(IProject adapter);
    }
}
