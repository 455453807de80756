using Fei.Applications.Perseus.Base;
using Maps.Plugins.DataTypes;

namespace Maps.Plugins.Data.Job
{
    /// <summary>
    ///     Job that is responsible for acquiring the chamber overview.
    /// </summary>
    public class ChamberOverviewJob : JobBase
    {
        /// <summary>
        /// UsesMicroscope is set because acquiring the chamber overview needs the microscope.
        /// </summary>
        public ChamberOverviewJob()
        {
            DisplayName = "Acquire Chamber Overview";
            UsesMicroscope = true;
        }
    }
}
