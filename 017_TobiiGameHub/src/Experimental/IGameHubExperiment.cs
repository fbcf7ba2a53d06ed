using Caliburn.Micro;

namespace Tobii.GameHub.Experimental
{
    /// <summary>
    /// Experiment that can be listed and launched from its own screen.
    /// </summary>
    public interface IGameHubExperiment
    {
        /// <summary>
        /// Name of the experiments as it should appear in the GameHub experiments list
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Description of the experiments as it should appear in the GameHub experiments list
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Load gameHub as an experiment
        /// </summary>
        Screen Load();
    }
}
