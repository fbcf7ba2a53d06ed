/*
 * Wraps an int so that game identifiers are their own value-equality type.
 */
namespace Tobii.GameHub.Next.Core.Model;

public readonly record struct GameId(int Value);
