/*
 * Requires the phrase "Game Hub" to remain in a translation whenever the source value contains it,
 * or a previous translation contained it.
 */
namespace Tobii.GameHub.Tools.Localization.Rules
{
    public class GameHubNameRule : ILocalizationRule
    {
        public bool Enabled { get; set; } = true;

        private string _gameHubName = "Game Hub";
        public LocalizationWarning Check(LocalizationResource resource, string oldText, string newText, string component, string language)
        {
            // Matching is case-sensitive. For example, source "Open Game Hub" with new text
            // "Ouvrir le hub" warns, and a new text of "Ouvrir Game Hub" passes.
            if (resource.Value.Contains(_gameHubName) || (oldText != null && newText != null && oldText.Contains(_gameHubName)))
            {
                // A null newText reaches this line when only resource.Value matched, and it
                // is skipped.
                if (newText != null && !newText.Contains(_gameHubName))
                {
                    return new LocalizationWarning(component, language)
                    {
                        Type = LocalizationWarning.WrongGameHubName,
                        Name = resource.Name,
                        Value = "from " + oldText + " To " + newText + ". (Value: " + resource.Value + ")",
                        Message = "Game Hub must exist if it exists in original text."
                    };
                }
            }
            return null;
        }
    }
}
