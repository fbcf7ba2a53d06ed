/*
 * Statistics recorder that can also be switched on or off, tagged with a tracker serial number,
 * uploaded and disposed.
 */
using System;
using Tobii.GameHub.Next.Infrastructure.Statistics;

namespace Tobii.GameHub.Core.Statistics
{
    public interface IStatisticsSetup : IStatisticsRecorder, IDisposable
    {
        void EnableStatistics(bool enable);

        void SetTrackerId(string trackerSerialNum);

        void Upload();
    }
}
