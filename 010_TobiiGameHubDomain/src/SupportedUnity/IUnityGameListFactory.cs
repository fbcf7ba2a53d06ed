/*
 * Builds the supported Unity applications described at the given path.
 */
using System.Collections.Generic;
using Tobii.GameHub.Domain.Interfaces;

namespace Tobii.GameHub.Domain.SupportedUnity
{
    public interface IUnityGameListFactory
    {
        IEnumerable<ISupportedApplication> CreateFrom(string path);
    }
}
