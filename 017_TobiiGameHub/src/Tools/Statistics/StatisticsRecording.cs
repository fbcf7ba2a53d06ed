/*
 * One statistics entry: a key fixed at construction, plus parameters that can be replaced.
 */
namespace Tobii.GameHub.Tools.Statistics
{
    public class StatisticsRecording
    {
        public string Key { get; private set; }
        public object[] Parameters { get; set; }

        public StatisticsRecording(string key, object[] parameters)
        {
            Key = key;
            Parameters = parameters;
        }
    }
}
