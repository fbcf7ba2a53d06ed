/*
 * Supplies the WPF skin for this branding as two resource dictionaries loaded from XAML files
 * packed into the executing assembly.
 */
namespace Tobii.EyeX.Branding.Maverick.Generic
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows;
    using Tobii.EyeX.Branding.Framework;

    internal class MaverickBrandingUi : IBrandingUi
    {
        IReadOnlyList<ResourceDictionary> IBrandingUi.GetSkinResourceDictionaries()
        {
            // The assembly's simple name forms "/Name;component/File.xaml" URIs, so both XAML
            // files must be compiled into the assembly this class lives in.
            var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;

            return new List<ResourceDictionary>
            {
                new ResourceDictionary { Source = new Uri("/" + assemblyName + ";component/Style.xaml", UriKind.RelativeOrAbsolute) },
                new ResourceDictionary { Source = new Uri("/" + assemblyName + ";component/MaverickGenericImages.xaml", UriKind.RelativeOrAbsolute) }
            };
        }
    }
}
