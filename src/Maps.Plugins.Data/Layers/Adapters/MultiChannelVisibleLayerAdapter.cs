/*
 * Presents a project layer's channel definitions and channel groups to plugins as read-only
 * observable collections, and routes plugin edits back into the project layer. Local mirror
 * collections are filled from the project layer when built. After that, handlers on the project
 * collections' CollectionChanged events keep them in step, so the add and remove methods only
 * touch the project collections and the mirrors follow through those events. Removing channels
 * also unregisters their histograms with the histogram service, keyed by channel Guid. The
 * handlers are attached in the constructor and detached in OnDestroyed.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Maps.Plugins.DataTypes;
using Maps.Plugins.Interfaces;
using Fei.Applications.Perseus.HolderManager;
using Fei.Applications.Perseus.Interfaces;
using Fei.Applications.Perseus.Project;
using Maps.Common.Services;

#endregion

namespace Maps.Plugins.Data.Layers.Adapters
{
    public class MultiChannelVisibleLayerAdapter : VisibleLayerAdapter, IMultiChannelVisibleLayer
    {
        /// <summary>
        /// Resolved from the service locator on every access rather than held in a field, so each
        /// call uses whatever IHistogramService is registered at that moment.
        /// </summary>
        private IHistogramService histogramService { get { return MapsServices.GetService<IHistogramService>(); } }

        #region Constructor

        public MultiChannelVisibleLayerAdapter(Fei.Applications.Perseus.Project.ILayer layer)
            : base(layer)
        {
            // Later additions and removals on the project layer reach the mirror collections only
            // through these two handlers.
            ProjectLayer.ChannelGroups.CollectionChanged += projectLayer_ChannelGroups_CollectionChanged;
            ProjectLayer.ChannelDefinitions.CollectionChanged += projectLayer_ChannelDefinitions_CollectionChanged;

            // Fills the mirrors with what the project layer already holds, since the handlers only
            // see changes made from now on.
            RebuildChannelDefinitions();
            RebuildChannelGroups();
        }

        protected override void OnDestroyed()
        {
            // Detaching stops the project layer's collections from calling into this adapter after
            // it is destroyed.
            ProjectLayer.ChannelDefinitions.CollectionChanged -= projectLayer_ChannelDefinitions_CollectionChanged;
            ProjectLayer.ChannelGroups.CollectionChanged -= projectLayer_ChannelGroups_CollectionChanged;
            base.OnDestroyed();
        }

        #endregion

        #region Private Properties

        #region ProjectLayer

        /// <summary>
        /// The wrapped layer seen as VisibleLayerBase; the as-cast yields null when the layer is of
        /// another type.
        /// </summary>
        protected VisibleLayerBase ProjectLayer
        {
            get { return Layer as VisibleLayerBase; }
        }

        #endregion

        #region ----------------------Private Methods-----------------

        #region RebuildChannelDefinitions

        /// <summary>
        /// Rebuilds the channel definitions from internal holder
        /// </summary>

        protected void RebuildChannelDefinitions()
        {
            // A fresh collection and wrapper replace the previous ones, so a caller still holding
            // an earlier ChannelDefinitions wrapper keeps the old collection, which the handler no
            // longer updates.
            channelDefinitions = new ObservableCollection<IChannelDefinition>();
            // Each item is cast to ChannelDefinition, so an item of another type throws
            // InvalidCastException.
            foreach (ChannelDefinition channel in ProjectLayer.ChannelDefinitions)
            {
                channelDefinitions.Add(channel);
            }

            readonlyChannelDefinitions = new ReadOnlyObservableCollection<IChannelDefinition>(channelDefinitions);
        }

        #endregion

        #region RebuildChannelGroups
        /// <summary>
        /// Rebuilds the channel groups from internal holder
        /// </summary>

        protected void RebuildChannelGroups()
        {
            channelGroups = new ObservableCollection<IChannelGroup>();
            foreach (IChannelGroup group in ProjectLayer.ChannelGroups)
            {
                channelGroups.Add(group);
            }

            readonlyChannelGroups = new ReadOnlyObservableCollection<IChannelGroup>(channelGroups);
        }

        #endregion


        #region projectLayer_ChannelGroups_CollectionChanged

        /// <summary>
        /// Mirror of ProjectLayer.ChannelGroups, handed to callers only through
        /// readonlyChannelGroups.
        /// </summary>
        private ObservableCollection<IChannelGroup> channelGroups;
        private ReadOnlyObservableCollection<IChannelGroup> readonlyChannelGroups;

        void projectLayer_ChannelGroups_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A Reset event carries no item lists, so the mirror is just emptied; it is not
            // refilled from the project layer here.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                channelGroups.Clear();
                return;
            }

            // New items are appended and old items then removed by equality, so positions are not
            // mirrored: for a Move the item is added at the end and its earlier copy removed,
            // leaving it last.
            if (e.NewItems != null)
            {
                foreach (ChannelGroup channelGroup in e.NewItems)
                {
                    channelGroups.Add(channelGroup);
                }
            }

            if (e.OldItems != null)
            {
                foreach (ChannelGroup channelGroup in e.OldItems)
                {
                    channelGroups.Remove(channelGroup);
                }
            }
        }

        #endregion

        #region projectLayer_ChannelDefinitions_CollectionChanged

        private ObservableCollection<IChannelDefinition> channelDefinitions;
        private ReadOnlyObservableCollection<IChannelDefinition> readonlyChannelDefinitions;

        void projectLayer_ChannelDefinitions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                channelDefinitions.Clear();
                return;
            }

            // A Replace event appends the new channel and then removes the old one, so the
            // replacement ends up at the end of the mirror rather than in the old slot.
            if (e.NewItems != null)
            {
                foreach (ChannelDefinition channel in e.NewItems)
                {
                    channelDefinitions.Add(channel);
                }
            }

            if (e.OldItems != null)
            {
                foreach (ChannelDefinition channel in e.OldItems)
                {
                    channelDefinitions.Remove(channel);
                }
            }
        }

        #endregion

        #endregion


        #endregion


        #region implementation of IMultiChannelVisibleLayer

        /// <summary>
        /// Newly created channel has to be added afterwards.
        /// </summary>
        public IChannelDefinition CreateChannel()
        {
            // No histogram limits are set here, unlike the overload that takes intensity limits.
            return new ChannelDefinition();
        }

        public IChannelDefinition CreateChannel(ushort minPixelIntensity, ushort maxPixelIntensity)
        {
            // Example: CreateChannel(100, 4000) stores 100 and 4000 as the channel's user limits
            // and writes the same limits onto the histogram the service returns for the new
            // channel's Guid.
            var newChannel = new ChannelDefinition() { UserMinPixelIntensity = minPixelIntensity, UserMaxPixelIntensity = maxPixelIntensity };
            var histogram = histogramService.GetHistogram(newChannel.Guid);
            histogram.MaxPixelIntensity = maxPixelIntensity;
            histogram.MinPixelIntensity = minPixelIntensity;
            return newChannel;
        }

        public void AddChannel(IChannelDefinition channelDefinition)
        {
            // Only the concrete ChannelDefinition can go into the project collection; null and
            // other IChannelDefinition implementations are rejected with ArgumentException.
            var channel = channelDefinition as ChannelDefinition;
            if (channel == null)
            {
                throw new ArgumentException("Given argument is not a valid channel definition.");
            }
            // The project collection's change event then adds the channel to the
            // ChannelDefinitions mirror through the handler.
            ProjectLayer.ChannelDefinitions.Add(channel);
        }

        public void RemoveChannel(IChannelDefinition channelDefinition)
        {
            // The direct casts throw InvalidCastException for other implementations and a null
            // argument throws NullReferenceException; the histogram is unregistered before the
            // channel leaves the project layer.
            histogramService.UnregisterHistogram(((ChannelDefinition)channelDefinition).Guid);
            ProjectLayer.ChannelDefinitions.Remove((ChannelDefinition)channelDefinition);
        }

        public IChannelGroup CreateChannelGroup()
        {
            return new ChannelGroup();
        }

        public void AddChannelGroup(IChannelGroup channelGroup)
        {
            var group = channelGroup as ChannelGroup;
            if (group == null)
            {
                throw new ArgumentException("Given argument is not a valid channel group.");
            }
            ProjectLayer.ChannelGroups.Add(group);
        }

        public void RemoveChannelGroup(Guid channelGroupId)
        {
            // An unknown Guid matches nothing and the call does nothing.
            IChannelGroup group = ProjectLayer.ChannelGroups.FirstOrDefault(g => g.Guid == channelGroupId);
            if (group != null)
            {
                RemoveChannelGroup(group);
            }
        }

        public void RemoveChannelGroup(IChannelGroup channelGroup)
        {
            // ToList takes a snapshot of the matching channels first, because removing from
            // ProjectLayer.ChannelDefinitions while enumerating it directly would invalidate the
            // enumerator. The group's channels and their histograms go before the group itself.
            foreach (var channelDefinition in ProjectLayer.ChannelDefinitions.Where(cd => cd.GroupGuid == channelGroup.Guid).ToList())
            {
                histogramService.UnregisterHistogram(channelDefinition.Guid);
                ProjectLayer.ChannelDefinitions.Remove(channelDefinition);
            }
            // The cast throws InvalidCastException for IChannelGroup implementations other than
            // ChannelGroup.
            ProjectLayer.ChannelGroups.Remove((ChannelGroup)channelGroup);
        }

        public ReadOnlyObservableCollection<IChannelDefinition> ChannelDefinitions
        {
            get { return readonlyChannelDefinitions; }
        }

        public ReadOnlyObservableCollection<IChannelGroup> ChannelGroups
        {
            get { return readonlyChannelGroups; }
        }

        public void ClearChannels()
        {
            // Removing one item at a time from index 0 lets each channel's histogram be
            // unregistered before that channel is removed. Channels go before groups, as in
            // RemoveChannelGroup.
            while (ProjectLayer.ChannelDefinitions.Count > 0)
            {
                histogramService.UnregisterHistogram(ProjectLayer.ChannelDefinitions[0].Guid);
                ProjectLayer.ChannelDefinitions.RemoveAt(0);
            }
            while (ProjectLayer.ChannelGroups.Count > 0)
            {
                ProjectLayer.ChannelGroups.RemoveAt(0);
            }
        }

        #endregion
    }
}
