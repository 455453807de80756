/*
 * Keeps one IProject adapter per PerseusProject, so repeated requests for a project return the
 * same adapter, and an adapter can be mapped back to its project. Each project gets a private
 * record that holds the project strongly and the adapter only through a WeakReference. Once no
 * caller keeps the adapter it can be collected, and the next request builds a new one. The
 * directory lock guards the dictionary, and each record's own lock guards its adapter slot.
 */
using Fei.Applications.Perseus.Project;
using Maps.Plugins.Data.Projects.Adapters;
using Maps.Plugins.Data.Projects.Interfaces;
using Maps.Plugins.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Maps.Plugins.Data.Projects
{
    internal class ProjectsDirectory : IProjectsDirectory
    {

        private Dictionary<PerseusProject, ProjectRecord> registeredProjects = new Dictionary<PerseusProject, ProjectRecord>();
        public ProjectsDirectory()
        {

        }
        /// <summary>
        /// On the first request for a project, a record is created and registered; later requests
        /// reuse it. Setting record.Project already builds an adapter, which the getter below
        /// returns unless it has been collected in between.
        /// </summary>
        public IProject GetAdapter(PerseusProject project)
        {
            lock (registeredProjects)
            {
                ProjectRecord record;
                if (!registeredProjects.ContainsKey(project))
                {
                    record = new ProjectRecord();
                    record.Project = project;
                    registeredProjects.Add(project, record);
                }
                else
                {
                    record = registeredProjects[project];
                }
                return record.ProjectAdapter;
            }
        }

        /// <summary>
        /// Scans every record, comparing adapters by reference. The result is null for an adapter
        /// this directory never produced. Reading ProjectAdapter on each record also rebuilds any
        /// adapter that was collected.
        /// </summary>
        public PerseusProject GetProjectForAdapter(IProject adapter)
        {
            lock (registeredProjects)
            {
                var record = registeredProjects.Values.FirstOrDefault(rec => rec.ProjectAdapter == adapter);
                if (record != null)
                    return record.Project;

                return null;
            }
        }

        private class ProjectRecord
        {
            private PerseusProject project;
            /// <summary>
            /// Assigning a different project replaces the adapter at once; assigning the same
            /// project keeps the current adapter.
            /// </summary>
            public PerseusProject Project
            {
                get { return project; }
                set
                {
                    lock (syncObject)
                    {
                        if (project != value)
                        {
                            project = value;
                            projectAdapterRef.Target = CreateAdapter(project);
                        }
                    }
                }
            }
            /// <summary>
            /// Returns null until a project is set. Otherwise it returns the live adapter, or
            /// creates and stores a new one if the old one was collected.
            /// </summary>
            public IProject ProjectAdapter
            {
                get
                {
                    lock (syncObject)
                    {
                        if (project == null)
                            return null;
                        var adapter = projectAdapterRef.Target as IProject;
                        if (adapter == null)
                        {
                            adapter = CreateAdapter(project);
                            projectAdapterRef.Target = adapter;
                        }
                        return adapter;
                    }
                }
            }
            protected virtual IProject CreateAdapter(PerseusProject project)
            {
                return new ProjectAdapter(project);
            }
            protected object syncObject = new object();
            /// <summary>
            /// Weak, so the record never keeps an adapter alive by itself. Adapter identity is
            /// stable only while some caller holds the adapter.
            /// </summary>
            private WeakReference projectAdapterRef = new WeakReference(null);
        }
    }
}
