/*
 * Read-only projection of one LocalizationWarning for the localization tool's result list; each
 * property forwards to the wrapped warning without raising change notifications. Language and Type
 * are the fields the tool's culture and warning filters match against.
 */
using Caliburn.Micro;
using Tobii.GameHub.Tools.Localization;
using PropertyChangedBase = Caliburn.Micro.PropertyChangedBase;

namespace Tobii.GameHub.ViewModels
{
	public class LocalizationWarningViewModel : PropertyChangedBase
	{
		public string Component => _localizationWarning.Component;
		public string Language => _localizationWarning.Language;
		public string Type => _localizationWarning.Type;
		public string Name => _localizationWarning.Name;
		public string Value => _localizationWarning.Value;
		public string Message => _localizationWarning.Message;
		public string ResourceStatus => _localizationWarning.ResourceStatus;

		private readonly LocalizationWarning _localizationWarning;

		public LocalizationWarningViewModel(LocalizationWarning localizationWarning)
		{
			_localizationWarning = localizationWarning;
		}
	}
}
