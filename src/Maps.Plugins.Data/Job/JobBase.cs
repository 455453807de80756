/*
 * Abstract job base; DataContract with IsReference keeps shared job objects as references when
 * serialized.
 */
using System.Runtime.Serialization;
using Fei.Applications.Perseus.Base;

namespace Maps.Plugins.Data.Job
{
    [DataContract(IsReference = true, Namespace = "Maps.Plugins.Manager")]
    [KnownType(typeof(JobDescriptor))]
    public abstract class JobBase : JobDescriptor
    {
        protected JobBase() { }
    }
}
