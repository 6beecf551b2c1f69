/*
 * Edits one auto paging entry: the number to dial or local playback, the voice file or group to
 * play, the timer that sets the time, the days, a play delay and a skip flag. The constructor
 * fills the timer and message lists from the caller's collections, then loads the fields from the
 * given item. It keeps the edited index in the panel's Tag. OK builds a fresh item from the
 * controls and validates it step by step. Only when every check passes does it insert or replace
 * the item in the caller's paging collection and renumber. Any failure writes dialErrMsg and keeps
 * the dialog open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AthanSip
{
    /// <summary>
    /// Interaction logic for modalAddAutoPagingWnd.xaml
    /// </summary>
    public partial class modalAddAutoPagingWnd : Window
    {
        const string noDialNumber = "Local";
        private LocalSettings.PredefinedTimersData  mPredefTimers;
        private LocalSettings.UserTimersData        mUserTimers;
        private LocalSettings.VoiceFilesData        mVoiceFiles;
        private LocalSettings.VoiceGroupsData       mVoiceGroups;
        /// <summary>
        /// The caller's paging list, changed only by a successful OK.
        /// </summary>
        private LocalSettings.AutoPagingData        mPagings;

        public modalAddAutoPagingWnd(Window owner, LocalSettings.PredefinedTimersData predefTimers, LocalSettings.UserTimersData userTimers, LocalSettings.VoiceFilesData voiceFiles, LocalSettings.VoiceGroupsData voiceGroups, LocalSettings.AutoPagingData pagings, LocalSettings.AutoPagingItem t, int selItemIdx)
        {
            InitializeComponent();
            Owner = owner;
            mPredefTimers = predefTimers;
            mUserTimers = userTimers;
            mVoiceFiles = voiceFiles;
            mVoiceGroups = voiceGroups;
            mPagings = pagings;
            
            // The lists are filled before the item's values are applied, so SelectedItem can match
            // the stored message.
            collectDialTimers();
            collectAudioMessages();

            dialDestNumberTextBox.Text = t.destNumber;
            dialAudioMessageCombo.SelectedItem = t.voiceMsg;
            dialTimerCombo.Text = t.timer;

            // A stored value of 0 is shown as every day; in all cases each day checkbox mirrors
            // its bit in every.
            radioDialEveryDay.IsChecked = ((t.every == (int)LocalSettings.AutoPagingItem.Days.eEveryDay) || (t.every == 0));
            radioDialEvery.IsChecked = !(radioDialEveryDay.IsChecked);
            cbSat.IsChecked = (t.every & (int)LocalSettings.AutoPagingItem.Days.eSat) != 0;
            cbSun.IsChecked = (t.every & (int)LocalSettings.AutoPagingItem.Days.eSun) != 0;
            cbMon.IsChecked = (t.every & (int)LocalSettings.AutoPagingItem.Days.eMon) != 0;
            cbTue.IsChecked = (t.every & (int)LocalSettings.AutoPagingItem.Days.eTue) != 0;
            cbWed.IsChecked = (t.every & (int)LocalSettings.AutoPagingItem.Days.eWed) != 0;
            cbThu.IsChecked = (t.every & (int)LocalSettings.AutoPagingItem.Days.eThu) != 0;
            cbFri.IsChecked = (t.every & (int)LocalSettings.AutoPagingItem.Days.eFri) != 0;
            txtPlayDelaySeconds.Text = t.playDelay.ToString();
            cbSkipMe.IsChecked = t.skipMe;
            destLocalSpeaker.IsChecked = t.noDial;
            // Called directly so the visible destination box matches the loaded noDial value.
            destLocalSpeaker_Click(null, null);

            dialErrMsg.Text = "";
            modalAddAutoDial.Visibility = Visibility.Visible;
            // Tag carries the index to OK, which treats -1, or any index at or past the end of the
            // list, as a new entry.
            modalAddAutoDial.Tag = selItemIdx;
        }

        private void collectDialTimers()
        {
            dialTimerCombo.Items.Clear();
            foreach (LocalSettings.PredefinedTimerItem t in mPredefTimers.GetCollection())
            {
                dialTimerCombo.Items.Add(t.name);
            }
            foreach (LocalSettings.UserTimerItem t in mUserTimers.GetCollection())
            {
                dialTimerCombo.Items.Add(t.name);
            }
        }

        private void collectAudioMessages()
        {
            dialAudioMessageCombo.Items.Clear();
            // Group names come first, then file paths, in one list; OK tells them apart by looking
            // the chosen text up among the groups.
            foreach (LocalSettings.VoiceFilesData t in mVoiceGroups.GetCollection())
            {
                dialAudioMessageCombo.Items.Add(t.Name);
            }
            foreach (LocalSettings.VoiceFileItem t in mVoiceFiles.GetCollection())
            {
                dialAudioMessageCombo.Items.Add(t.path);
            }
        }

        private void btnDelaySecondsUp(object sender, RoutedEventArgs e)
        {
            setDelaySeconds(1);
        }

        private void btnDelaySecondsDn(object sender, RoutedEventArgs e)
        {
            setDelaySeconds(-1);
        }

        private void setDelaySeconds(Int16 delta)
        {
            // Shift multiplies the step by ten. A result outside 0..30 is ignored, e.g. 25 plus 10
            // leaves 25 shown.
            if (Keyboard.Modifiers == ModifierKeys.Shift) delta *= 10;
            // Text that does not parse as Int16 makes the click a no-op.
            Int16 sec;
            if (!Int16.TryParse(txtPlayDelaySeconds.Text, out sec)) return;
            sec += delta;
            if ((sec > 30) || (sec < 0)) return;
            txtPlayDelaySeconds.Text = sec.ToString();
        }

        private void btnDial_ModalCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private int dialsCalcEvery()
        {
            // Every day returns the single eEveryDay value. Otherwise the flags of the checked
            // days are added, which gives 0 when none is checked, and OK rejects 0.
            return ((radioDialEveryDay.IsChecked == true) ? (int)LocalSettings.AutoPagingItem.Days.eEveryDay : 
                       (((cbSat.IsChecked == true) ? (int)LocalSettings.AutoPagingItem.Days.eSat : 0) + 
                        ((cbSun.IsChecked == true) ? (int)LocalSettings.AutoPagingItem.Days.eSun : 0) + 
                        ((cbMon.IsChecked == true) ? (int)LocalSettings.AutoPagingItem.Days.eMon : 0) + 
                        ((cbTue.IsChecked == true) ? (int)LocalSettings.AutoPagingItem.Days.eTue : 0) + 
                        ((cbWed.IsChecked == true) ? (int)LocalSettings.AutoPagingItem.Days.eWed : 0) + 
                        ((cbThu.IsChecked == true) ? (int)LocalSettings.AutoPagingItem.Days.eThu : 0) + 
                        ((cbFri.IsChecked == true) ? (int)LocalSettings.AutoPagingItem.Days.eFri : 0)));
        }

        private void btnDial_ModalOK_Click(object sender, RoutedEventArgs e)
        {
            int selItemIdx = (int)modalAddAutoDial.Tag;
            // An index past the end of the list turns the edit into an insert.
            if (selItemIdx >= mPagings.GetCollection().Count) selItemIdx = -1;
            // A new item is built each time and stored only at the end, so a failed check leaves
            // the stored entry untouched.
            LocalSettings.AutoPagingItem t = new LocalSettings.AutoPagingItem();
            t.noDial = destLocalSpeaker.IsChecked.Value;
            // A local speaker entry stores an empty number and skips the number check.
            if (t.noDial)
            {
                t.destNumber = "";
            }
            else
            {
                t.destNumber = dialDestNumberTextBox.Text;
                if (t.destNumber.Length == 0)
                {
                    dialErrMsg.Text = "Empty destination phone number.";
                    return;
                }
            }
            if(dialAudioMessageCombo.SelectedItem == null)
            {
                dialErrMsg.Text = "Not selected audio message";
                return;
            }
            string voiceMsg = (string)dialAudioMessageCombo.SelectedItem;
            // Chosen text found among the groups is a group and must hold at least one file; file
            // paths give -1 and pass this check.
            int pgIdx = mVoiceGroups.GetIndex(voiceMsg);
            if ((pgIdx != -1) && (mVoiceGroups.GetCollection()[pgIdx].IsEmpty()))
            {
                dialErrMsg.Text = "In selected group were not added files.";
                return;
            }
            t.voiceMsg = voiceMsg;
            t.timer = dialTimerCombo.Text;
            if ((t.timer == null) || (t.timer.Length == 0))
            {
                dialErrMsg.Text = "Not selected timer";
                return;
            }
            // CalcTimeToDial also fills t.type. It returns TimeSpan.MinValue when the timer name
            // cannot be resolved.
            t.dialTime = LocalSettings.CalcTimeToDial(dialTimerCombo.Text, out t.type, mPredefTimers, mUserTimers);
            if (t.dialTime == TimeSpan.MinValue)
            {
                dialErrMsg.Text = "Can't resolve time to dial from selected timer";
                return;
            }
            t.every = dialsCalcEvery();
            if (t.every == 0)
            {
                dialErrMsg.Text = "Select at least one day when app has to dial";
                return;
            }
            Int16 delaySec;
            if (!Int16.TryParse(txtPlayDelaySeconds.Text, out delaySec))
            {
                dialErrMsg.Text = "Play delay has to be a number of seconds";
                return;
            }
            // Out-of-range delays are corrected in the box rather than rejected: above 30 becomes
            // 30, and below 0 becomes 1.
            if (delaySec > 30)
            {
                delaySec = 30;
                txtPlayDelaySeconds.Text = delaySec.ToString();
            }
            if (delaySec < 0)
            {
                delaySec = 1;
                txtPlayDelaySeconds.Text = delaySec.ToString();
            }
            t.playDelay = delaySec;
            t.skipMe = cbSkipMe.IsChecked.Value;
            // The duplicate and overlap checks run last, after every field of t is set, and both
            // get selItemIdx, which is -1 for a new entry.
            if (mPagings.Contains(t, selItemIdx))
            {
                dialErrMsg.Text = "Item with same phone number and timer has alredy added";
                return;
            }
            TimeSpan tm = TimeSpan.MinValue;
            // A non-null result names the clashing entry, and tm then holds the time shown as when
            // the line is free.
            string intersected = mPagings.IntersectsWithOthers(t, selItemIdx, mVoiceFiles, mVoiceGroups, ref tm);
            if (intersected != null)
            {
                // Only the hours and minutes of tm are used; the date part just lets FormatTime
                // format them.
                DateTime dtm = new DateTime(2017, 1, 1, tm.Hours, tm.Minutes, 0);
                string busyUntil = App.Current.LSettings.Settings.FormatTime(dtm);
                dialErrMsg.Text = string.Format("Line not available up to {0}, used by auto paging #{1}", busyUntil, intersected);
                return;
            }
            if (selItemIdx == -1)
            {
                mPagings.GetCollection().Add(t);
            }
            else
            {
                mPagings.GetCollection()[selItemIdx] = t;
            }
            // Renumbering runs after both an insert and a replace.
            mPagings.updateNumbering();
            DialogResult = true;
            Close();
        }

        private void destLocalSpeaker_Click(object sender, RoutedEventArgs e)
        {
            // When checked, the local speaker box is shown in place of the number box, and the
            // reverse when unchecked.
            dialLocalSpeakerTextBox.Visibility = destLocalSpeaker.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;
            dialDestNumberTextBox.Visibility = destLocalSpeaker.IsChecked.Value ? Visibility.Hidden : Visibility.Visible;
        }
    }
}
