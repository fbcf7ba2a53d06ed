/*
 * Rewrites messages and commands passing through the app's message loop according to feature
 * toggles read once at construction. It can force a tracker capability and append an extra game
 * entry to loaded game infos. A forced capability replaces what tracker status messages and the
 * loaded last capability report. While an override is active, the command that saves the last
 * capability is replaced by null.
 */
using AbreVinci.Embryo.App;
using Tobii.GameHub.Core.FeatureToggles.Toggles;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub
{
  public class FeatureToggleFilter : IMessageFilter<Next.Core.Message>, ICommandFilter<Next.Core.Command>
  {
    private readonly TrackerCapability? _overrideTrackerCapability;
    private readonly GameInfo _extraGameInfo;

    public FeatureToggleFilter(ForceD2CFeatureToggle forceD2C, ForceEyeTrackerFeatureToggle forceEyeTracker,
      ForceEyeXFeatureToggle forceEyeX, ForceHorizonFeatureToggle forceHorizon, Show123AllGamesFeatureToggle show123AllGames)
    {
      // The toggles are checked in this order and the first enabled one wins. With none enabled
      // the override stays null and tracker messages and commands pass through untouched.
      if (forceD2C.Enabled)
      {
        _overrideTrackerCapability = TrackerCapability.D2C;
      }
      else if (forceEyeTracker.Enabled)
      {
        _overrideTrackerCapability = TrackerCapability.EyeTracker;
      }
      else if (forceEyeX.Enabled)
      {
        _overrideTrackerCapability = TrackerCapability.ExeX;
      }
      else if (forceHorizon.Enabled)
      {
        _overrideTrackerCapability = TrackerCapability.Horizon;
      }

      if (show123AllGames.Enabled)
      {
        _extraGameInfo = Domain.SupportedUnity.AllFeaturesSupportedApplication.Info;
      }
    }

    public Message FilterMessage(Next.Core.Message message)
    {
      // Each case applies only when its toggle produced data; every other message is returned
      // unchanged.
      return message switch
      {
        Message.OnGameInfosLoaded om when _extraGameInfo is not null => Handle(om),
        Message.OnTrackerStatusChanged om when _overrideTrackerCapability is not null => Handle(om),
        Message.OnLastTrackerCapabilityLoaded om when _overrideTrackerCapability is not null => Handle(om),
        _ => message
      };
    }

    private Message.OnGameInfosLoaded Handle(Message.OnGameInfosLoaded message)
    {
      return message with
      {
        GameInfos = message.GameInfos.Add(_extraGameInfo)
      };
    }

    private Message.OnTrackerStatusChanged Handle(Message.OnTrackerStatusChanged message)
    {
      // Example: with an override of D2C and a reported EyeTracker, the result is a copy with D2C
      // and IsAnyTrackerConnected set to true. If the reported capability already equals the
      // override, the original message is kept as it is, connection flag included.
      var trackerCapability = _overrideTrackerCapability ?? message.TrackerStatus.Capability;
      if (trackerCapability != message.TrackerStatus.Capability)
      {
        return message with
        {
          TrackerStatus = message.TrackerStatus with
          {
            IsAnyTrackerConnected = true,
            Capability = trackerCapability,
          },
        };
      }

      return message;
    }

    private Message.OnLastTrackerCapabilityLoaded Handle(Message.OnLastTrackerCapabilityLoaded message)
    {
      var trackerCapability = _overrideTrackerCapability ?? message.TrackerCapability;
      if (trackerCapability != message.TrackerCapability)
      {
        return message with
        {
          TrackerCapability = trackerCapability
        };
      }

      return message;
    }
    public Command FilterCommand(Command command)
    {
      return command switch
      {
        Command.SaveLastTrackerCapabilityAsync when _overrideTrackerCapability is not null => null,
        _ => command
      };
    }
  }
}
