/*
 * Exposes an ExtendedViewFeature with its list of outputs, plus Start and Stop to run or halt the
 * service.
 */
using System.Collections.Generic;
using Tobii.GameHub.Domain.SupportedHid;


namespace Tobii.GameHub.Experimental.ExtendedViewAPI
{
    public interface IExtendedViewOutputService
    {
        ExtendedViewFeature Feature { get; }
        IList<IGameHubExtendedViewOutput> Outputs { get; }
        void Start();
        void Stop();
    }
}
