/*
 * Event arguments that carry one statistics recording, which can only be set through the
 * constructor.
 */
using System;

namespace Tobii.GameHub.Tools.Statistics
{
    public class StatisticsRecordedEventArgs : EventArgs
    {
        public StatisticsRecording StatisticsRecording { get; private set; }

        public StatisticsRecordedEventArgs(StatisticsRecording statisticsRecording)
        {
            StatisticsRecording = statisticsRecording;
        }
    }
}
