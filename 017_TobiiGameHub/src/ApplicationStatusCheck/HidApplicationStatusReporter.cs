/*
 * Reports the state of a HID-backed supported application to a status presenter. Initialize caches
 * the extended view feature's blocking HID and subscribes to its Started and Stopped events. Each
 * of those events reruns CheckApplicationStatus, which refreshes that HID and then sends mapper
 * readiness, config file readiness and whether HID configuration is needed, in that order. As a
 * Caliburn.Micro handler it also takes ConfigureHidMapperBlockingHidMessage, tries to configure
 * the blocking HID, and then either reports the error or rechecks. Shutdown drops the
 * subscriptions Initialize made.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using Tobii.GameHub.Domain.Hids;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Messages;
using Tobii.Gaming.Common.Net.Extensions;

namespace Tobii.GameHub.ApplicationStatusCheck
{
    public class HidApplicationStatusReporter : BaseApplicationStatusReporter<SupportedHidApplication>, Caliburn.Micro.IHandle<ConfigureHidMapperBlockingHidMessage>
    {
        /// <summary>
        /// The HID the feature names as blocking the mapper. It may be null, so the message
        /// builders test it before reading its Name.
        /// </summary>
        private IHid _supportedApplicationHidMapperBlockingHid;
        /// <summary>
        /// Suffixes appended to the blocking HID's Name to form resource keys; for a HID named X
        /// the help text key is XDisabledHelpText.
        /// </summary>
        private const string HidDisabledHelpTextResourceKeyName = "DisabledHelpText";
        private const string HidDisabledHelpUrlResourceKeyName = "DisabledHelpUrl";
        private const string HidDisabledConfigureDescriptionResourceKeyName = "DisabledConfigureDescription";
        private const string HidDisabledConfigureButtonTitleResourceKeyName = "DisabledConfigureButtonTitle";
        private readonly Caliburn.Micro.IEventAggregator _eventAggregator;

        public HidApplicationStatusReporter(Caliburn.Micro.IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Needs Application set first, because _application is dereferenced directly; the factory
        /// sets it before returning the reporter.
        /// </summary>
        public override void Initialize()
        {
            _supportedApplicationHidMapperBlockingHid = _application.ExtendedViewFeature.BlockingHid;
            _application.ExtendedViewFeature.Started += HidStarted;
            _application.ExtendedViewFeature.Stopped += HidStopped;
        }

        /// <summary>
        /// Removes the same two handlers Initialize added, so the feature stops calling this
        /// reporter and no longer holds a reference to it.
        /// </summary>
        public override void Shutdown()
        {
            _application.ExtendedViewFeature.Started -= HidStarted;
            _application.ExtendedViewFeature.Stopped -= HidStopped;
        }

        private void HidStarted(object sender, EventArgs e)
        {
            CheckApplicationStatus();
        }

        private void HidStopped(object sender, EventArgs e)
        {
            CheckApplicationStatus();
        }

        /// <summary>
        /// True when at least one install path is neither null nor empty; an empty list gives
        /// false.
        /// </summary>
        public bool IsSupportedApplicationInstalled
        {
            get { return _application.InstallDirectoryPaths.Any(installDirectoryPath => installDirectoryPath.IsNotNullAndNotEmpty()); }
        }

        public bool IsSupportedApplicationHidMapperReady
        {
            // Uses the same install test as above and also requires the feature's IsReady; both
            // must hold.
            get { return _application.InstallDirectoryPaths.Any(installDirectoryPath => installDirectoryPath.IsNotNullAndNotEmpty()) && _application.ExtendedViewFeature.IsReady; }
        }

        public override void CheckApplicationStatus()
        {
            // Re-read on every check so that the messages and a later Handle use the feature's
            // current blocking HID, not the one cached at Initialize.
            _supportedApplicationHidMapperBlockingHid = _application.ExtendedViewFeature.BlockingHid;
            // This call order is the order in which the presenter receives the three messages.
            CheckIfHidMapperIsReady();
            CheckConfigurationFile();
            CheckHidConfigurationNeeded();
        }

        private void CheckHidConfigurationNeeded()
        {
            // Needed only when a blocking HID exists and reports RequiresConfiguration; in every
            // other case IsNeeded false is sent.
            var isConfigurationNeeded = _application.IsNotNull() && _supportedApplicationHidMapperBlockingHid != null && _supportedApplicationHidMapperBlockingHid.RequiresConfiguration;
            Presenter.Handle(new HidConfigurationNeededMessage { IsNeeded = isConfigurationNeeded });
        }

        private void CheckConfigurationFile()
        {
            // If no install path is set, no file message is sent at all.
            if (IsSupportedApplicationInstalled)
            {
                if (_application.IsConfigFileAvailable)
                {
                    Presenter.Handle(new HidAppConfigurationFileReadyMessage { IsReady = true });
                }
                else
                {
                    Presenter.Handle(new HidAppConfigurationFileReadyMessage { IsReady = false, Text = Properties.Resources.SupportedApplicationConfigurationFileMissingMessage });
                }
            }
        }

        private void CheckIfHidMapperIsReady()
        {
            // When not ready, IsReady false is sent with texts taken from the blocking HID's
            // resources. Without a blocking HID, text and URL stay null and the description and
            // title stay empty.
            if (!IsSupportedApplicationHidMapperReady)
            {
                string helpText = null;
                if (_supportedApplicationHidMapperBlockingHid.IsNotNull())
                {
                    var helpTextResourceKeyName = _supportedApplicationHidMapperBlockingHid.Name + HidDisabledHelpTextResourceKeyName;
                    // A missing resource gives empty text here instead of null; the lookups below
                    // have no such fallback and can yield null.
                    helpText = Properties.Resources.ResourceManager.GetString(helpTextResourceKeyName, Properties.Resources.Culture) ?? string.Empty;
                }

                Uri helpUrl = null;
                if (_supportedApplicationHidMapperBlockingHid.IsNotNull())
                {
                    var helpUrlResourceKeyName = _supportedApplicationHidMapperBlockingHid.Name + HidDisabledHelpUrlResourceKeyName;
                    var helpUrlString = Properties.Resources.ResourceManager.GetString(helpUrlResourceKeyName, Properties.Resources.Culture);
                    // The string is used only if it is well formed; a null or malformed string
                    // leaves HelpUrl null.
                    helpUrl = Uri.IsWellFormedUriString(helpUrlString, UriKind.RelativeOrAbsolute) ? new Uri(helpUrlString) : null;
                }

                var configureHidDescription = string.Empty;
                if (_supportedApplicationHidMapperBlockingHid.IsNotNull())
                {
                    var configureHidDescriptionResourceKeyName = _supportedApplicationHidMapperBlockingHid.Name + HidDisabledConfigureDescriptionResourceKeyName;
                    configureHidDescription = Properties.Resources.ResourceManager.GetString(configureHidDescriptionResourceKeyName, Properties.Resources.Culture);
                }

                var hidMapperResetDescription = string.Empty;
                if (_supportedApplicationHidMapperBlockingHid.IsNotNull())
                {
                    var configureButtonTitleResourceKeyName = _supportedApplicationHidMapperBlockingHid.Name + HidDisabledConfigureButtonTitleResourceKeyName;
                    // The button title resource is read into hidMapperResetDescription and sent as
                    // ConfigureButtonTitle.
                    hidMapperResetDescription = Properties.Resources.ResourceManager.GetString(configureButtonTitleResourceKeyName, Properties.Resources.Culture);
                }

                Presenter.Handle(new HidMapperReadyMessage
                {
                    IsReady = false,
                    Text = helpText,
                    HelpUrl = helpUrl,
                    ConfigureHidDescription = configureHidDescription,
                    ConfigureButtonTitle = hidMapperResetDescription,
                });
            }
            else
            {
                Presenter.Handle(new HidMapperReadyMessage { IsReady = true });
            }
        }

        public void Handle(ConfigureHidMapperBlockingHidMessage message)
        {
            // Configure runs synchronously here, and its result picks the branch below.
            var configureResult = _supportedApplicationHidMapperBlockingHid.Configure();

            switch (configureResult)
            {
                // VcRedistMissing publishes a PrerequisiteMessage on the UI thread only when
                // ShowPopup is set; the error text is reported either way.
                case HidConfigureResult.VcRedistMissing:
                    if (message.ShowPopup)
                    {
                        _eventAggregator.PublishOnUIThread(new PrerequisiteMessage());
                    }
                    ReportConfigurationErrorToPresenter(GameHub.Properties.Resources.VCRedistMissing);
                    break;
                case HidConfigureResult.Failed:
                    ReportConfigurationErrorToPresenter(GameHub.Properties.Resources.HidConfigurationFailed);
                    break;
                // Any other result, including success, reruns the full check so the presenter
                // receives fresh state.
                default:
                    CheckApplicationStatus();
                    break;
            }
        }

        /// <summary>
        /// Every error report sets IsNeeded true and carries the given text as FailedAttemptText.
        /// </summary>
        private void ReportConfigurationErrorToPresenter(string errorMessage)
        {
            Presenter.Handle(new HidConfigurationNeededMessage
            {
                IsNeeded = true,
                FailedAttemptText = errorMessage
            });
        }
    }
}
