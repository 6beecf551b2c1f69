/*
 * Shows call events for a SIP phone. Each notification callback appends a line to phoneLogList,
 * and callbacks whose connection id matches m_ConnId also show or hide the established-call label
 * and reset the dial button. Closing only hides the window, so the same instance and its log stay
 * alive to be shown again.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AthanSip
{
    /// <summary>
    /// Interaction logic for PhoneWindow.xaml
    /// </summary>
    public partial class PhoneWindow : Window
    {
        private ClockWindow mParentWnd;
        public bool bIsVisible = false;
        public bool m_bCallPlayStarted = false;
        /// <summary>
        /// Connection this window follows; it is reset to 0 when that connection clears.
        /// </summary>
        public int m_ConnId = 0;
        public PhoneWindow(ClockWindow parentWnd)
        {
            mParentWnd = parentWnd;
            InitializeComponent();
        }

        public void displayNotifyMsg(string msg)
        {
            phoneLogList.Items.Add(msg);
        }

        void btnStartCall(object sender, RoutedEventArgs e)
        {
        }

        public void onClearedConnection(int connectionId)
        {
            // Clears for any other connection are dropped without a log line, and the label and
            // button keep their state.
            if (connectionId != m_ConnId)
            {
                return;
            }

            lblCallEstablished.Visibility = System.Windows.Visibility.Hidden;

            buttonDial.Content = "Dial";
            m_ConnId = 0;
        }

        public void onClearedCall(String Msg, int lineId)
        {
            displayNotifyMsg(String.Format("Cleared call on line {0}", lineId));
        }

        public void onEstablishedConnection(int connectionId, int lineId, String addrTo)
        {
            // This is logged before the id check, so every established call appears in the log
            // even when it is not the tracked one.
            displayNotifyMsg(String.Format("Established call to '{0}' on line {1}", addrTo, lineId));

            if (connectionId != m_ConnId)
            {
                return;
            }

            lblCallEstablished.Visibility = System.Windows.Visibility.Visible;
        }

        private String askFileToPlay()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Multiselect = false;
            dlg.CheckFileExists = true;
            dlg.Filter = "Voice files (*.wav)|*.wav";
            dlg.InitialDirectory = App.Current.LSettings.homePath();

            Nullable<bool> result = dlg.ShowDialog();
            if (result == true)
            {
                return dlg.FileName;
            }

            // The result is empty when the dialog is cancelled or closed without a choice.
            return "";
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Hide();
            // Cancelling the close keeps the window object reusable, and bIsVisible records that
            // it is now hidden.
            e.Cancel = true;
            bIsVisible = false;
        }

    }
}
