/*
 * Drives the license-agreement step of onboarding. The step stays visible while the onboarding
 * source reports that onboarding is needed, or after ShowAccepted has been called. The agreement
 * text is loaded lazily from an RTF resource embedded in the assembly. Agreeing records
 * acceptance, publishes an EulaMessage on the UI thread, turns statistics on and refreshes
 * ShowFragment. Declining publishes a quit message. Close clears the accepted-view flag and
 * publishes FragmentChangedMessage so the host can re-evaluate its fragments.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using Caliburn.Micro;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Messages;
using Tobii.GameHub.Core.Statistics;


namespace Tobii.GameHub.ViewModels
{
    public class EulaOnboardingFragmentViewModel : Screen, IOnboardingFragmentViewModel
    {
        private IEulaOnboarding _onboarding;
        private readonly IEventAggregator _eventAggregator;
        private readonly IStatisticsSetup _statistcsSetup;
        // A FlowDocument, held as object so this view model loads where WPF is absent (Mono).
        private object _eulaDocument;
        /// <summary>
        /// Set by ShowAccepted to keep the fragment visible after acceptance; while true,
        /// ShowAcceptDecline is false and Close resets it.
        /// </summary>
        private bool _showAccepted;

        public int SortingIndex => 1;

        public bool ShowFragment => _onboarding.ShowOnboarding || _showAccepted;

        public EulaOnboardingFragmentViewModel(IEulaOnboarding onboarding, IEventAggregator eventAggregator, IStatisticsSetup statisticsSetup)
        {
            _onboarding = onboarding;
            _eventAggregator = eventAggregator;
            _statistcsSetup = statisticsSetup;
        }

        public void EulaDecline()
        {
            _eventAggregator.PublishOnCurrentThread(new QuitApplicationMessage());
        }

        public void EulaAgree()
        {
            // ShowFragment is raised only after acceptance is recorded, so bindings re-read it
            // against the updated onboarding state.
            _onboarding.AcceptEula();
            _eventAggregator.PublishOnUIThread(new EulaMessage());
            _statistcsSetup.EnableStatistics(true);
            NotifyOfPropertyChange(() => ShowFragment);
        }

        public FlowDocument EulaDocument
        {
            get
            {
                // The document is built at most once, and only while the fragment would be shown;
                // otherwise the getter returns null. A failed load still caches an empty document,
                // so it is not retried.
                if (_eulaDocument == null && ShowFragment)
                    _eulaDocument = LoadEulaFromResource();
                return (FlowDocument)_eulaDocument;
            }
        }
        
        public bool ShowAcceptDecline => !_showAccepted;

        public void Close()
        {
            _showAccepted = false;
            _eventAggregator.PublishOnCurrentThread(new FragmentChangedMessage());
        }
        
        public void ShowAccepted()
        {
            _showAccepted = true;
        }

        private static FlowDocument LoadEulaFromResource()
        {
            // The resource name is EntryPoint's namespace plus ".InternalResources.eula.rtf", so
            // the RTF must be embedded in EntryPoint's assembly under that exact name.
            var currentType = typeof(EntryPoint);
            var flowDocument = new FlowDocument();
            Stream eulaStream = null;
            try
            {
                var assembly = Assembly.GetAssembly(currentType);
                eulaStream = assembly.GetManifestResourceStream(currentType.Namespace + ".InternalResources.eula.rtf");
                var range = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
                // Loading into the whole range replaces the empty document with the parsed RTF. A
                // missing resource yields a null stream, which makes Load throw, and the catch
                // then returns the empty document.
                range.Load(eulaStream, DataFormats.Rtf);
            }
            catch (Exception)
            {
                // Ignore. Eula can not be showed.
            }
            finally
            {
                // Runs on success and on failure; the null check covers a resource that was never
                // found.
                eulaStream?.Close();
            }

            return flowDocument;
        }
    }
}
