/*
 * Exposes the game integration API's tuning values as a repository: GetAll returns whatever
 * GetTuningValues yields, and Update hands a single value to SetTuningValue, with no caching or
 * validation in between.
 */
using System.Collections.Generic;
using Tobii.GameIntegration.Net;

namespace Tobii.GameHub.Infrastructure.Tobii
{
    public class TuningValueRepository : ITuningValueRepository
    {
        private ITobiiGameIntegrationApi _tobiiGameIntegrationApi;

        public TuningValueRepository(ITobiiGameIntegrationApi tobiiGameIntegrationApi)
        {
            _tobiiGameIntegrationApi = tobiiGameIntegrationApi;
        }
        
        public IEnumerable<GameHubTuningValue> GetAll()
        {
            return _tobiiGameIntegrationApi.GetTuningValues();
        }

        public void Update(GameHubTuningValue tuningValue)
        {
            _tobiiGameIntegrationApi.SetTuningValue(tuningValue);
        }
    }
}
