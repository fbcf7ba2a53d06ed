/*
 * Immutable record tying a toast's id and game to its info; equality compares all three.
 */
namespace Tobii.GameHub.Next.Core.Model;

public sealed record Toast(ToastId Id, GameId GameId, ToastInfo Info);
