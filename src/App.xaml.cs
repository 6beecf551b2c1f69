/*
 * Keeps one instance of the program running. Startup takes a named mutex, and a later process
 * signals the running window and shuts down before creating anything. The first process builds the
 * shared LocalSettings and CAbtoPhone, which are reached through App.Current, then shows
 * ClockWindow and saves the settings on exit.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using SIPVoipSDK;

namespace AthanSip
{
    /// <summary>
    /// The application: one settings object and one phone for the run, one running instance.
    /// </summary>
    public partial class App : Application
    {
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string className, string windowName);
        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr window, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Kept for the whole run so the named mutex stays owned by this process while it lives.
        /// </summary>
        private System.Threading.Mutex mInstanceMutex;

        public LocalSettings LSettings { get; private set; }
        public CAbtoPhone AbtoPhone { get; private set; }
        public int SwitchedPhoneLine { get; set; }

        public static new App Current
        {
            get { return (App)Application.Current; }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            bool bFirstInstance;
            // bFirstInstance is true only when this call created the mutex, so the mutex is owned
            // here; any later start gets false.
            mInstanceMutex = new System.Threading.Mutex(true, "AthanSip_SingleInstance", out bFirstInstance);
            // A second start brings the running window back (ClockWindow.WndProc, message 1025)
            // and exits.
            if (!bFirstInstance)
            {
                // Matches the window by its title alone. When no window is found, nothing is
                // posted, and this process still shuts down.
                IntPtr wnd = FindWindow(null, "AthanSip");
                if (wnd != IntPtr.Zero)
                {
                    PostMessage(wnd, 1025, IntPtr.Zero, IntPtr.Zero);
                }
                Shutdown();
                return;
            }
            LSettings = new LocalSettings();
            AbtoPhone = new CAbtoPhone();
            new ClockWindow().Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // This is null in a second instance, which returns before creating settings, so on
            // that exit nothing is saved.
            if (LSettings != null)
            {
                LSettings.Save();
            }
            base.OnExit(e);
        }

        public void ChangeTheme(bool night)
        {
            MainWindow.Background = night ? new SolidColorBrush(Color.FromRgb(0x1E, 0x21, 0x29)) : Brushes.WhiteSmoke;
            MainWindow.Foreground = night ? Brushes.WhiteSmoke : new SolidColorBrush(Color.FromRgb(0x1E, 0x21, 0x29));
        }

        public void HideSplashScreen()
        {
            foreach (Window w in Windows)
            {
                if (w is SplashWindow)
                {
                    w.Close();
                    return;
                }
            }
        }
    }
}
