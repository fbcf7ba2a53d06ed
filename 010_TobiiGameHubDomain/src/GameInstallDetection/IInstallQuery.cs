/*
 * A sequence of query strings: Next returns one, and IsEmpty reports whether any remain.
 */
namespace Tobii.GameHub.Domain.GameInstallDetection
{
    public interface IInstallQuery
    {
        string Next();
        bool IsEmpty();
    }
}
