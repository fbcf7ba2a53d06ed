/*
 * Dialog about a missing prerequisite: Browse opens Resources.VCRedistInstallationUrl through
 * Process.Start, and Ok closes the dialog.
 */
using System.Diagnostics;
using Caliburn.Micro;
using Tobii.GameHub.Domain.Utils;
using Tobii.GameHub.Properties;

namespace Tobii.GameHub.ViewModels
{
    public class PrerequisiteViewModel : Screen
    {
        private readonly IPrerequisite _prerequisite;

        public PrerequisiteViewModel(IPrerequisite prerequisite)
        {
            _prerequisite = prerequisite;
        }

        public void Browse()
        {
            Process.Start(Resources.VCRedistInstallationUrl);
        }

        public void Ok()
        {
            TryClose();
        }
    }
}
