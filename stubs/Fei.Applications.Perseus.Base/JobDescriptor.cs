// Stand-in for Perseus (host application): the base of the job descriptions. Not the real Perseus.
using System.Runtime.Serialization;

namespace Fei.Applications.Perseus.Base
{
    [DataContract(IsReference = true, Namespace = "Maps.Plugins.Manager")]
    public class JobDescriptor
    {
        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public bool UsesMicroscope { get; set; }
    }
}
