/*
 * Lets the user edit SIP registration, prayer-time calculation, user timers, voice messages and
 * groups, auto-dial entries and general options. The constructor copies each timer and voice
 * settings block from App.Current.LSettings into fields. Window_Loaded fills every tab from those
 * copies, and the handlers and modal dialogs change only the copies, recomputing today's prayer
 * times whenever a calculation input changes. OK writes the SIP fields and general options
 * directly into LSettings and passes each copy to ls.set. A voice preview plays on
 * LocalSettings.VoiceMsgPlayLine, and mPlayingFile is non-null for as long as it plays.
 */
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
        /// <summary>
        /// Prefix of the embedded country resource names. It is cut off to build the display names
        /// and put back, with ".xml", to open a country file again.
        /// </summary>
        private const string CountryPrefix = "AthanSip.countries.";
        /// <summary>
        /// Used here only to hide the basic-mode limitation text on the auto-dial tab.
        /// </summary>
        private bool mIsProMode;
        /// <summary>
        /// Path handed to PlayFileLine for the preview in progress. Null means nothing is playing;
        /// when playback ends, the path goes to deleteTmpFile.
        /// </summary>
        private string mPlayingFile;
        // The window edits copies; OK hands them to LocalSettings, Cancel drops them.
        private LocalSettings.PredefinedTimersData mPredefTimers;
        private LocalSettings.UserTimersData mUserTimers;
        private LocalSettings.VoiceFilesData mVoiceFiles;
        private LocalSettings.VoiceGroupsData mVoiceGroups;
        private LocalSettings.AutoPagingData mAutoPagings;

		/// <summary>
		/// The copies come from the LocalSettings blocks current when the window is created, and
		/// the tabs bind to them later in Window_Loaded.
		/// </summary>
		public SettingsWindow(bool isProMode)
        {
            mIsProMode = isProMode;
            LocalSettings ls = App.Current.LSettings;
            mPredefTimers = new LocalSettings.PredefinedTimersData(ls.PredefTimers);
            mUserTimers = new LocalSettings.UserTimersData(ls.UserdefTimers);
            mVoiceFiles = new LocalSettings.VoiceFilesData(ls.VoiceFiles);
            mVoiceGroups = new LocalSettings.VoiceGroupsData(ls.VoiceGroups);
            mAutoPagings = new LocalSettings.AutoPagingData(ls.AutoPagings);
            InitializeComponent();
        }

        /// <summary>
        /// True while a voice message preview plays on LocalSettings.VoiceMsgPlayLine.
        /// </summary>
        public bool isAudioFile_PlayStarted()
        {
            return mPlayingFile != null;
        }

        /// <summary>
        /// Releases the played path, sets mPlayingFile to null so isAudioFile_PlayStarted turns
        /// false, and restores the button caption. It is called after a stop from this window, and
        /// being public it can also be called from outside.
        /// </summary>
        public void AudioFile_PlayFinished()
        {
            LocalSettings.VoiceFilesData.deleteTmpFile(ref mPlayingFile);
            mPlayingFile = null;
            btnPlayVoiceMsg.Content = "Play";
        }

        protected override void OnClosed(EventArgs e)
        {
            // Stops a running preview so the play line is not left playing and the path is
            // released before the window goes away.
            if (isAudioFile_PlayStarted())
            {
                App.Current.AbtoPhone.StopPlaybackLine(LocalSettings.VoiceMsgPlayLine);
                AudioFile_PlayFinished();
            }
            base.OnClosed(e);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
			InitTabSipReg();

			InitTabPredefinedTimer();
            InitTabUserTimers();
            InitTabVoiceMsgs();
            InitTabAutoDial();
            InitTabSettings();
        }

		/// <summary>
		/// The SIP fields are shown from the live SipAccess object, not a copy; buttonOK_Click
		/// writes them back.
		/// </summary>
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
            lvPredefinedTimers.DataContext = mPredefTimers.GetCollection();
            textUrl.Text = mPredefTimers.url;
            comboMethod.SelectedIndex = mPredefTimers.method;
            comboAsrMethod.SelectedIndex = mPredefTimers.asrMethod;
            // The day count is matched as a string, for example 0 becomes "0", so the combo's
            // values must be strings; a change raises comboHijriAdjust_SelectionChanged, which
            // parses it back.
            comboHijriAdjust.SelectedValue = mPredefTimers.hijriAddjustDays.ToString();
            // The countries are the embedded country files, "Saudi_Arabia.xml" shown as "Saudi Arabia".
            foreach (string res in typeof(SettingsWindow).Assembly.GetManifestResourceNames().Where(r => r.StartsWith(CountryPrefix)))
            {
                // For "AthanSip.countries.Saudi_Arabia.xml" (length 35), the prefix has length 19,
                // so Substring(19, 35 - 19 - 4 = 12) gives "Saudi_Arabia"; the 4 removes ".xml".
                string country = res.Substring(CountryPrefix.Length, res.Length - CountryPrefix.Length - 4).Replace('_', ' ');
                comboCountry.Items.Add(country);
                // The saved country is matched without regard to case; selecting it raises
                // comboCountry_SelectionChanged, which fills the city list.
                if (string.Equals(country, mPredefTimers.country, StringComparison.OrdinalIgnoreCase))
                {
                    comboCountry.SelectedItem = country;
                }
            }
            displToday();
        }

        void InitTabUserTimers()
        {
            lvUserTimers.ItemsSource = mUserTimers.GetCollection();
            // The athan combo lists the predefined timers, so user timers can be chosen relative
            // to them.
            comboAthanName.DataContext = mPredefTimers.GetCollection();
            radioEveryday.IsChecked = true;
        }

        void InitTabVoiceMsgs()
        {
            lvVoiceMessages.ItemsSource = mVoiceFiles.GetCollection();
            lvVoiceGroups.ItemsSource = mVoiceGroups.GetCollection();
        }

        void InitTabAutoDial()
        {
            lvDialTimers.ItemsSource = mAutoPagings.GetCollection();
            txtBasicLimitation.Text = Properties.Resources.basicLimitation;
            // The limitation note is collapsed in pro mode and visible otherwise.
            txtBasicLimitation.Visibility = mIsProMode ? Visibility.Collapsed : Visibility.Visible;
        }

        void InitTabSettings()
        {
            LocalSettings.SettingsData settings = App.Current.LSettings.Settings;
            cbStartUp.IsChecked = settings.autoStart;
            cbMinimizeOnClose.IsChecked = settings.minimizeToTray;
            cbArabic.IsChecked = settings.arabicInterface;
            cb12h.IsChecked = settings.timeFormat12h;
            comboTheme.SelectedIndex = settings.themeMode;
            txtPlayDelay.Text = settings.playDelay.ToString();
        }

        //------------------------------------------------------------------- prayer times
        void displToday()
        {
            DateTime t = DateTime.Now;
            // Shows today as dd/MM/yyyy, then the Hijri date from todayToHijri, which depends on
            // hijriAddjustDays.
            textBoxToday.Text = string.Format("{0}   {1}", t.ToString("dd/MM/yyyy"), mPredefTimers.todayToHijri(t, false));
        }

        void recalculate()
        {
            // Every calculation input handler ends here, so the predefined times and the date line
            // follow each change.
            mPredefTimers.Calculate(DateTime.Now);
            displToday();
        }

        private void comboCountry_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string country = (string)comboCountry.SelectedItem;
            // Reverses the name mapping, so "Saudi Arabia" opens
            // "AthanSip.countries.Saudi_Arabia.xml"; the saved calcCity is passed along with the
            // combo to fill.
            App.Current.LSettings.ParseCountryCities(CountryPrefix + country.Replace(' ', '_') + ".xml", comboCity, mPredefTimers.calcCity);
        }

        private void comboCity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem cityCombo = comboCity.SelectedItem as ComboBoxItem;
            // SelectedItem is null while the city list is empty or being refilled; returning here
            // avoids casting a missing Tag.
            if (cityCombo == null)
            {
                return;
            }
            LocalSettings.CityItem city = (LocalSettings.CityItem)cityCombo.Tag;
            mPredefTimers.country = (string)comboCountry.SelectedItem;
            mPredefTimers.calcCity = city.name;
            // What the location window set by hand is kept.
            if (!mPredefTimers.manualLocation)
            {
                // The city values are divided by 100, so a stored 2142 becomes 21.42.
                mPredefTimers.lat = city.lat / 100.0;
                mPredefTimers.lng = city.lng / 100.0;
            }
            if (!mPredefTimers.manualTZ)
            {
                mPredefTimers.timezone = city.timezone;
            }
            if (!mPredefTimers.manualDaylight)
            {
                // The daylight rule is looked up from the country name just stored.
                mPredefTimers.parseDaylight(mPredefTimers.country);
            }
            recalculate();
        }

        private void comboMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            mPredefTimers.method = comboMethod.SelectedIndex;
            // The custom-method button is enabled only when the combo index equals
            // PrayTime.Custom, so combo order must match PrayTime's method numbers.
            btnCustomMethod.IsEnabled = mPredefTimers.method == PrayTime.Custom;
            recalculate();
        }

        private void comboAsrMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            mPredefTimers.asrMethod = comboAsrMethod.SelectedIndex;
            recalculate();
        }

        private void comboHijriAdjust_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // int.Parse throws if the selected value is not a whole number.
            mPredefTimers.hijriAddjustDays = int.Parse((string)comboHijriAdjust.SelectedValue);
            recalculate();
        }

        private void btnCustomLocation_Click(object sender, RoutedEventArgs e)
        {
            if (new modalCustomLocationWnd(this, mPredefTimers).ShowDialog() == true)
            {
                // The city applies again (and recalculates) for what is no longer set by hand.
                if (comboCity.SelectedItem != null)
                {
                    // The handler is called directly with null arguments; it reads only the two
                    // combos, not its parameters.
                    comboCity_SelectionChanged(null, null);
                }
                else
                {
                    recalculate();
                }
            }
        }

        private void btnCustomMethod_Click(object sender, RoutedEventArgs e)
        {
            if (new modalCustomMethodWnd(this, mPredefTimers).ShowDialog() == true)
            {
                recalculate();
            }
        }

        private void btnAddUserTimer_Click(object sender, RoutedEventArgs e)
        {
            // Index -1 makes the dialog add the new item; an existing index, as in
            // btnEditUserTimer_Click, edits that entry.
            new modalAddUserTimerWnd(this, mPredefTimers, mUserTimers, new LocalSettings.UserTimerItem(), -1).ShowDialog();
        }

        private void btnEditUserTimer_Click(object sender, RoutedEventArgs e)
        {
            int idx = lvUserTimers.SelectedIndex;
            if (idx < 0) return;
            new modalAddUserTimerWnd(this, mPredefTimers, mUserTimers, mUserTimers.GetCollection()[idx], idx).ShowDialog();
        }

        private void btnRemoveUserTimer_Click(object sender, RoutedEventArgs e)
        {
            int idx = lvUserTimers.SelectedIndex;
            if (idx < 0) return;
            // The name is read before RemoveAt because the auto-paging entries are updated by name
            // once the item is gone.
            string name = mUserTimers.GetCollection()[idx].name;
            mUserTimers.GetCollection().RemoveAt(idx);
            mAutoPagings.UserTimerRemoved(name);
        }

        //------------------------------------------------------------------- voice messages
        private void btnAddVoiceMsg_Click(object sender, RoutedEventArgs e)
        {
            new modalAddAudioFileWnd(this, App.Current.LSettings, mVoiceFiles).ShowDialog();
        }

        private void btnRemoveVoiceMsg_Click(object sender, RoutedEventArgs e)
        {
            int idx = lvVoiceMessages.SelectedIndex;
            if (idx < 0) return;
            // The path is read first so groups and auto-paging entries can be given the removed
            // file after it leaves the list.
            string path = mVoiceFiles.GetCollection()[idx].path;
            mVoiceFiles.RemoveItem(idx);
            mVoiceGroups.VoiceMsgRemoved(path);
            mAutoPagings.VoiceMsgRemoved(path);
        }

        private void btnPlayVoiceMsg_Click(object sender, RoutedEventArgs e)
        {
            // The same button toggles: while a preview plays, a click only stops it.
            if (isAudioFile_PlayStarted())
            {
                App.Current.AbtoPhone.StopPlaybackLine(LocalSettings.VoiceMsgPlayLine);
                AudioFile_PlayFinished();
                return;
            }
            int idx = lvVoiceMessages.SelectedIndex;
            if (idx < 0) return;
            string file = mVoiceFiles.GetItem(idx);
            // appendHomePath rewrites file through ref, so the path played and later released may
            // differ from the stored item.
            App.Current.LSettings.appendHomePath(ref file);
            // A return of 0 is treated as failure: the path is released right away and the button
            // stays "Play".
            if (App.Current.AbtoPhone.PlayFileLine(file, LocalSettings.VoiceMsgPlayLine) == 0)
            {
                LocalSettings.VoiceFilesData.deleteTmpFile(ref file);
                return;
            }
            mPlayingFile = file;
            btnPlayVoiceMsg.Content = "Stop";
        }

        private LocalSettings.VoiceFilesData selectedGroup()
        {
            // Groups are VoiceFilesData objects, each holding its own list of voice files.
            return lvVoiceGroups.SelectedItem as LocalSettings.VoiceFilesData;
        }

        private void lvVoiceGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Shows the files of the chosen group, or clears the list when no group is selected.
            lvGroupFiles.ItemsSource = selectedGroup() == null ? null : selectedGroup().GetCollection();
        }

        private void btnAddGroup_Click(object sender, RoutedEventArgs e)
        {
            new modalAddGroupWnd(this, mVoiceGroups).ShowDialog();
        }

        private void btnEditGroup_Click(object sender, RoutedEventArgs e)
        {
            if (selectedGroup() == null) return;
            // Passing the group and its index makes the dialog edit it instead of adding a new
            // one.
            new modalAddGroupWnd(this, mVoiceGroups, selectedGroup(), lvVoiceGroups.SelectedIndex).ShowDialog();
        }

        private void btnRemoveGroup_Click(object sender, RoutedEventArgs e)
        {
            LocalSettings.VoiceFilesData group = selectedGroup();
            if (group == null) return;
            mVoiceGroups.GetCollection().Remove(group);
            // Auto-paging entries are given the removed group's name.
            mAutoPagings.VoiceGroupRemoved(group.Name);
        }

        private void btnAddToGroup_Click(object sender, RoutedEventArgs e)
        {
            LocalSettings.VoiceFileItem msg = lvVoiceMessages.SelectedItem as LocalSettings.VoiceFileItem;
            if (selectedGroup() == null || msg == null) return;
            // Copies the message's path, resource, note and duration into the group as a new item;
            // the message list itself is not changed.
            selectedGroup().AddItem(msg.path, msg.resource, msg.note, msg.duration);
        }

        private void btnRemoveFromGroup_Click(object sender, RoutedEventArgs e)
        {
            if (selectedGroup() == null || lvGroupFiles.SelectedIndex < 0) return;
            selectedGroup().RemoveItem(lvGroupFiles.SelectedIndex);
        }

        //------------------------------------------------------------------- auto dial
        private void openAutoDial(LocalSettings.AutoPagingItem t, int selItemIdx)
        {
            // The dialog receives every collection so an auto-dial entry can refer to timers,
            // messages and groups edited in this window.
            new modalAddAutoPagingWnd(this, mPredefTimers, mUserTimers, mVoiceFiles, mVoiceGroups, mAutoPagings, t, selItemIdx).ShowDialog();
        }

        private void btnAddAutoDial_Click(object sender, RoutedEventArgs e)
        {
            openAutoDial(new LocalSettings.AutoPagingItem(), -1);
        }

        private void btnEditAutoDial_Click(object sender, RoutedEventArgs e)
        {
            int idx = lvDialTimers.SelectedIndex;
            if (idx < 0) return;
            openAutoDial(mAutoPagings.GetCollection()[idx], idx);
        }

        private void btnRemoveAutoDial_Click(object sender, RoutedEventArgs e)
        {
            int idx = lvDialTimers.SelectedIndex;
            if (idx < 0) return;
            mAutoPagings.GetCollection().RemoveAt(idx);
            // Entries are renumbered after a removal so the numbering has no gap.
            mAutoPagings.updateNumbering();
        }

        //-------------------------------------------------------------------
        void loadPredefinedTimers(object sender, RoutedEventArgs e)
        {
            // An empty URL does nothing and leaves the status text unchanged.
            if (textUrl.Text.Length == 0) { return; }
            try
            {
                string uStr = textUrl.Text.Contains("http") ? textUrl.Text : "http://" + textUrl.Text;
				XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                // DTD declarations in the downloaded file are ignored rather than processed.
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(uStr, readerSettings))
                {
                    doc.Load(reader);
                }
                // Expects a root element named prayer; any other root makes SelectSingleNode
                // return null and the exception is reported in the status box below.
                XmlNodeList nodes = doc.SelectSingleNode("/prayer").ChildNodes;
                int loaded = 0;
                foreach (XmlNode xn in nodes)
                {
                    string name = xn.Name;
                    string txt = xn.InnerText;
                    // Each node sets the time of the prayer of the same name, e.g. <Fajr>04:53</Fajr>.
                    foreach (LocalSettings.PredefinedTimerItem t in mPredefTimers.GetCollection().Where(t => t.name == name))
                    {
                        // Times are parsed with the invariant culture, so "04:53" gives 04:53:00.
                        // A bad value throws, which ends the loop, but times already set stay
                        // changed.
                        t.dt = DateTime.Parse(txt, System.Globalization.CultureInfo.InvariantCulture).TimeOfDay;
                        // Counts each matched item, so two timers with the same name count twice.
                        loaded++;
                    }
                }
                // The URL is saved only after the whole file has been read without an exception.
                mPredefTimers.url = textUrl.Text;
                textBoxUpdStatus.Text = string.Format("{0} prayer times loaded.", loaded);
            }
            catch (Exception ex)
            {
                textBoxUpdStatus.Text = "Can't load the timetable: " + ex.Message;
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            LocalSettings ls = App.Current.LSettings;
            LocalSettings.SipAccessData sipAccess = ls.SipAccess;
            sipAccess.Domain = textBoxDomain.Text;
            sipAccess.User = textBoxUser.Text;
            sipAccess.DisplName = textBoxDisplName.Text;
            sipAccess.AuthId = textBoxAuthName.Text;
            sipAccess.Pass = textBoxPassword.Password;

            // Each edited copy is handed to LocalSettings only here, on OK.
            ls.set(mPredefTimers);
            ls.set(mUserTimers);
            ls.set(mVoiceFiles);
            ls.set(mVoiceGroups);
            ls.set(mAutoPagings);

            LocalSettings.SettingsData settings = ls.Settings;
            settings.autoStart = cbStartUp.IsChecked == true;
            settings.minimizeToTray = cbMinimizeOnClose.IsChecked == true;
            settings.arabicInterface = cbArabic.IsChecked == true;
            settings.timeFormat12h = cb12h.IsChecked == true;
            settings.themeMode = comboTheme.SelectedIndex;
            int playDelay;
            // A non-numeric or negative delay keeps the previous value without any message.
            if (int.TryParse(txtPlayDelay.Text, out playDelay) && playDelay >= 0)
            {
                settings.playDelay = playDelay;
            }

            // Setting DialogResult requires the window to have been opened with ShowDialog; the
            // caller sees true for OK and false for Cancel.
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
