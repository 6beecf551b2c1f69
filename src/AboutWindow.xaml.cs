/*
 * Shows the assembly's version number in the window's text and closes the window when its close
 * button is clicked.
 */
using System.Windows;

namespace AthanSip
{
    public partial class AboutWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
            versionText.Text = "Version " + typeof(AboutWindow).Assembly.GetName().Version;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
