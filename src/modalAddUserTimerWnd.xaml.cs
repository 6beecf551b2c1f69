/*
 * Dialog that edits one user timer, or creates a new one, defined as a number of minutes before or
 * after a predefined base timer. The constructor loads the fields from the given item and keeps
 * the list position in modalAddUserTimer.Tag. The arrow buttons and the position combo rebuild a
 * suggested name from the minutes and the base timer name. On OK the fields are validated and
 * written to the item, which is then stored back into the user timer collection at that position,
 * or appended when the position is past the end.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AthanSip
{
    /// <summary>
    /// Interaction logic for modalAddUserTimerWnd.xaml
    /// </summary>
    public partial class modalAddUserTimerWnd : Window
    {
        private LocalSettings.PredefinedTimersData mPredefTimers;
        private LocalSettings.UserTimersData mUserTimers;
        public modalAddUserTimerWnd(Window owner, LocalSettings.PredefinedTimersData predefTimers, LocalSettings.UserTimersData userTimers, LocalSettings.UserTimerItem t, int selItemIdx)
        {
            InitializeComponent();

            this.Owner = owner;
            this.mPredefTimers = predefTimers;
            this.mUserTimers = userTimers;
            comboBaseAthanName.DataContext = this.mPredefTimers.GetCollection();

            textBoxTimerName.Text = t.name;
            // The base timer value is used directly as the combo index, so the entry at that
            // position in the predefined list is the one shown.
            comboBaseAthanName.SelectedIndex = t.baseTimer();
            comboBaseAthanPos.SelectedIndex = t.isBefore() ? 0 : 1;
            txtDeltaMinutes.Text = t.deltaMinutes.ToString();
            userTimerErrMsg.Text = "";
            modalAddUserTimer.Visibility = System.Windows.Visibility.Visible;

            // This is read back on OK to decide between replacing an entry and appending a new
            // one.
            modalAddUserTimer.Tag = selItemIdx;

            calcTimerName();

        }

        private void btnDeltaMinutesUp(object sender, RoutedEventArgs e)
        {
            setDeltaMinutes(1);
        }

        private void btnDeltaMinutesDn(object sender, RoutedEventArgs e)
        {
            setDeltaMinutes(-1);
        }

        private void setDeltaMinutes(short delta)
        {
            short val = 0;
            try
            {
                // Text that is not a whole number in Int16 range throws, and the field is left
                // unchanged.
                val = Convert.ToInt16(txtDeltaMinutes.Text);
            }
            catch (Exception /*exc*/)
            {
                return;
            }

            // Shift steps by 10, e.g. 25 with Shift+up becomes 35.
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                delta *= 10;
            }

            val += delta;
            // Steps that leave [1, 240] are refused rather than clamped, e.g. 235 with Shift+up
            // stays at 235.
            if ((val > 240) || (val < 1))
            {
                return;
            }
            txtDeltaMinutes.Text = val.ToString();

            calcTimerName();
        }

        private void comboBoxAthanPos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            calcTimerName();
        }

        private void calcTimerName()
        {
            LocalSettings.PredefinedTimerItem baseTimer = (LocalSettings.PredefinedTimerItem)comboBaseAthanName.SelectedItem;
            if (baseTimer == null)
            {
                return;
            }

            if (comboBaseAthanPos.SelectedIndex == 0)
            {
                // Before puts the minutes first and after puts them last, e.g. 15 with base name N
                // gives "15N" before and "N15" after.
                textBoxTimerName.Text = txtDeltaMinutes.Text + baseTimer.name;
            }
            else
            {
                textBoxTimerName.Text = baseTimer.name + txtDeltaMinutes.Text;
            }

        }

        private void btnUserTimer_ModalCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnUserTimer_ModalOK_Click(object sender, RoutedEventArgs e)
        {
            int selItemIdx = (int)modalAddUserTimer.Tag;
            if (selItemIdx >= mUserTimers.GetCollection().Count)
            {
                // Idx is outside user timers collection, so set it to "-1" so new entry is created.
                selItemIdx = -1;
            }
            LocalSettings.UserTimerItem t = (selItemIdx == -1) ? new LocalSettings.UserTimerItem() : mUserTimers.GetCollection()[selItemIdx];

            String oldName = t.name;
            t.name = textBoxTimerName.Text;
            // Each failed check restores the previous name, so an existing item is not left
            // renamed, and keeps the dialog open with a message.
            if (t.name.Length == 0)
            {
                t.name = oldName;
                this.userTimerErrMsg.Text = "Empty timer name.";
                return;
            }
            if (mUserTimers.Contains(t))
            {
                t.name = oldName;
                this.userTimerErrMsg.Text = "Timer with same name already exists.";
                return;
            }
            // The minutes are parsed before anything else on the item changes.
            Int16 deltaMin;
            if (!Int16.TryParse(txtDeltaMinutes.Text, out deltaMin))
            {
                t.name = oldName;
                this.userTimerErrMsg.Text = "Minutes have to be a number in range [1...240].";
                return;
            }

            int baseTimerId = ((LocalSettings.PredefinedTimerItem)this.comboBaseAthanName.SelectedItem).id;
            t.setBaseTimer(baseTimerId);

            string athanPos = ((ComboBoxItem)comboBaseAthanPos.SelectedItem).Tag.ToString();
            // Any tag other than Before, in any letter case, means after.
            bool before = athanPos.Equals("Before", StringComparison.OrdinalIgnoreCase);
            t.setIsBefore(before);

            // Parsed values outside [1, 240] are clamped and shown back in the field, e.g. 300
            // becomes 240 and 0 becomes 1.
            if (deltaMin > 240)
            {
                deltaMin = 240;
                txtDeltaMinutes.Text = deltaMin.ToString();
            }
            if (deltaMin < 1)
            {
                deltaMin = 1;
                txtDeltaMinutes.Text = deltaMin.ToString();
            }
            t.deltaMinutes = deltaMin;

            if (selItemIdx == -1)
            {
                mUserTimers.GetCollection().Add(t);
            }
            else
            {
                mUserTimers.GetCollection()[selItemIdx] = t;
            }

            modalAddUserTimer.Visibility = System.Windows.Visibility.Hidden;
            this.DialogResult = true;
            this.Close();

        }
    }
}
