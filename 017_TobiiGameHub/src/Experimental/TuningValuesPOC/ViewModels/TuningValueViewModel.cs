/*
 * Bindable wrapper for one tuning value. Each set clamps the value to its range, saves it through
 * the repository and raises a change notification.
 */
using Caliburn.Micro;
using Tobii.Gaming.Common.Net.Extensions;
using Tobii.GameHub.Infrastructure.Tobii;

namespace Tobii.GameHub.Experimental.TuningValuesPOC.ViewModels
{
	public class TuningValueViewModel : PropertyChangedBase
	{
		private GameHubTuningValue _tuningValue;
		private readonly ITuningValueRepository _tuningValueRepository;

		public float Min => _tuningValue.Min;
		public float Max => _tuningValue.Max;
		public string Name => _tuningValue.Name;

		public float Value
		{
			get { return _tuningValue.Value; }
			set
			{
				// Example: with Min 0 and Max 10, setting 12 stores 10; the notification fires
				// even when the value does not change.
				_tuningValue.Value = value.Clamp(Min, Max);
				_tuningValueRepository.Update(_tuningValue);
				NotifyOfPropertyChange(() => Value);
			}
		}

		public void Reset()
		{
			// Goes through the setter, so the default is clamped and saved too.
			Value = _tuningValue.DefaultValue;
		}

		public TuningValueViewModel(GameHubTuningValue tuningValue, ITuningValueRepository tuningValueRepository)
		{
			_tuningValue = tuningValue;
			_tuningValueRepository = tuningValueRepository;
		}
	}
}
