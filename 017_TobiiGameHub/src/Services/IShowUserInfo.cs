/*
 * Shows information to the user given by a URL.
 */
namespace Tobii.GameHub.Services
{
    public interface IShowUserInfo
    {
        void Show(string url);
    }
}
