/*
 * Reports a HID-based application's status to the presenter as three messages: whether its
 * InfiniteScreen feature is ready, whether its configuration file is available, and whether the
 * blocking HID needs configuring. Initialize subscribes to the feature's Started and Stopped
 * events, and each event reruns the full check; Shutdown unsubscribes both. The blocking HID is
 * cached in a field that is refreshed on each check. The message builders and the configure
 * handler read that field, and the handler reruns the check after a successful Configure.
 */
using System;

using Caliburn.Micro;

using Tobii.Common.Logging;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Exceptions;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Messages;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Properties;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ApplicationStatusCheck
{
    public class HidApplicationStatusReporter : BaseApplicationStatusReporter<SupportedHidApplication>, IHandle<ConfigureHidMapperBlockingHidMessage>
    {
        /// <summary>
        /// Blocking HID of the feature, captured in Initialize and refreshed at the start of every
        /// CheckApplicationStatus; the builders below allow it to be null.
        /// </summary>
        private IHid _supportedApplicationHidMapperBlockingHid;

        /// <summary>
        /// Application and Presenter must be set before this runs, because _application is
        /// dereferenced here and the event handlers later call into Presenter.
        /// </summary>
        public override void Initialize()
        {
            _supportedApplicationHidMapperBlockingHid = _application.InfiniteScreenFeature.BlockingHid;
            // Starting or stopping the feature triggers a full recheck, so the presenter gets
            // fresh messages on either change.
            _application.InfiniteScreenFeature.Started += HidStarted;
            _application.InfiniteScreenFeature.Stopped += HidStopped;
        }

        public override void Shutdown()
        {
            // Removes the same handlers so the feature no longer calls this reporter after
            // shutdown.
            _application.InfiniteScreenFeature.Started -= HidStarted;
            _application.InfiniteScreenFeature.Stopped -= HidStopped;
        }

        private void HidStarted(object sender, EventArgs e)
        {
            CheckApplicationStatus();
        }

        private void HidStopped(object sender, EventArgs e)
        {
            CheckApplicationStatus();
        }

        public bool IsSupportedApplicationInstalled
        {
            // Installed only means the install directory path is non-empty; nothing here checks
            // the disk.
            get { return _application.InstallDirectoryPath.IsNotNullAndNotEmpty(); }
        }

        public bool IsSupportedApplicationHidMapperReady
        {
            // Requires installation as defined above plus the feature's own IsReady flag.
            get { return _application.InstallDirectoryPath.IsNotNullAndNotEmpty() && _application.InfiniteScreenFeature.IsReady; }
        }

        public override void CheckApplicationStatus()
        {
            // The HID is refreshed first because all three checks read the field. Messages reach
            // the presenter in this order: mapper readiness, config file, then configuration need.
            _supportedApplicationHidMapperBlockingHid = _application.InfiniteScreenFeature.BlockingHid;

            CheckIfHidMapperIsReady();
            CheckConfigurationFile();
            CheckHidConfigurationNeeded();
        }

        private void CheckHidConfigurationNeeded()
        {
            // True only when a blocking HID exists and reports RequiresConfiguration; a message is
            // sent in both cases, so false is reported too.
            var isHidConfigurationNeeded = _application.IsNotNull() 
                    && _supportedApplicationHidMapperBlockingHid != null 
                    && _supportedApplicationHidMapperBlockingHid.RequiresConfiguration;

            Presenter.Handle(new HidConfigurationNeededMessage { IsNeeded = isHidConfigurationNeeded });
        }

        private void CheckConfigurationFile()
        {
            // Ready requires both installation and an available config file; otherwise a not-ready
            // message with text is sent.
            if (IsSupportedApplicationInstalled && _application.IsConfigFileAvailable)
            {
                Presenter.Handle(new HidAppConfigurationFileReadyMessage {IsReady = true});
                return;
            }

            // Generic fallback text, replaced when a per-application resource string exists.
            string messageNotification = Resources.SupportedApplicationConfigurationFileMissingMessage;
            Guid appGuid = _application.Guid;
            if (appGuid.IsNotNull())
            {
                // Looks up a resource named after this application's Guid.
                string resourceKey = BuildResourceKeySetApplicationConfigMissingText(appGuid);
                string localizedMessage = InfiniteScreen.Gui.Properties.Resources.ResourceManager.GetString(resourceKey, InfiniteScreen.Gui.Properties.Resources.Culture);
                // ResourceManager.GetString returns null for an absent key, so a missing or empty
                // entry keeps the fallback.
                if (localizedMessage.IsNotNullAndNotEmpty())
                {
                    messageNotification = localizedMessage;
                }
            }
            Presenter.Handle(new HidAppConfigurationFileReadyMessage {IsReady = false, Text = messageNotification});
        }

        private static string BuildResourceKeySetApplicationConfigMissingText(Guid appGuid)
        {
            // Example: Guid 0f8fad5b-d9cb-469f-a165-70867728950e becomes
            // 0F8FAD5BD9CB469FA16570867728950E, and the resource suffix is then appended.
            var composedGuid = appGuid.ToString().Replace("-", "").ToUpperInvariant();

            return composedGuid + Resources.SupportedApplicationConfigurationFileMissingMessageResourceKeyName;
        }

        private void CheckIfHidMapperIsReady()
        {
            // When not ready, the help text, URL, description and button title are all looked up
            // under the blocking HID's Name plus a fixed suffix per item.
            if (!IsSupportedApplicationHidMapperReady)
            {
                // Without a blocking HID the text is empty; with one whose key has no resource,
                // GetString gives null.
                var readinessMessage = _supportedApplicationHidMapperBlockingHid.IsNotNull()
                    ? InfiniteScreen.Gui.Properties.Resources.ResourceManager.GetString(_supportedApplicationHidMapperBlockingHid.Name + Resources.HidDisabledHelpTextResourceKeyName, InfiniteScreen.Gui.Properties.Resources.Culture)
                    : String.Empty;
                var readinessDetailsUri = BuildReadinessDetailsUri();
                var configureHidDescription = BuildConfigureHidDescription();
                var configureButtonTitle = BuildConfigureButtonTitle();

                Presenter.Handle(new HidMapperReadyMessage
                                     {
                                         IsReady = false,
                                         Text = readinessMessage,
                                         HelpUrl = readinessDetailsUri,
                                         ConfigureHidDescription = configureHidDescription,
                                         ConfigureButtonTitle = configureButtonTitle
                                     });
            }
            else
            {
                // A ready message carries no text, link or button data.
                Presenter.Handle(new HidMapperReadyMessage {IsReady = true});
            }
        }

        private Uri BuildReadinessDetailsUri()
        {
            if (_supportedApplicationHidMapperBlockingHid.IsNotNull())
            {
                var helpUrlResourceKeyName = _supportedApplicationHidMapperBlockingHid.Name + Resources.HidDisabledHelpUrlResourceKeyName;
                var helpUrlString = InfiniteScreen.Gui.Properties.Resources.ResourceManager.GetString(helpUrlResourceKeyName, InfiniteScreen.Gui.Properties.Resources.Culture);
                // A null or malformed string fails IsWellFormedUriString and yields a null help
                // link instead of an exception.
                return Uri.IsWellFormedUriString(helpUrlString, UriKind.RelativeOrAbsolute) ? new Uri(helpUrlString) : null;
            }

            return null;
        }

        private string BuildConfigureHidDescription()
        {
            if (_supportedApplicationHidMapperBlockingHid.IsNotNull())
            {
                var hidConfigureHidDescriptionResourceKey = _supportedApplicationHidMapperBlockingHid.Name +
                                                               Resources.HidDisabledConfigureDescriptionResourceKeyName;
                return InfiniteScreen.Gui.Properties.Resources.ResourceManager.GetString(hidConfigureHidDescriptionResourceKey, InfiniteScreen.Gui.Properties.Resources.Culture);
            }

            return string.Empty;
        }

        private string BuildConfigureButtonTitle()
        {
            if (_supportedApplicationHidMapperBlockingHid.IsNotNull())
            {
                var hidButtonTitleResourceKey = _supportedApplicationHidMapperBlockingHid.Name +
                                                 Resources.HidDisabledConfigureButtonTitleResourceKeyName;
                return InfiniteScreen.Gui.Properties.Resources.ResourceManager.GetString(hidButtonTitleResourceKey, InfiniteScreen.Gui.Properties.Resources.Culture);
            }

            return string.Empty;
        }

        /// <summary>
        /// Handles a published ConfigureHidMapperBlockingHidMessage by calling Configure on the
        /// cached HID. A VJoyException is reported as configuration still needed, using the
        /// exception message, then logged, and the recheck is skipped.
        /// </summary>
        public void Handle(ConfigureHidMapperBlockingHidMessage message)
        {
            try
            {
                _supportedApplicationHidMapperBlockingHid.Configure();
            }
            catch (VJoyException vJoyException)
            {
                var vJoyCauseDueToConflict = vJoyException.Message;
                Presenter.Handle(new HidConfigurationNeededMessage {IsNeeded = true, FailedAttemptTest = vJoyCauseDueToConflict});

                this.LogInfo(vJoyCauseDueToConflict);

                return;
            }

            // After a successful Configure, all three checks run again so the presenter receives
            // the new state.
            CheckApplicationStatus();
        }
    }
}
