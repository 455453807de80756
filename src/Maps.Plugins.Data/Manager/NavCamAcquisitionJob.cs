/*
 * Acquisition job with a fixed display name, flagged as using the microscope.
 */
using Maps.Plugins.Data.Job;

namespace Maps.Plugins.Manager
{
    public class NavCamAcquisitionJob : JobBase
    {
        public NavCamAcquisitionJob()
        {
            DisplayName = "Acquire NavCam Image";
            UsesMicroscope = true;
        }
    }
}
