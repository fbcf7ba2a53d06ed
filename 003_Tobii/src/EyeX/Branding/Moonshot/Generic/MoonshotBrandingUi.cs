/*
 * Supplies the WPF skin for the Moonshot generic branding. It loads three resource dictionaries
 * from XAML files compiled into the assembly that holds this code.
 */
namespace Tobii.EyeX.Branding.Moonshot.Generic
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows;
    using Framework;

    internal class MoonshotBrandingUi : IBrandingUi
    {
        public void Initialize(IBrandingContext context)
        {
           
        }

        IList<ResourceDictionary> IBrandingUi.GetSkinResourceDictionaries()
        {
            // The assembly's simple name builds each component URI, so an assembly named Foo
            // yields "/Foo;component/Style.xaml" and the skin follows whichever assembly the class
            // is built into.
            var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            return new List<ResourceDictionary>
            {
                new ResourceDictionary() { Source = new Uri("/" + assemblyName + ";component/Style.xaml", UriKind.RelativeOrAbsolute) },
                new ResourceDictionary() { Source = new Uri("/" + assemblyName + ";component/Images.xaml", UriKind.RelativeOrAbsolute) },
                new ResourceDictionary() { Source = new Uri("/" + assemblyName + ";component/EyeXConfig.xaml", UriKind.RelativeOrAbsolute) },
            };
        }
    }
}
