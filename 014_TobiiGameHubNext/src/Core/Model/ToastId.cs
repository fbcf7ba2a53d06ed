/*
 * Wraps an int in its own value type, so equal numbers mean equal ids.
 */
namespace Tobii.GameHub.Next.Core.Model;

public readonly record struct ToastId(int Id);
