/*
 * Runs the app's main window: a clock face with Gregorian and Hijri dates, a countdown to the next
 * automatic dial, a phone panel for manual calls, and a tray icon that stands in for the window
 * when it is hidden. Window_Loaded loads settings, builds the tray icon, lays out and themes the
 * window, attaches the phone's events and queues phone initialization on the dispatcher.
 * HandleClockTick, given the current time, refreshes the day's data on a new day, re-picks the
 * theme and, in pro mode, checks the dial contexts for calls to start. A call then moves through
 * the phone events: established, an optional delay, playback of each voice file in turn, then
 * hang-up and a done state on the item. Panel calls live in mPhonePanelContext, apart from the
 * dial contexts in settings, and a trial timer sets the pro flag three seconds after load and then
 * each hour while a trial runs.
 */
using SIPVoipSDK;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DevMateKit.DMActivation.API;
using DevMateKit.DMFramework;

namespace AthanSip
{
    /// <summary>
    /// Interaction logic for ClockWindow.xaml
    /// </summary>
    public partial class ClockWindow
    {
        /// <summary>
        /// Static routed commands. Window_Loaded binds them to Ctrl+K for the phone panel and
        /// Ctrl+S for settings, and adds the key gestures to these shared objects each time it
        /// runs.
        /// </summary>
        public static System.Windows.Input.RoutedCommand openPhoneWndCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand openSettingsWndCommand = new System.Windows.Input.RoutedCommand();
        /// <summary>
        /// Win32 window-style calls that displWindow uses to set or clear the tool-window extended
        /// style on the main window handle.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr window, int index, int value);
        /// <summary>
        /// Index of the extended window style for GetWindowLong and SetWindowLong, and the
        /// tool-window bit that displWindow sets or clears.
        /// </summary>
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOOLWINDOW = 0x00000080;
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr window, int index);
        /// <summary>
        /// Created in InitilizeNotifyIcon. displNextTimer writes its Text, so it must exist first,
        /// which is why Window_Loaded builds it before the first displNextTimer call.
        /// </summary>
        private System.Windows.Forms.NotifyIcon m_notifyIcon = null;
        /// <summary>
        /// Becomes true when the first balloon is shown; NotifyIcon_MouseMove returns early after
        /// that, and this file never clears it, so one window instance shows at most one balloon.
        /// </summary>
        private bool m_autoDialTipShown = false;
        /// <summary>
        /// Balloon text. StartPhoneCall fills it just before it calls NotifyIcon_MouseMove.
        /// </summary>
        private string m_autoDialTooltipStr;
        /// <summary>
        /// Non-null only while the settings dialog is open, so m_AbtoPhone_OnPlayFinished2 can hand
        /// a playback-finished event to the dialog's audio preview instead of a call.
        /// </summary>
        private SettingsWindow m_SettingsWnd = null;
        private CAbtoPhone m_AbtoPhone = null;
        /// <summary>
        /// Set by MenuItem_Exit_Click so Window_Closing lets the window close rather than hiding it
        /// to the tray.
        /// </summary>
        private bool mbShutdownStarted = false;
        /// <summary>
        /// Set only after Initialize has returned; until then StartPhoneCall returns without
        /// dialing. If Initialize throws, the flag stays false.
        /// </summary>
        private bool mbPhoneInitialized = false;
        /// <summary>
        /// Day of month seen on the last tick. It starts at 0, and days run 1 to 31, so the first
        /// HandleClockTick always takes the new-day branch.
        /// </summary>
        private int mPrevDay = 0;
        /// <summary>
        /// Handle of Application.Current.MainWindow, taken in Window_Loaded; the message hook and
        /// displWindow's style changes act on it.
        /// </summary>
        private IntPtr m_WindowHandle;
        private DevMateKit.DMActivation.UI.DMActivationWindow m_TrialWindow = null;
        /// <summary>
        /// Set by padleCheckTrial. It starts false, so no automatic calls start in HandleClockTick
        /// before the first trial check, three seconds after load; it is also passed to
        /// SettingsWindow.
        /// </summary>
        private bool mIsPaddleProMode = false;

        /// <summary>
        /// One-shot timer for padleCheckTrial: the handler stops it on each tick and restarts it
        /// with a one-hour interval only while a trial is running.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_trialTimer;
        /// <summary>
        /// The one call started from the phone panel or prepareOverrideAutoPagingCall. Non-null
        /// with a non-zero connId means that call is active and the dial button hangs it up;
        /// AbtoPhone_OnClearedConnection sets it back to null.
        /// </summary>
        private LocalSettings.DialContextItem mPhonePanelContext = null;

        public ClockWindow()
        {
            // InitializeComponent runs only after ShowDialog returns, so none of the window's XAML
            // controls exist while the splash is up.
            SplashWindow splash = new SplashWindow();
            // The splash is modal, so the timer that closes it starts before it is shown.
            System.Windows.Threading.DispatcherTimer hideSplashTimer = new System.Windows.Threading.DispatcherTimer();
            hideSplashTimer.Interval = TimeSpan.FromSeconds(2);
            // The tick handler stops the timer, so it fires once, and calls
            // App.Current.HideSplashScreen.
            hideSplashTimer.Tick += hideSplashTimer_Tick;
            hideSplashTimer.Start();
            splash.ShowDialog();
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here: settings are loaded first because each later step reads them, and
        /// the tray icon is built before displNextTimer writes its text. InitializePhone is queued
        /// with BeginInvoke, so it runs after this handler returns and the window has finished
        /// loading.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            DateTime t = DateTime.Now;
            App.Current.LSettings.Load();
            // The load time is stored as the start time before CalcTimeToDial runs.
            App.Current.LSettings.SipAccess.startTime = t;
            App.Current.LSettings.CalcTimeToDial();
            InitilizeNotifyIcon();
            applyArabicMode();
            // Seconds are dropped, so the theme is chosen at minute granularity, the same as
            // HandleClockTick.
            TimeSpan spanNow = new TimeSpan(t.Hour, t.Minute, 0);
            applyThemeMode(spanNow);
            displNextTimer();
            displCurDate(t);
            mainClock.initialize(this);
            m_AbtoPhone = App.Current.AbtoPhone;
            // The phone object is taken from App before the queued InitializePhone uses it;
            // sliderVolume_ValueChanged ignores changes until this field is set.
            this.Dispatcher.BeginInvoke(new Action(InitializePhone));
            // Gestures are added to the static commands; the bindings below tie them to this
            // window's handlers.
            openPhoneWndCommand.InputGestures.Add(new System.Windows.Input.KeyGesture(System.Windows.Input.Key.K, System.Windows.Input.ModifierKeys.Control));
            openSettingsWndCommand.InputGestures.Add(new System.Windows.Input.KeyGesture(System.Windows.Input.Key.S, System.Windows.Input.ModifierKeys.Control));
            this.CommandBindings.Add(new System.Windows.Input.CommandBinding(openPhoneWndCommand, openPhoneWndCommandExecuted));
            this.CommandBindings.Add(new System.Windows.Input.CommandBinding(openSettingsWndCommand, openSettingsWndCommandExecuted));
            lvDialsList.ItemsSource = App.Current.LSettings.DialContexts.GetCollection();
            LocalSettings.AppWndStateData appWndState = App.Current.LSettings.AppWndState;
            // A saved position is used only if both Left and Top are non-zero; for example Left 0
            // and Top 200 is ignored and the window keeps its default position.
            if (appWndState.Left != 0 && appWndState.Top != 0)
            {
                Left = appWndState.Left;
                Top = appWndState.Top;

            }
            // The handle is that of Application.Current.MainWindow; the hook below and displWindow
            // both act on that window.
            m_WindowHandle = new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
            System.Windows.Interop.HwndSource hs = System.Windows.Interop.HwndSource.FromHwnd(m_WindowHandle);
            hs.AddHook(new System.Windows.Interop.HwndSourceHook(WndProc));
            // Starts the three-second timer that performs the first trial check.
            padleCreate();
        }


        /// <summary>
        /// Hook that sees each message to the main window. Message number 1025 queues a request to
        /// show the window; the hook returns zero and never sets handled, so every message still
        /// reaches normal processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 1025)
            {
                postDisplWindowMsg(true);
            }
            return IntPtr.Zero;
        }


        /// <summary>
        /// Writes the Gregorian and Hijri dates in the selected culture, then the compact slider
        /// fields. In the Arabic interface the year comes before the month name, otherwise after
        /// it.
        /// </summary>
        private void displCurDate(DateTime t)
        {
            System.Globalization.CultureInfo culture = App.Current.LSettings.Settings.SelCulture;
            if (App.Current.LSettings.Settings.arabicInterface)
            {
                string monthName = LocalSettings.PredefinedTimersData.getMonthName(t.Month, true, false);
                currentDate.Text = t.ToString("yyyy ", culture) + monthName;
            }
            else
            {
                string monthName = LocalSettings.PredefinedTimersData.getMonthName(t.Month, false, false);
                currentDate.Text = monthName + t.ToString(" yyyy", culture);
            }
            // Day name is upper-cased in the selected culture; "dd" always gives two digits, for
            // example 05.
            currentDay.Text = t.ToString("dddd", culture).ToUpper();
            currentDateNo.Text = t.ToString("dd", culture);
            string todayToHijri = App.Current.LSettings.PredefTimers.todayToHijri(t, App.Current.LSettings.Settings.arabicInterface);
            // The Hijri text is split at its first ". ": for example "12. Ramadan 1445" puts "12"
            // in currentDateIslNo and "Ramadan 1445" in currentDateIsl. Without the separator the
            // whole text goes to currentDateIsl and currentDateIslNo keeps its old text.
            int sepIdx = todayToHijri.IndexOf(". ");
            if (sepIdx == -1)
            {
                currentDateIsl.Text = todayToHijri;
            }
            else
            {
                currentDateIslNo.Text = todayToHijri.Substring(0, sepIdx);
                // Only in the split case does the Islamic date block get a language, taken from
                // the installed UI culture, which WPF uses when rendering that text.
                currentDateIsl.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.InstalledUICulture.IetfLanguageTag);
                currentDateIsl.Text = todayToHijri.Substring(sepIdx + 2);
            }
            // In a custom .NET format "/" stands for the culture's date separator, so for a
            // culture that uses "." the text reads 05.03.2024 rather than 05/03/2024.
            sliderCurrentDate.Text = t.ToString("dd/MM/yyyy", culture);
            sliderCurrentDateIsl.Text = App.Current.LSettings.PredefTimers.todayToHijri2(t);
            sliderCurrentDay.Text = currentDay.Text;
            sliderCurrentTime.Text = App.Current.LSettings.Settings.FormatTime(t);
            sliderCurrentCountry.Text = App.Current.LSettings.PredefTimers.country;
            sliderCurrentCity.Text = App.Current.LSettings.PredefTimers.calcCity;

            // The city is repeated as a tooltip so the full name can be read if the text block
            // clips it.
            sliderCurrentCity.ToolTip = App.Current.LSettings.PredefTimers.calcCity;
        }

        /// <summary>
        /// Shortcut that uses the current time at minute granularity and today's weekday.
        /// </summary>
        private void displNextTimer()
        {
            DateTime now = DateTime.Now;
            TimeSpan spanNow = new TimeSpan(now.Hour, now.Minute, 0);
            DayOfWeek dayNow = now.DayOfWeek;
            displNextTimer(now, spanNow, dayNow);
        }

        /// <summary>
        /// Looks for the next auto dial: first today from spanNow, then each following day from
        /// midnight, for today plus six more days in all. On exit checkedCount is the number of
        /// days ahead of t at which the timer was found.
        /// </summary>
        private void displNextTimer(DateTime t, TimeSpan spanNow, DayOfWeek dayNow)
        {
            int checkedCount = 0;
            LocalSettings.AutoPagingItem next = App.Current.LSettings.AutoPagings.FindNextTimer(spanNow, dayNow);
            while (next == null)
            {
                // The counter reaches 7 after today and the next six days have been searched; next
                // then stays null and the "no items" texts are shown.
                if (++checkedCount == 7)
                {
                    break; // found nothing in 7 days
                }
                // From the second day onward the search starts at midnight so the whole day is
                // covered.
                spanNow = TimeSpan.Zero;
                // Weekdays wrap: Saturday (6) plus one gives Sunday (0).
                dayNow = (DayOfWeek)(((int)dayNow + 1) % 7);
                next = App.Current.LSettings.AutoPagings.FindNextTimer(spanNow, dayNow); //  find next day         
            }
            int tmpMinutes;
            int tmpHour;
            int tmpMinute;
            if (next != null)
            {
                DateTime dtNextTimer = new DateTime(t.Year, t.Month, t.Day, 0, 0, 0);
                // Midnight of t plus checkedCount days and the dial time. For example, on Friday
                // at 22:10 with the first timer on Saturday at 05:00, checkedCount is 1 and the
                // result is Saturday 05:00.
                dtNextTimer += new TimeSpan(checkedCount, next.dialTime.Hours, next.dialTime.Minutes, 0);
                TimeSpan tmpTimeLeft = dtNextTimer - t;
                // The time is always formatted with the invariant culture, for example "5:00 AM",
                // whatever culture the user picked.
                string tmpTimeStr = dtNextTimer.ToString("h:mm tt", System.Globalization.CultureInfo.InvariantCulture);
                nextTimerText.Text = String.Format("{0} '{1}'", tmpTimeStr, next.TimerStr);
                string tmpTrayText = String.Format("AthanSip is working. Next auto dial: {0}", nextTimerText.Text);
                // The tray takes at most 63 characters; a long user timer name is cut there.
                m_notifyIcon.Text = tmpTrayText.Length > 63 ? tmpTrayText.Substring(0, 63) : tmpTrayText;
                // Partial minutes round up: with t at 22:10:30 and the timer at 05:00, the time
                // left is 409.5 minutes, which becomes 410, shown as 6 hours and 50 minutes.
                tmpMinutes = (int)tmpTimeLeft.TotalMinutes + 1;
                tmpHour = tmpMinutes / 60;
                tmpMinute = tmpMinutes - tmpHour * 60;
                mainClock.centerEllipseTooltipNextN.Text = String.Format("Time left to '{0}'", next.timer);
                mainClock.centerEllipseTooltipNextT.Text = String.Format("{0} hours and {1} minutes", tmpHour, tmpMinute);
            }
            else
            {
                nextTimerText.Text = "---";
                m_notifyIcon.Text = "AthanSip is working. There are no auto dial items added.";
                mainClock.centerEllipseTooltipNextN.Text = "Time left to -";
                mainClock.centerEllipseTooltipNextT.Text = "- hours and - minutes";
            }
        }

        private void MenuItem_SwitchTheme_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_autoDialTooltipStr = "test";
            NotifyIcon_MouseMove(null, null);
        }

        /// <summary>
        /// Opens settings modally; the field is kept while the dialog is open so playback-finished
        /// events go to its audio preview. On OK the settings are saved and every part of the
        /// window that reads them is refreshed.
        /// </summary>
        private void MenuItem_Settings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_SettingsWnd = new SettingsWindow(mIsPaddleProMode);
            m_SettingsWnd.Owner = this;
            bool? dialogResult = m_SettingsWnd.ShowDialog();
            if (dialogResult != true)
            {
                m_SettingsWnd = null;
                return; // no settings to apply
            }
            m_SettingsWnd = null;
            // Saving happens before any of the views below are rebuilt from the new settings.
            App.Current.LSettings.Save();
            applyArabicMode();
            DateTime t = DateTime.Now;
            TimeSpan spanNow = new TimeSpan(t.Hour, t.Minute, 0);
            applyThemeMode(spanNow);
            displCurDate(t);
            mainClock.displayTimers();
            mainClock.displayNight();
            // Phone reconfiguration is queued and runs after this handler returns, after the dial
            // times and next-timer display below.
            this.Dispatcher.BeginInvoke(new Action(ApplyNewPhoneSettings));
            App.Current.LSettings.CalcTimeToDial();
            App.Current.LSettings.Settings.RegisterInStartup(); //set the startup bool
            displNextTimer();
        }


        /// <summary>
        /// The keypad menu item and Ctrl+K both slide the phone panel in.
        /// </summary>
        private void MenuItem_KeyPad_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            btnPhonePanelShow_Click(null, null);
        }

        private void openPhoneWndCommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            MenuItem_KeyPad_Click(null, null);
        }

        private void openSettingsWndCommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            MenuItem_Settings_Click(null, null);
        }

        /// <summary>
        /// Copies the six SIP account fields from settings into the phone's config. The config only
        /// takes effect on the following Initialize or ApplyConfig call.
        /// </summary>
        private void SetSipAccessData(CConfig phoneCfg)
        {
            LocalSettings.SipAccessData sipaccess = App.Current.LSettings.SipAccess;
            phoneCfg.ProxyDomain = sipaccess.Proxy;
            phoneCfg.RegDomain = sipaccess.Domain;
            phoneCfg.RegUser = sipaccess.User;
            phoneCfg.RegPass = sipaccess.Pass;
            phoneCfg.RegAuthId = sipaccess.AuthId;
            phoneCfg.CallerId = sipaccess.DisplName;
        }
        /// <summary>
        /// Handlers are attached before Initialize so events the phone raises while initializing
        /// reach this window. They are attached once; ApplyNewPhoneSettings reuses them.
        /// </summary>
        private void InitializePhone()
        {
            m_AbtoPhone.OnInitialized += AbtoPhone_OnInitialized;
            m_AbtoPhone.OnRegistered += AbtoPhone_OnRegistered;
            m_AbtoPhone.OnPhoneNotify += AbtoPhone_OnPhoneNotify;
            m_AbtoPhone.OnLineSwiched += AbtoPhone_OnLineSwiched;
            m_AbtoPhone.OnPlayFinished2 += m_AbtoPhone_OnPlayFinished2;
            m_AbtoPhone.OnEstablishedConnection += AbtoPhone_OnEstablishedConnection;
            m_AbtoPhone.OnClearedCall += AbtoPhone_OnClearedCall;
            m_AbtoPhone.OnClearedConnection += AbtoPhone_OnClearedConnection;
            SetSipAccessData(m_AbtoPhone.Config);
            m_AbtoPhone.Config.ActivePlaybackDevice = App.Current.LSettings.Settings.playbackDevice;
            m_AbtoPhone.Initialize();
            mbPhoneInitialized = true;
        }
        /// <summary>
        /// Sends the same account fields and playback device as InitializePhone, but applies them
        /// with ApplyConfig instead of initializing again.
        /// </summary>
        private void ApplyNewPhoneSettings()
        {
            SetSipAccessData(m_AbtoPhone.Config);
            m_AbtoPhone.Config.ActivePlaybackDevice = App.Current.LSettings.Settings.playbackDevice;
            m_AbtoPhone.ApplyConfig();
        }

        /// <summary>
        /// Called with the time of a clock tick. On a new day, or the first call since load, it
        /// redoes the date text, the predefined times for t, the clock displays and the dial times;
        /// on every call it re-picks the theme, checks for due calls in pro mode and refreshes the
        /// countdown.
        /// </summary>
        public void HandleClockTick(DateTime t)
        {
            TimeSpan spanNow = new TimeSpan(t.Hour, t.Minute, 0);
            DayOfWeek dayNow = t.DayOfWeek;
            if (mPrevDay != t.Day)
            {
                mPrevDay = t.Day;
                displCurDate(t);
                // The predefined times are recalculated for t, the only place in this file that
                // passes them a date.
                App.Current.LSettings.PredefTimers.Calculate(t);
                mainClock.displayTimers();
                mainClock.displayNight();
                App.Current.LSettings.CalcTimeToDial();
                displNextTimer();
            }
            applyThemeMode(spanNow);
            // Automatic calls are checked only in pro mode; this window is passed so the dial
            // contexts can reach its public call methods.
            if (mIsPaddleProMode)
            {
                App.Current.LSettings.DialContexts.VerifyCallStart(spanNow, this);
            }
            sliderCurrentTime.Text = App.Current.LSettings.Settings.FormatTime(t);
            // The countdown uses t from the tick, so it shares one clock reading with the rest of
            // the tick, apart from the new-day branch, which calls the no-argument overload with
            // DateTime.Now.
            displNextTimer(t, spanNow, dayNow);
        }

        /// <summary>
        /// Builds the tray icon, which stays hidden until displWindow hides the window.
        /// Double-click and Restore both show the window; the "-" entry becomes a separator, and
        /// Exit goes to the same handler as the window's Exit item.
        /// </summary>
        private void InitilizeNotifyIcon()
        {
            m_notifyIcon = new System.Windows.Forms.NotifyIcon();
            m_notifyIcon.Icon = Properties.Resources.appIconNew;
            m_notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(NotifyIcon_MouseDoubleClick);   
            m_notifyIcon.BalloonTipClosed += NotifyIcon_BalloonTipClosed;
            System.Windows.Forms.ContextMenu mi = new System.Windows.Forms.ContextMenu();
            mi.MenuItems.Add(0, new System.Windows.Forms.MenuItem("About AthanSip", new EventHandler(NotifyIcon_About_Click)));
            mi.MenuItems.Add(1, new System.Windows.Forms.MenuItem("Restore", new EventHandler(NotifyIcon_Restore_Click)));
            mi.MenuItems.Add("-");
            mi.MenuItems.Add(3, new System.Windows.Forms.MenuItem("Exit", new EventHandler(NotifyIcon_Exit_Click)));
            m_notifyIcon.ContextMenu = mi;
        }

        /// <summary>
        /// Records the line the phone switched to in App for other code to read.
        /// </summary>
        private void AbtoPhone_OnLineSwiched(int lineId)
        {
            App.Current.SwitchedPhoneLine = lineId;
        }

        /// <summary>
        /// Setting the slider raises sliderVolume_ValueChanged when the value changes, which passes
        /// the saved volume on to the phone. The voice-message line is then made the current line.
        /// </summary>
        private void AbtoPhone_OnInitialized(string Msg)
        {
            playerVolumeSlider.Value = App.Current.LSettings.Settings.playerVolume;
            m_AbtoPhone.SetCurrentLine(LocalSettings.VoiceMsgPlayLine);
            displayNotifyMsg(Msg);
        }
        /// <summary>
        /// Registration state is read from the message text with case-sensitive substring checks:
        /// "success" marks it registered and turns the keypad button blue; "failure" or "removed"
        /// marks it unregistered and grey. Any other message changes neither.
        /// </summary>
        private void AbtoPhone_OnRegistered(string Msg)
        {
            displayNotifyMsg(Msg);
            App.Current.LSettings.SipAccess.regMsg = Msg;
            if (Msg.Contains("success"))
            {
                App.Current.LSettings.SipAccess.bIsRegistered = true;
                keyPadButton.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 55, 203, 253));
            }
            else if (Msg.Contains("failure") || Msg.Contains("removed"))
            {
                App.Current.LSettings.SipAccess.bIsRegistered = false;
                keyPadButton.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 135, 140, 154));
            }

        }

        private void AbtoPhone_OnPhoneNotify(string Msg)
        {
            displayNotifyMsg(Msg);
        }

        /// <summary>
        /// Picks who owns the finished playback: the settings dialog's preview first, then the
        /// panel call if its line matches, then the item currently playing. With no owner the line
        /// is hung up. Otherwise the finished temp file is deleted and the next file is played.
        /// </summary>
        private void m_AbtoPhone_OnPlayFinished2(string Msg, int lineId)
        {
            if (m_SettingsWnd != null && m_SettingsWnd.isAudioFile_PlayStarted())
            {
                m_SettingsWnd.AudioFile_PlayFinished();
                return;
            }
            LocalSettings.DialContextItem t = null;
            if (mPhonePanelContext != null && mPhonePanelContext.lineId == lineId)
            {
                t = mPhonePanelContext;
            }
            else
            {
                t = App.Current.LSettings.DialContexts.GetCurrentlyPlayingItem();
            }
            if (t == null)
            {
                m_AbtoPhone.HangUpCallLine(lineId);
                return;
            }
            LocalSettings.VoiceFilesData.deleteTmpFile(ref t.filetoPlay);
            t.filetoPlay = t.getNextFileToPlay();
            int err = 0;
            // An empty next file means nothing more to play; err stays 0 and the call is hung up
            // below.
            if (t.filetoPlay.Length != 0)
            {
                err = m_AbtoPhone.PlayFileLine(t.filetoPlay, lineId);
            }
            // A zero result from PlayFileLine, or no file at all, ends the call; a non-zero result
            // means playback continues and the next finish event comes back here. Items that play
            // without dialing are marked done here.
            if (err == 0)
            {
                m_AbtoPhone.HangUp(t.connId);
                if (t.isNoDial())
                {
                    t.setDone();
                    t.stateStr = "Done";
                }
            }
            displayNotifyMsg(Msg);
        }
        /// <summary>
        /// A panel call is recognised by its connection id; any other connection must belong to a
        /// dial item, and one that does not is hung up at once. The line id, established time and
        /// callEstablished flag are stored for playback and for the duration text when the call
        /// clears.
        /// </summary>
        private void AbtoPhone_OnEstablishedConnection(string addrFrom, string addrTo, int connectionId, int lineId)
        {
            displayNotifyMsg(String.Format("Established call to '{0}' on Line {1}", addrTo, lineId));
            if (mPhonePanelContext != null && mPhonePanelContext.connId == connectionId)
            {
                mPhonePanelContext.lineId = lineId;
                // Panel calls play only when willPlay says so; otherwise they just stay connected.
                if (mPhonePanelContext.willPlay())
                {
                    ConfigurePlayDelay(mPhonePanelContext);
                    lblCallEstablished.Text = "Call established. Playing...";
                }
                else
                {
                    lblCallEstablished.Text = "Call established.";
                }
            }
            else
            {
                LocalSettings.DialContextItem t = App.Current.LSettings.DialContexts.GetItemByConnId(connectionId);
                if (t == null)
                {
                    m_AbtoPhone.HangUp(connectionId);
                    return;
                }
                t.lineId = lineId;
                t.establishedTime = DateTime.Now;
                t.toltipStr = "Call established. ";
                t.callEstablished = true;
                ConfigurePlayDelay(t);
            }
        }

        private void ConfigurePlayDelay(LocalSettings.DialContextItem t)
        {
            // playDelay is in seconds. An item's own delay comes first; the global one is for
            // items without one. A value of 0 starts playback immediately.
            int playDelay = t.playDelaySeconds != 0 ? t.playDelaySeconds : App.Current.LSettings.Settings.playDelay;
            // For example, an item delay of 0 with a global delay of 5 gives a five-second timer
            // and the state "Delaying"; an item delay of 3 gives three seconds.
            if (playDelay != 0)
            {
                t.mDelayTimer = new System.Windows.Threading.DispatcherTimer();
                t.mDelayTimer.Tick += new EventHandler(AbtoPhone_OnPlayDelayTimer_Tick);
                t.mDelayTimer.Interval = new TimeSpan(0, 0, playDelay);
                // Tag carries the item to the tick handler, which has only the timer as sender.
                t.mDelayTimer.Tag = t;
                t.mDelayTimer.Start();
                t.stateStr = "Delaying";
                t.toltipStr += "Delay...";
            }
            else
            {
                // With no delay the tick handler is called directly with the item itself as
                // sender.
                AbtoPhone_OnPlayDelayTimer_Tick(t, null);
            }
        }
        /// <summary>
        /// Starts playing an item's next file. The sender is either the delay timer, which is
        /// stopped so it fires once and whose Tag holds the item, or the item itself when called
        /// directly. A non-zero PlayFileLine result counts as started; zero cancels the item and
        /// hangs up its connection.
        /// </summary>
        private void AbtoPhone_OnPlayDelayTimer_Tick(object sender, EventArgs e)
        {
            LocalSettings.DialContextItem t;
            if (sender is System.Windows.Threading.DispatcherTimer)
            {
                System.Windows.Threading.DispatcherTimer delayTimer = (System.Windows.Threading.DispatcherTimer)sender;
                delayTimer.Stop();
                t = (LocalSettings.DialContextItem)delayTimer.Tag;
            }
            else
            {
                t = (LocalSettings.DialContextItem)sender;
            }
            t.filetoPlay = t.getNextFileToPlay();
            int err = m_AbtoPhone.PlayFileLine(t.filetoPlay, t.lineId);
            if (err != 0)
            {
                t.stateStr = "Playing";
                t.toltipStr += "Playing started. ";
                t.isStarted = true;
            }
            else
            {
                t.stateStr = "Canceling";
                t.toltipStr += "Can't start playing. ";
                m_AbtoPhone.HangUp(t.connId);
            }
        }

        /// <summary>
        /// Finds the dial item by line id; calls on lines without an item only get the log entry.
        /// The item is marked done and its line and connection ids are reset to 0, so later lookups
        /// by id no longer find it.
        /// </summary>
        private void AbtoPhone_OnClearedCall(string Msg, int status, int lineId)
        {

            displayNotifyMsg(String.Format("Cleared call on Line {0}", lineId));
            LocalSettings.DialContextItem t = App.Current.LSettings.DialContexts.GetItemByLineId(lineId);
            if (t == null)
            {
                return;
            }
            t.setDone();
            t.stateStr = "Done";

            t.lineId = 0;
            t.connId = 0;
            if (t.callEstablished)
            {
                // Duration is split into whole minutes and seconds: 150.5 seconds is 2.508
                // minutes, giving 2 and 30, written as "02:30".
                TimeSpan timeDiff = DateTime.Now - t.establishedTime;
                int diffMinutes = (int)timeDiff.TotalMinutes;
                int diffSeconds = (int)((timeDiff.TotalMinutes - diffMinutes) * 60);
                t.toltipStr += String.Format("Call duration {0:00}:{1:00}.", diffMinutes, diffSeconds);
            }
            else
            {
                // A call that never connected shows the phone's message and status; the state text
                // splits over two lines at the newline.
                t.toltipStr += String.Format(" {0} {1}", Msg, status);
                t.stateStr = "Not\nAvailable";
            }
            LocalSettings.VoiceFilesData.deleteTmpFile(ref t.filetoPlay);
        }
        /// <summary>
        /// Runs when a connection ends. For the panel call it restores the dial buttons, deletes
        /// its temporary voice file and drops the context, so the next click dials again. For a
        /// dial item it only updates the line id.
        /// </summary>
        private void AbtoPhone_OnClearedConnection(int connectionId, int lineId)
        {
            if (mPhonePanelContext != null && mPhonePanelContext.connId == connectionId)
            {
                lblCallEstablished.Visibility = System.Windows.Visibility.Hidden;
                buttonDial.Visibility = System.Windows.Visibility.Visible;
                buttonDialMenu.Visibility = System.Windows.Visibility.Visible;
                buttonHangup.Visibility = System.Windows.Visibility.Collapsed;
                LocalSettings.VoiceFilesData.deleteTmpFile(ref mPhonePanelContext.voiceFileToPlay);
                mPhonePanelContext = null;
                return;
            }
            LocalSettings.DialContextItem t = App.Current.LSettings.DialContexts.GetItemByConnId(connectionId);
            if (t != null)
            {
                t.lineId = lineId;
            }
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Position is stored on every close request. With minimize-to-tray on, closing hides the
        /// window to the tray unless an exit has started; e may be null when the method is called
        /// directly. Otherwise closing exits the whole application.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            App.Current.LSettings.AppWndState.Left = Left;
            App.Current.LSettings.AppWndState.Top = Top;
            if (App.Current.LSettings.Settings.minimizeToTray)
            {
                if (mbShutdownStarted)
                {
                    return;
                }
                postDisplWindowMsg(false);
                if (e != null)
                {
                    e.Cancel = true;
                }
            }
            else
            {
                // Exit sets mbShutdownStarted and calls Shutdown.
                MenuItem_Exit_Click(null, null);
            }
        }

        private void NotifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            postDisplWindowMsg(true);
        }

        /// <summary>
        /// Shows or hides the window about 50 ms later through a one-shot dispatcher timer, so the
        /// change runs after the current message or event handler has finished. The timer starts
        /// before Tick is attached, which works because the tick cannot run until this method
        /// returns to the dispatcher.
        /// </summary>
        private void postDisplWindowMsg(bool bDisplay)
        {
            System.Windows.Threading.DispatcherTimer _timer = new System.Windows.Threading.DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(50);
            _timer.Start();
            _timer.Tick += new EventHandler((object sender, EventArgs args) =>
            {
                _timer.Stop();
                displWindow(bDisplay);
            });
        }

        /// <summary>
        /// Keeps the window and the tray icon in opposite states: shown means visible, in the
        /// taskbar, tool-window bit cleared and activated; hidden means the tray icon is shown and
        /// the bit is set. Only the 0x80 bit changes; the other style bits are kept.
        /// </summary>
        private void displWindow(bool bDisplay)
        {
            Visibility = bDisplay ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            ShowInTaskbar = bDisplay;
            m_notifyIcon.Visible = !bDisplay;
            int state = GetWindowLong(m_WindowHandle, GWL_EXSTYLE);
            SetWindowLong(m_WindowHandle, GWL_EXSTYLE, (bDisplay ? (state & ~WS_EX_TOOLWINDOW) : (state | WS_EX_TOOLWINDOW)));
            if (bDisplay)
            {
                Activate();
            }
        }

        /// <summary>
        /// Shows the balloon the first time only, and makes the tray icon visible for it even while
        /// the window is shown.
        /// </summary>
        private void NotifyIcon_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (m_autoDialTipShown)
            {
                return;
            }
            m_autoDialTipShown = true;
            m_notifyIcon.Visible = true;
            m_notifyIcon.ShowBalloonTip(0, "AthanSip", m_autoDialTooltipStr, System.Windows.Forms.ToolTipIcon.Info);
        }

        private void NotifyIcon_BalloonTipClosed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The flag is set before Shutdown so Window_Closing, when it runs, returns without
        /// cancelling; the tray icon is hidden first so it does not stay in the tray after exit.
        /// </summary>
        private void MenuItem_Exit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            mbShutdownStarted = true;
            m_notifyIcon.Visible = false;
            System.Windows.Application.Current.Shutdown();
        }

        protected void NotifyIcon_Exit_Click(object sender, EventArgs e)
        {
            MenuItem_Exit_Click(null, null);
        }

        protected void NotifyIcon_Restore_Click(object sender, EventArgs e)
        {
            NotifyIcon_MouseDoubleClick(null, null);
        }

        protected void NotifyIcon_About_Click(object sender, EventArgs e)
        {
            AboutWindow wnd = new AboutWindow();
            wnd.ShowDialog();
        }

        /// <summary>
        /// Stops its own timer so the splash is hidden once.
        /// </summary>
        private void hideSplashTimer_Tick(object sender, EventArgs e)
        {
            ((System.Windows.Threading.DispatcherTimer)sender).Stop();
            App.Current.HideSplashScreen();
        }

        private void btnTopMenuHide_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowHideMenu("sbHideTopMenu", pnlTopMenu);
        }

        private void btnTopMenuShow_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowHideMenu("sbShowTopMenu", pnlTopMenu);
        }

        private void btnPhonePanelHide_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowHideMenu("sbHidePhoneMenu", pnlPhoneMenu);
        }

        private void btnPhonePanelShow_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowHideMenu("sbShowPhoneMenu", pnlPhoneMenu);
        }

        /// <summary>
        /// Looks up a storyboard by key in the window's resources and runs it on the panel. A key
        /// that is missing, or a resource that is not a Storyboard, leaves stb null and Begin
        /// throws.
        /// </summary>
        private void ShowHideMenu(string stbrd, System.Windows.Controls.Grid panel)
        {
            var stb = this.Resources[stbrd] as System.Windows.Media.Animation.Storyboard;
            stb.Begin(panel);
        }


        /// <summary>
        /// Storyboard completion handlers swap which of the two top-menu buttons is visible.
        /// </summary>
        private void ShowTopMenu_Completed(object sender, EventArgs e)
        {
            btnTopMenuHide.Visibility = System.Windows.Visibility.Visible;
            btnTopMenuShow.Visibility = System.Windows.Visibility.Hidden;
        }

        private void HideTopMenu_Completed(object sender, EventArgs e)
        {
            btnTopMenuHide.Visibility = System.Windows.Visibility.Hidden;
            btnTopMenuShow.Visibility = System.Windows.Visibility.Visible;
        }


        /// <summary>
        /// Dragging the header with the left button held moves the window.
        /// </summary>
        private void HeaderGrid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Close goes through Window_Closing, which may hide the window to the tray instead.
        /// </summary>
        private void PART_CLOSE_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private void PART_MINIMIZE_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// The active tab is checked, drawn above the other with a higher z-index, and its page is
        /// shown.
        /// </summary>
        private void btnPhonePanelTabDial_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            btnPhonePanelTabDial.IsChecked = true;
            btnPhonePanelTabLog.IsChecked = false;

            System.Windows.Controls.Panel.SetZIndex(btnPhonePanelTabDial, 1);
            System.Windows.Controls.Panel.SetZIndex(btnPhonePanelTabLog, 0);

            phoneLogList.Visibility = System.Windows.Visibility.Hidden;
            phoneDialPage.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnPhonePanelTabLog_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            btnPhonePanelTabDial.IsChecked = false;
            btnPhonePanelTabLog.IsChecked = true;

            System.Windows.Controls.Panel.SetZIndex(btnPhonePanelTabDial, 0);
            System.Windows.Controls.Panel.SetZIndex(btnPhonePanelTabLog, 1);

            phoneLogList.Visibility = System.Windows.Visibility.Visible;
            phoneDialPage.Visibility = System.Windows.Visibility.Hidden;
        }


        /// <summary>
        /// Mirrors the layout for the Arabic interface: the date numbers move to the right, the
        /// Hijri line goes above the Gregorian one (top 86 against 116), and the buttons and logo
        /// change sides. The default branch puts every element back, so the two branches must set
        /// the same elements.
        /// </summary>
        private void applyArabicMode()
        {
            mainClock.applyArabicMode();
            if (App.Current.LSettings.Settings.arabicInterface)
            {
                currentDay.TextAlignment = System.Windows.TextAlignment.Right;
                System.Windows.Controls.Canvas.SetLeft(currentDateNo, 360);
                System.Windows.Controls.Canvas.SetTop(currentDateNo, 116);
                System.Windows.Controls.Canvas.SetLeft(currentDateIslNo, 360);
                System.Windows.Controls.Canvas.SetTop(currentDateIslNo, 86);
                System.Windows.Controls.Canvas.SetLeft(currentDate, 105);
                System.Windows.Controls.Canvas.SetTop(currentDate, 116);
                System.Windows.Controls.Canvas.SetLeft(currentDateIsl, 105);
                System.Windows.Controls.Canvas.SetTop(currentDateIsl, 86);

                currentDate.TextAlignment = System.Windows.TextAlignment.Right;
                currentDateIsl.TextAlignment = System.Windows.TextAlignment.Right;

                System.Windows.Controls.Canvas.SetLeft(settingsButton, 20);
                System.Windows.Controls.Canvas.SetLeft(keyPadButton, 23);
                System.Windows.Controls.Canvas.SetLeft(lblNext, 330);
                System.Windows.Controls.Canvas.SetLeft(imgLogoSmall, 10);

                // Margin is a Thickness struct, so it is copied, changed and assigned back;
                // setting Left on the property directly does not compile.
                var tmpThickness = btnTopMenuShow.Margin;
                tmpThickness.Left = 0;
                btnTopMenuShow.Margin = tmpThickness;

                tmpThickness = btnTopMenuHide.Margin;
                tmpThickness.Left = 2;
                btnTopMenuHide.Margin = tmpThickness;

                lblNext.Text = Properties.Resources.nextStrAr;

                // The slider date rows swap too, with each block aligned towards the other so they
                // stay next to each other.
                System.Windows.Controls.Grid.SetRow(sliderCurrentDate, 1);
                System.Windows.Controls.Grid.SetRow(sliderCurrentDateIsl, 0);
                sliderCurrentDateIsl.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                sliderCurrentDate.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            }
            else
            {
                currentDay.TextAlignment = System.Windows.TextAlignment.Left;
                System.Windows.Controls.Canvas.SetLeft(currentDateNo, 10);
                System.Windows.Controls.Canvas.SetTop(currentDateNo, 86);
                System.Windows.Controls.Canvas.SetLeft(currentDateIslNo, 10);
                System.Windows.Controls.Canvas.SetTop(currentDateIslNo, 116);
                System.Windows.Controls.Canvas.SetLeft(currentDate, 40);
                System.Windows.Controls.Canvas.SetTop(currentDate, 86);
                System.Windows.Controls.Canvas.SetLeft(currentDateIsl, 40);
                System.Windows.Controls.Canvas.SetTop(currentDateIsl, 116);

                currentDate.TextAlignment = System.Windows.TextAlignment.Left;
                currentDateIsl.TextAlignment = System.Windows.TextAlignment.Left;

                System.Windows.Controls.Canvas.SetLeft(settingsButton, 340);
                System.Windows.Controls.Canvas.SetLeft(keyPadButton, 343);
                System.Windows.Controls.Canvas.SetLeft(lblNext, 10);
                System.Windows.Controls.Canvas.SetLeft(imgLogoSmall, 330);

                var tmpThickness = btnTopMenuShow.Margin;
                tmpThickness.Left = 320;
                btnTopMenuShow.Margin = tmpThickness;

                tmpThickness = btnTopMenuHide.Margin;
                tmpThickness.Left = 323;
                btnTopMenuHide.Margin = tmpThickness;
                lblNext.Text = Properties.Resources.nextStrDef;
                System.Windows.Controls.Grid.SetRow(sliderCurrentDate, 0);
                System.Windows.Controls.Grid.SetRow(sliderCurrentDateIsl, 1);
                sliderCurrentDateIsl.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                sliderCurrentDate.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            }
        }

        /// <summary>
        /// Theme follows the prayer times when auto theme is on, else the user's night-mode switch.
        /// The collection is indexed by the timer enum values.
        /// </summary>
        public void applyThemeMode(TimeSpan spanNow)
        {
            if (App.Current.LSettings.Settings.IsAutoThemeEnabled)
            {
                ObservableCollection<LocalSettings.PredefinedTimerItem> coll = App.Current.LSettings.PredefTimers.GetCollection();
                TimeSpan maghribTimeSpan = coll[(int)LocalSettings.PredefinedTimersData.Timers.eMaghrib].dt;
                TimeSpan sunriseTimeSpan = coll[(int)LocalSettings.PredefinedTimersData.Timers.eSunrise].dt;
                // Night theme is chosen when the time is at or after Maghrib or at or before
                // Sunrise. For example, with Maghrib at 19:00 and Sunrise at 05:00, both 21:00 and
                // 04:30 are night and 12:00 is not. The collection must hold at least five items.
                App.Current.ChangeTheme((spanNow - maghribTimeSpan).TotalMinutes >= 0.0 || (sunriseTimeSpan - spanNow).TotalMinutes >= 0.0);
            }
            else
            {
                App.Current.ChangeTheme(App.Current.LSettings.Settings.IsNightModeEnabled);
            }
        }

        /// <summary>
        /// Appends a timestamped line to the phone log; entries are only ever appended here.
        /// </summary>
        public void displayNotifyMsg(String msg)
        {
            String tmpTime = App.Current.LSettings.Settings.FormatTimeDateEn(DateTime.Now);
            phoneLogList.Items.Add(String.Format("{0}: {1}", tmpTime, msg));
        }

        /// <summary>
        /// Adds a log entry with an icon and text side by side; the pack URI loads the icon from
        /// the AthanSip assembly's resources.
        /// </summary>
        public void displayInitializedMsg(String msg)
        {
            System.Windows.Controls.TextBlock tb = new System.Windows.Controls.TextBlock();
            tb.Text = msg;
            tb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            System.Windows.Controls.Image im = new System.Windows.Controls.Image();
            im.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/AthanSip;component/icons/logIcon1.png"));
            im.Width = 24; im.Height = 19;
            im.Margin = new System.Windows.Thickness(0, 0, 3, 0);
            System.Windows.Controls.StackPanel pnl = new System.Windows.Controls.StackPanel();
            pnl.Orientation = System.Windows.Controls.Orientation.Horizontal;
            pnl.Children.Add(im);
            pnl.Children.Add(tb);
            phoneLogList.Items.Add(pnl);
        }

        public void displayDialMsg(String msg, bool bEstablished)
        {
            System.Windows.Controls.TextBlock tb = new System.Windows.Controls.TextBlock();
            tb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            tb.Text = msg;
            System.Windows.Controls.Image im = new System.Windows.Controls.Image();
            // The icon shows whether the call was established.
            im.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(bEstablished ? "pack://application:,,,/AthanSip;component/icons/logIcon2.png" : "pack://application:,,,/AthanSip;component/icons/logIcon3.png"));
            im.Width = 19; im.Height = 19;
            im.Margin = new System.Windows.Thickness(0, 0, 3, 0);
            System.Windows.Controls.StackPanel pnl = new System.Windows.Controls.StackPanel();
            pnl.Orientation = System.Windows.Controls.Orientation.Horizontal;
            pnl.Children.Add(im);
            pnl.Children.Add(tb);
            phoneLogList.Items.Add(pnl);
        }

        /// <summary>
        /// Asks for a voice file and returns its path, or an empty string on cancel; callers treat
        /// an empty result as cancelled.
        /// </summary>
        private string askFileToPlay()
        {
            Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
            openFileDlg.Multiselect = false;
            openFileDlg.CheckFileExists = true;

            openFileDlg.Filter = "Voice files (*.mp3, *.wav)|*.mp3; *.wav";
            openFileDlg.InitialDirectory = App.Current.LSettings.homePath();
            bool? dlgResult = openFileDlg.ShowDialog();
            if (dlgResult != true)
            {
                return "";
            }
            String tmpMp3FileName;
            // MP3 files are converted into a temporary file, and that path is returned. Other
            // files are returned as chosen. The check looks for ".mp3", in any case, anywhere in the
            // path.
            if (openFileDlg.FileName.ToLowerInvariant().Contains(".mp3"))
            {
                // GetTempFileName creates an empty .tmp file, into which convertMp3 writes the
                // converted audio.
                tmpMp3FileName = System.IO.Path.GetTempFileName();
                LocalSettings.VoiceFilesData.convertMp3(openFileDlg.FileName, tmpMp3FileName);
            }
            else
            {
                return openFileDlg.FileName;
            }
            return tmpMp3FileName;
        }

        /// <summary>
        /// Toggles the dial menu.
        /// </summary>
        private void btnPhonePanel_ShowMenu(object sender, System.Windows.RoutedEventArgs e)
        {
            if (rotAnimMenu.Visibility == System.Windows.Visibility.Visible)
            {
                rotAnimMenu.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                rotAnimMenu.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void btnPhonePanel_StartCallPlay(object sender, System.Windows.RoutedEventArgs e)
        {

            startHangupCall(true);
        }
        private void btnPhonePanel_StartCall(object sender, System.Windows.RoutedEventArgs e)
        {
            startHangupCall(false);
        }

        /// <summary>
        /// One button both dials and hangs up. Without an active panel call it needs a number and,
        /// in play mode, a chosen file; with one, the checks are skipped and prepareManualCall
        /// hangs it up.
        /// </summary>
        private void startHangupCall(bool bPlayFile)
        {


            string tmpPlayFileStr = "";
            if (mPhonePanelContext == null || mPhonePanelContext.connId == 0) // no started calls, verify validity of dialing number 
            {
                if (phoneNumberBox.Text.Length == 0)
                {
                    return;
                }

                if (bPlayFile)
                {
                    tmpPlayFileStr = askFileToPlay();
                    if (tmpPlayFileStr.Length == 0)
                    {
                        return;
                    }
                }
            }

            prepareManualCall(phoneNumberBox.Text, tmpPlayFileStr, LocalSettings.VoiceMsgPlayLine);
        }

        /// <summary>
        /// Same flow as a panel call, but on the auto-paging line; returns true only when a new
        /// call was started.
        /// </summary>
        public bool prepareOverrideAutoPagingCall(String phoneNumb, String voiceMsg)
        {
            return prepareManualCall(phoneNumb, voiceMsg, LocalSettings.AutoPagingLine);
        }

        /// <summary>
        /// Starts a panel-style call, or hangs up the active one and returns false. The new call is
        /// described by a one-off auto-paging item timed one minute before now, labelled "-user-",
        /// and wrapped in the panel context.
        /// </summary>
        public bool prepareManualCall(String phoneNumb, String voiceMsg, int lineIdIn)
        {
            rotAnimMenu.Visibility = System.Windows.Visibility.Hidden;
            if (mPhonePanelContext != null && mPhonePanelContext.connId != 0) // stop call
            {
                lblCallEstablished.Text = "Breaking call... ";
                App.Current.AbtoPhone.HangUp(mPhonePanelContext.connId);
                return false;
            }
            // start call
            DateTime tmpNow = DateTime.Now;
            LocalSettings.AutoPagingItem ap = new LocalSettings.AutoPagingItem();
            // For example, at 14:30:45 the dial time is 14:29:45. Between 00:00:00 and 00:00:59
            // the result is negative.
            ap.dialTime = new TimeSpan(tmpNow.Hour, tmpNow.Minute, tmpNow.Second) - new TimeSpan(0, 1, 0);
            ap.destNumber = phoneNumb;
            ap.timer = "-user-";
            ap.voiceMsg = voiceMsg;
            mPhonePanelContext = new LocalSettings.DialContextItem(ap, tmpNow, true);
            mPhonePanelContext.lineId = lineIdIn;
            lblCallEstablished.Visibility = System.Windows.Visibility.Visible;
            lblCallEstablished.Text = "Dialing... ";
            StartPhoneCall(mPhonePanelContext);
            // A connId of 0 means no call was started, for example before the phone is initialized
            // or after an exception. The context is dropped and the panel stays in the dial state.
            if (mPhonePanelContext.connId == 0)
            {
                mPhonePanelContext = null;
                lblCallEstablished.Visibility = System.Windows.Visibility.Hidden;
                return false;
            }
            buttonDial.Visibility = System.Windows.Visibility.Collapsed;
            buttonDialMenu.Visibility = System.Windows.Visibility.Hidden;
            buttonHangup.Visibility = System.Windows.Visibility.Visible;
            return true;
        }


        /// <summary>
        /// Starts any item's call or playback. Before the phone is initialized it returns without
        /// changes, leaving connId as it was. Items that play without dialing play at once on the
        /// voice-message line; others dial, and their connection id is stored. An exception is
        /// logged and leaves the item in "Error" with connId 0.
        /// </summary>
        public void StartPhoneCall(LocalSettings.DialContextItem t)
        {

            if (!mbPhoneInitialized)
            {
                return;
            }
            String tmpDestAddr = t.destNumber;
            m_autoDialTooltipStr = String.Format("Paging now to '{0}', based on '{1}'", tmpDestAddr, t.timer);
            // Shows the paging balloon; only the first call after load actually shows one.
            NotifyIcon_MouseMove(null, null);
            try
            {
                if (t.isNoDial())
                {
                    t.lineId = LocalSettings.VoiceMsgPlayLine;
                    AbtoPhone_OnPlayDelayTimer_Tick(t, null);
                }
                else
                {
                    t.connId = m_AbtoPhone.StartCallExLine(t.lineId, tmpDestAddr, "");
                    t.stateStr = "Running";
                    t.toltipStr = "Dialing...";
                }
            }
            catch (Exception err)
            {
                displayNotifyMsg(err.Message);
                t.stateStr = "Error";
                t.toltipStr = err.ToString();
                t.connId = 0;
            }
        }

        /// <summary>
        /// Skip button on a list item; the Border's Tag holds the item. Playback on an assigned
        /// line is stopped; a connected item is hung up and marked done; an item not yet connected
        /// is marked to be skipped. The countdown is refreshed afterwards through the dispatcher.
        /// Any exception, such as a Tag of another type, is logged.
        /// </summary>
        private void autoPagingItem_SkipBtn_MouseLeftButtoUp(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            try
            {
                LocalSettings.DialContextItem t = (LocalSettings.DialContextItem)((System.Windows.Controls.Border)sender).Tag;
                if (t.lineId != 0)
                {
                    m_AbtoPhone.StopPlaybackLine(t.lineId);
                }
                if (t.connId != 0)
                {
                    m_AbtoPhone.HangUp(t.connId);
                    t.toltipStr += "Skipping... ";
                    t.setDone();
                }
                else
                {
                    t.stateStr = "Skipped";
                    t.toltipStr = "";
                    t.setSkipMe();
                }
                this.Dispatcher.BeginInvoke(new Action(displNextTimer));
            }
            catch (Exception err)
            {
                displayNotifyMsg(err.Message);
            }
        }

        /// <summary>
        /// The placeholder label shows only while the number box is empty, and the error label
        /// follows it, so typing hides both.
        /// </summary>
        private void phoneNumberBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            bool bDestIsEmpty = phoneNumberBox.Text.Length == 0;
            phoneNumberBoxLbl.Visibility = bDestIsEmpty ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            lblCallEstablishedErr.Visibility = phoneNumberBoxLbl.Visibility;
        }

        /// <summary>
        /// Ignored until Window_Loaded has set the phone. The value is cut to an int, sent to the
        /// phone as the file-playback level and kept in settings.
        /// </summary>
        private void sliderVolume_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            if (m_AbtoPhone != null)
            {
                m_AbtoPhone.SetPlayingFileContribution((int)slider.Value);
                App.Current.LSettings.Settings.playerVolume = (int)slider.Value;
            }
        }


        private void padleCreate()
        {
            m_trialTimer = new System.Windows.Threading.DispatcherTimer();
            m_trialTimer.Tick += new EventHandler(padleCheckTrial);
            m_trialTimer.Interval = new TimeSpan(0, 0, 3);
            m_trialTimer.Start();

        }

        /// <summary>
        /// Stops its timer so each run happens once. A result of 1 from the activation check sets
        /// pro mode and leaves the timer off. Otherwise pro mode lasts while the trial has not
        /// expired; during a trial the activation window is created once, shown if not active, and
        /// the check repeats an hour later. After expiry the caption shows the basic name and the
        /// timer stays off.
        /// </summary>
        private void padleCheckTrial(object sender, EventArgs e)
        {
            m_trialTimer.Stop();
            var m_ac = ActivationFramework.Current;

            var m_check = m_ac.FindDelegate(14027587) as Func<int>;
            int m_result = m_check != null ? m_check() : 0;
            if (m_result == 1)
            {
                mIsPaddleProMode = true;
                mainCaption.Text = Properties.Resources.appNamePro;
                return;
            }
     
                bool isTrialExpired = this.isTrialExpired();
                mIsPaddleProMode = !isTrialExpired;
                mainCaption.Text = mIsPaddleProMode ? Properties.Resources.appNamePro: Properties.Resources.appNameBasic;
            if (!isTrialExpired)
            {
                DMFrameworkSettings.TrialType = new TrialType()
                {
                    DMTrialMonth = true
                };
                if (m_TrialWindow == null)
                {
                    m_TrialWindow = new DevMateKit.DMActivation.UI.DMActivationWindow(true);
                    m_TrialWindow.Owner = this;
                    m_TrialWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;                  
                    m_TrialWindow.BigIconSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/icons/SplashScreen128.PNG"));
                    m_TrialWindow.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/icons/appIconNew.ico"));
                }
              
                
                try
                {
                    // Show is skipped while the window is active; an exception from Show goes to
                    // the phone log.
                    if (!m_TrialWindow.IsActive)
                    {
                        m_TrialWindow.Show();
                    }
                    
                }
                catch (Exception err)
                {
                    displayNotifyMsg(err.Message);
                }
                m_trialTimer.Interval = new TimeSpan(1, 0, 0);
                m_trialTimer.Start();

            }


        }

        /// <summary>
        /// Reads a pair of numbers from the activation framework. No delegate, or -1 in either
        /// number, counts as not expired. Otherwise the result is true once the current Unix time
        /// in seconds reaches Item1; for example Item1 of 1,000,000 with now at 999,999 gives
        /// false.
        /// </summary>
        private bool isTrialExpired()
        {
            var ac = ActivationFramework.Current;
            var funcdata = (ac.FindDelegate(7071411) as Func<Tuple<long, long>>);
            if (funcdata == null) return false;
            Tuple<long, long> trialinfo = funcdata();            
            if (trialinfo.Item1 == -1 || trialinfo.Item2 == -1)
            {
                return false;
            }
            long startDate = trialinfo.Item1;
            TimeSpan tsnow = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            long nowDate = (long)tsnow.TotalSeconds;
            bool trialExpired = (nowDate >= startDate);
            
            return trialExpired;
        }

        private void activate()
        {
        }
    }
}
