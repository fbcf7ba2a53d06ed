/*
 * Main window operations: close, show and bring forward, optionally topmost, and load or save
 * size.
 */
namespace Tobii.GameHub
{
    public interface IGameHubWindow
    {
        void Close();
        void ShowAndBringToFront();
        void ShowAndFocusWindow(bool TopMost);
        void LoadSize();
        void SaveSize();
        bool IsLoaded { get; }
    }
}
