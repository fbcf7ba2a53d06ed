/*
 * Wraps the current WPF application's main window for showing, focusing and closing it, and keeps
 * its bounds across runs through the injected size repository. Close saves the bounds before
 * closing. ShowAndBringToFront restores the saved bounds, but only the first time it runs while a
 * main window exists, because the load flag blocks later restores. Apart from Close, every
 * operation returns without effect when there is no main window yet.
 */
using System.Windows;
using Tobii.GameHub.Domain.Interfaces;

namespace Tobii.GameHub
{
    public class GameHubWindow : IGameHubWindow
    {
        private readonly IWindowSizeRepo _windowSizeRepo;
        /// <summary>
        /// Set after the first restore, so later shows keep the window's current bounds instead of
        /// reapplying the saved ones.
        /// </summary>
        private bool _didLoadSize = false;

        /// <summary>
        /// Read again on every access, so it follows whatever window the application currently
        /// treats as main, and it can be null before one is assigned.
        /// </summary>
        private Window MainWindow => Application.Current.MainWindow;

        public GameHubWindow(IWindowSizeRepo windowSizeRepo)
        {
            _windowSizeRepo = windowSizeRepo;
        }

        public bool IsLoaded => MainWindow != null;

        public void Close()
        {
            this.SaveSize();
            MainWindow.Close();
        }

        public void LoadSize()
        {
            if (IsLoaded && !_didLoadSize)
            {
                var size = _windowSizeRepo.Load();
                // Switching to Normal first makes Left, Top, Width and Height apply to the
                // restored bounds; the saved maximized state is reapplied after them.
                MainWindow.WindowState = WindowState.Normal;
                MainWindow.Left = size.Left;
                MainWindow.Top = size.Top;
                MainWindow.Width = size.Width;
                MainWindow.Height = size.Height;
                MainWindow.WindowState = size.Maximized ? WindowState.Maximized : WindowState.Normal;
                _didLoadSize = true;
            }
        }

        public void SaveSize()
        {
            if (IsLoaded)
            {
                // The maximized flag is captured before forcing Normal so that the stored position
                // and size are the normal bounds rather than the maximized ones; the window is
                // left in Normal state afterwards.
                var maximized = MainWindow.WindowState == WindowState.Maximized;
                MainWindow.WindowState = WindowState.Normal;

                var size = new WindowSize
                {
                    Left = MainWindow.Left,
                    Top = MainWindow.Top,
                    Width = MainWindow.Width,
                    Height = MainWindow.Height,
                    Maximized = maximized
                };

                _windowSizeRepo.Save(size);
            }
        }

        public void ShowAndBringToFront()
        {
            if (IsLoaded)
            {
                MainWindow.ShowActivated = true;
                MainWindow.ShowInTaskbar = true;
                MainWindow.Opacity = 100;
                // Restores the saved bounds before the window becomes visible, and only on the
                // first show.
                LoadSize();
                MainWindow.Show();
                MainWindow.Activate();
            }
        }

        public void ShowAndFocusWindow(bool TopMost)
        {
            if (IsLoaded)
            {
                ShowAndBringToFront();
                MainWindow.Focus();
                // Applied after showing, so the window stays above others only when TopMost is
                // true; a minimized window is then returned to Normal.
                MainWindow.Topmost = TopMost;
                if (MainWindow.WindowState == WindowState.Minimized)
                {
                    MainWindow.WindowState = WindowState.Normal;
                }
            }
        }
    }
}
