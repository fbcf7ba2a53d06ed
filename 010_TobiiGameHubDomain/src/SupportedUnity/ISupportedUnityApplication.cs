/*
 * Reports a Unity game's activation failures as plugin invocation exceptions.
 */
using System;

namespace Tobii.GameHub.Domain.SupportedUnity
{
    public interface ISupportedUnityApplication
    {
        event Action<UnityGamePluginInvokationException> ActivationError; 
    }
}
