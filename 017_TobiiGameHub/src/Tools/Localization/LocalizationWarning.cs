/*
 * Holds one rule finding: the component and language where it occurred, a Type key taken from the
 * static strings, the resource name, a value, a message and, for some rules, the resource status.
 * Rules create it with the two-argument constructor and fill the rest with object initialisers.
 */
namespace Tobii.GameHub.Tools.Localization
{
    public class LocalizationWarning
    {
        /// <summary>
        /// Type receives the stored string, not the field name. For example,
        /// NoTextShouldNotBeTranslated stores "NoTranslateTextShouldNotBeTranslated".
        /// </summary>
        public static string MissingSpecialWord = "MissingSpecialWord";
        public static string TextShouldNotExist = "TextShouldNotExist"; 
        public static string TextIsMissing = "TextIsMissing";
        public static string TextNotChanged = "TextNotChanged";
        public static string TextShouldNotChanged = "TextShouldNotChanged";
        public static string TextShouldNotChangedIfNotMarked = "TextShouldNotChangedIfNotMarked";
        public static string ExceedMaxLength = "ExceedMaxLength";
        public static string ReservedTextShouldNotBeTranslated = "ReservedTextShouldNotBeTranslated";
        public static string NoTextShouldNotBeTranslated = "NoTranslateTextShouldNotBeTranslated";
        public static string WrongGameHubName = "WrongGameHubName";
        public static string ForbiddenContent = "ForbiddenContent";
        public static string NewTextsShouldNotAlreadyBeTranslated = "NewTextsShouldNotAlreadyBeTranslated";

        /// <summary>
        /// This constructor leaves every property null.
        /// </summary>
        public LocalizationWarning() { }
        public LocalizationWarning(string component, string language)
        {
            Component = component;
            Language = language;
        }

        /// <summary>
        /// Component, Value and ResourceStatus are left out of this text, and null properties print
        /// as empty.
        /// </summary>
        public override string ToString() => $"WARNING: There is {Type} warning for {Name} entry in {Language} locale with message {Message}";

        public string Component { get; set; }
        public string Language { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Message { get; set; }
        public string ResourceStatus { get; set; }
    }       
}
