// Stand-in for Perseus (host application): the UI dispatcher. Not the real Perseus.
using System;
using Maps.Common.Services;

namespace Fei.Applications.Perseus.Services
{
    /// <summary>
    /// There is no UI thread here: the action runs on the calling thread.
    /// </summary>
    public class DispatcherService : IDispatcherService
    {
        public void Invoke(Action action)
        {
            action();
        }
    }
}
