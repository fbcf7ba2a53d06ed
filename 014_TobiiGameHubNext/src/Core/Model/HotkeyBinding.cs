/*
 * Record associating a game's hotkey settings with the message it triggers.
 */
namespace Tobii.GameHub.Next.Core.Model;

public record HotkeyBinding(GameId GameId, HotkeySettings Settings, Message TriggerMessage);
