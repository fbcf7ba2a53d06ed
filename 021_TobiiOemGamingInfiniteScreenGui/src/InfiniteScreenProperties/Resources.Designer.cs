// Resources of the start-up error dialogs (Resources.resx), in the form of a designer-generated class.
namespace Tobii.Oem.Gaming.InfiniteScreen.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the strings in Resources.resx.
    /// </summary>
    public class Resources
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("Tobii.Oem.Gaming.InfiniteScreen.Properties.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string DependencyResolutionExceptionWindowMessage => ResourceManager.GetString("DependencyResolutionExceptionWindowMessage", Culture);

        public static string ExceptionWindowCaption => ResourceManager.GetString("ExceptionWindowCaption", Culture);
    }
}
