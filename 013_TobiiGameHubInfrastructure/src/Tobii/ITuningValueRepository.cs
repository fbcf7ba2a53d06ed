using System.Collections.Generic;

namespace Tobii.GameHub.Infrastructure.Tobii
{
    public interface ITuningValueRepository
    {
        /// <summary>
        /// Returns every stored tuning value; Update takes one.
        /// </summary>
        IEnumerable<GameHubTuningValue> GetAll();
        void Update(GameHubTuningValue tuningValue);
    }
}
