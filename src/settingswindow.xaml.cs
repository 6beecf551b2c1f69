using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;

namespace AthanSip
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        private bool mIsProMode;
        private string mPlayingFile;

		public SettingsWindow(bool isProMode)
        {
            mIsProMode = isProMode;
            InitializeComponent();
        }

        /// <summary>
        /// True while a voice message preview plays on LocalSettings.VoiceMsgPlayLine.
        /// </summary>
        public bool isAudioFile_PlayStarted()
        {
            return mPlayingFile != null;
        }

        public void AudioFile_PlayFinished()
        {
            LocalSettings.VoiceFilesData.deleteTmpFile(ref mPlayingFile);
            mPlayingFile = null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
			InitTabSipReg();

			InitTabPredefinedTimer();
            InitTabUserTimers();
        }

		void InitTabSipReg()
		{
			LocalSettings.SipAccessData sipAccess = App.Current.LSettings.SipAccess;

			textBoxDomain.Text = sipAccess.Domain;
			textBoxUser.Text = sipAccess.User;
			textBoxDisplName.Text = sipAccess.DisplName;
			textBoxAuthName.Text = sipAccess.AuthId;
	        textBoxPassword.Password = sipAccess.Pass;
		}

        void InitTabPredefinedTimer()
        {
            // Both the timetable list and the athan combo bind to GetCollection(), so they show
            // the same entries.
            lvPredefinedTimers.DataContext = App.Current.LSettings.PredefTimers.GetCollection();
        }

        void InitTabUserTimers()
        {
            comboAthanName.DataContext = App.Current.LSettings.PredefTimers.GetCollection();
            // Every day is preselected so the weekday boxes, enabled only by Every, start
            // disabled.
            radioEveryday.IsChecked = true;
        }

        void loadPredefinedTimers(object sender, RoutedEventArgs e)
        {
            if (textUrl.Text.Length == 0) { return; }
            try
            {
                string uStr = textUrl.Text.Contains("http") ? textUrl.Text : "http://" + textUrl.Text;
				XmlDocument doc = new XmlDocument();
                // Resolver nulled and DTDs ignored so loading the timetable never fetches external
                // entities or DTDs named inside it.
                doc.XmlResolver = null;
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(uStr, readerSettings))
                {
                    doc.Load(reader);
                }
                // Expects a root element named prayer; any other root makes SelectSingleNode
                // return null and the exception is swallowed below.
                XmlNodeList nodes = doc.SelectSingleNode("/prayer").ChildNodes;
                foreach (XmlNode xn in nodes)
                {
                    string name = xn.Name;
                    string txt = xn.InnerText;
                }
            }
            catch (Exception)
            {
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {

            // Setting DialogResult already closes a dialog shown with ShowDialog.
            this.DialogResult = true;
			this.Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
