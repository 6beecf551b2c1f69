// Stand-in of the DevMateKit activation kit (outside code, a licence service that can't be had
// here). It holds only the members ClockWindow calls and always refuses: the activation check
// answers "not activated" and the trial answers "expired", so every run is the Basic edition.
using System;
using System.Windows;
using System.Windows.Media;

namespace DevMateKit.DMActivation.API
{
    public class ActivationFramework
    {
        private static readonly ActivationFramework mCurrent = new ActivationFramework();

        public static ActivationFramework Current
        {
            get { return mCurrent; }
        }

        public object FindDelegate(int id)
        {
            switch (id)
            {
                case 14027587: return new Func<int>(() => 0);
                // Trial end at the Unix epoch: already expired.
                case 7071411: return new Func<Tuple<long, long>>(() => Tuple.Create(0L, 0L));
            }
            return null;
        }
    }
}

namespace DevMateKit.DMFramework
{
    public class TrialType
    {
        public bool DMTrialMonth { get; set; }
    }

    public static class DMFrameworkSettings
    {
        public static TrialType TrialType { get; set; }
    }
}

namespace DevMateKit.DMActivation.UI
{
    public class DMActivationWindow : Window
    {
        public DMActivationWindow(bool isTrial)
        {
            Title = "Activation";
            Width = 320;
            Height = 160;
            Content = "This copy is not activated.";
        }

        public ImageSource BigIconSource { get; set; }
    }
}
