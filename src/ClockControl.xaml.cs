using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace AthanSip
{
    /// <summary>
    /// The analogue clock face: hands, the day's prayers around the dial, and the noon/midnight
    /// label. Its timer drives ClockWindow.HandleClockTick once a minute.
    /// </summary>
    public partial class ClockControl : UserControl
    {
        private const double Center = 160;
        private ClockWindow mWnd;
        private DispatcherTimer mTimer;
        private int mLastMinute = -1;

        public ClockControl()
        {
            InitializeComponent();
        }

        public void initialize(ClockWindow wnd)
        {
            mWnd = wnd;
            displayTimers();
            mTimer = new DispatcherTimer();
            mTimer.Interval = TimeSpan.FromSeconds(1);
            mTimer.Tick += timer_Tick;
            mTimer.Start();
            timer_Tick(null, null);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            DateTime t = DateTime.Now;
            hourHand.RenderTransform = new RotateTransform((t.Hour % 12) * 30 + t.Minute * 0.5, Center, Center);
            minuteHand.RenderTransform = new RotateTransform(t.Minute * 6, Center, Center);
            secondHand.RenderTransform = new RotateTransform(t.Second * 6, Center, Center);
            // Scheduled calls start from HandleClockTick, so it runs once for each minute only;
            // the noon/midnight label is refreshed with it.
            if (t.Minute != mLastMinute)
            {
                mLastMinute = t.Minute;
                displayNight();
                mWnd.HandleClockTick(t);
            }
        }

        public void displayTimers()
        {
            timersCanvas.Children.Clear();
            foreach (LocalSettings.PredefinedTimerItem item in App.Current.LSettings.PredefTimers.GetCollection())
            {
                // Each prayer stands beside the dial at its place on the 12-hour face.
                double angle = (item.dt.TotalHours % 12) * 30 * Math.PI / 180;
                TextBlock label = new TextBlock();
                label.Text = string.Format("{0}\n{1}", item.name, item.displStr);
                label.FontSize = 10;
                label.Width = 60;
                label.TextAlignment = System.Windows.TextAlignment.Center;
                Canvas.SetLeft(label, Center + Math.Sin(angle) * 100 - 30);
                Canvas.SetTop(label, Center - Math.Cos(angle) * 100 - 14);
                timersCanvas.Children.Add(label);
            }
        }

        /// <summary>
        /// Night is after Maghrib or before Sunrise, the rule ClockWindow.applyThemeMode uses; the
        /// 12 o'clock label then reads midnight, otherwise noon.
        /// </summary>
        public void displayNight()
        {
            LocalSettings.PredefinedTimersData timers = App.Current.LSettings.PredefTimers;
            DateTime now = DateTime.Now;
            TimeSpan spanNow = new TimeSpan(now.Hour, now.Minute, 0);
            bool night = spanNow >= timers.GetCollection()[(int)LocalSettings.PredefinedTimersData.Timers.eMaghrib].dt
                      || spanNow <= timers.GetCollection()[(int)LocalSettings.PredefinedTimersData.Timers.eSunrise].dt;
            bool arabic = App.Current.LSettings.Settings.arabicInterface;
            if (night)
            {
                topLabel.Text = arabic ? Properties.Resources.midnigthStrAr : Properties.Resources.midnigthStrDef;
            }
            else
            {
                topLabel.Text = arabic ? Properties.Resources.noonStrAr : Properties.Resources.noonStrDef;
            }
        }

        /// <summary>
        /// The face's own label is the noon/midnight text, in Arabic or English.
        /// </summary>
        public void applyArabicMode()
        {
            displayNight();
        }
    }
}
