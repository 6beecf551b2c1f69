namespace AthanSip
{
    /// <summary>
    /// Shown modally while ClockWindow starts; ClockWindow's hide timer closes it.
    /// </summary>
    public partial class SplashWindow
    {
        public SplashWindow()
        {
            InitializeComponent();
        }
    }
}
