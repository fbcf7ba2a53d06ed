/*
 * Wraps ThrottleAction with a Delay; Invoke requests a run.
 */
using System;

namespace Tobii.GameHub.Domain.Utils
{
    public interface IThrottle
    {
        TimeSpan Delay { get; set; }
        Action ThrottleAction { get; set; }
        
        void Invoke();
    }
}
