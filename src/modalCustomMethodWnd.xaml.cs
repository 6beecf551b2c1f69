/*
 * Dialog for the twilight calculation settings of a PredefinedTimersData object. Angles are stored
 * as integer tenths of a degree and shown as combo values in whole or half degrees, so
 * setDegreesVal and getDegreesVal convert between the two forms. OK writes each value straight
 * into the shared object as it goes, and closes with DialogResult true only when every combo has a
 * selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AthanSip
{
    /// <summary>
    /// Interaction logic for modalCustomMethodWnd.xaml
    /// </summary>
    public partial class modalCustomMethodWnd : Window
    {
        private LocalSettings.PredefinedTimersData mPredefTimers;
        public modalCustomMethodWnd(Window owner, LocalSettings.PredefinedTimersData predefTimers)
        {
            InitializeComponent();

            this.Owner = owner;
            this.mPredefTimers = predefTimers;

            predefTimers_twilightAngleInDegreesRadio.IsChecked = mPredefTimers.twilightAngleInDegrees;
            // The two radio buttons start in opposite states.
            predefTimers_twilightAngleTimeDiffRadio.IsChecked = !predefTimers_twilightAngleInDegreesRadio.IsChecked;
            exceptInRamadan.IsChecked = mPredefTimers.exceptInRamadan;

            setDegreesVal(this.fajrDegrees1, mPredefTimers.fajrDegrees1);
            setDegreesVal(this.ishaDegrees1, mPredefTimers.ishaDegrees1);
            setDegreesVal(this.fajrDegrees2, mPredefTimers.fajrDegrees2);
            this.ishaMinutes2.SelectedValue = mPredefTimers.ishaMinutes2.ToString();
            this.ishaMinutesRamadan.SelectedValue = mPredefTimers.ishaMinutesRamadan.ToString();
        }

        void setDegreesVal(ComboBox combo, int val)
        {
            // Any value that is not a multiple of 10 shows as a half degree, e.g. 185 gives
            // "18.5", 183 also gives "18.5", and 180 gives "18".
            String strVal = (val % 10 == 0) ? string.Format("{0}", (val / 10)) : string.Format("{0}.5", (val / 10));
            combo.SelectedValue = strVal;
        }

        void getDegreesVal(ComboBox combo, ref int val)
        {
            // This multiplies by 10 and truncates, e.g. "18.5" becomes 185.
            val = (int)(double.Parse((string)combo.SelectedValue, System.Globalization.CultureInfo.InvariantCulture) * 10);
        }

        private void btnPredefTimer_MethodModalOK_Click(object sender, RoutedEventArgs e)
        {
            // The radio button and checkbox are stored before the combo checks, so an early return
            // leaves them changed, along with any angles already read, while the dialog stays
            // open.
            mPredefTimers.twilightAngleInDegrees = predefTimers_twilightAngleInDegreesRadio.IsChecked.Value;
            mPredefTimers.exceptInRamadan = exceptInRamadan.IsChecked.Value;
            if (fajrDegrees1.SelectedValue == null)
            {
                return;
            }
            getDegreesVal(fajrDegrees1, ref mPredefTimers.fajrDegrees1);
            if (ishaDegrees1.SelectedValue == null)
            {
                return;
            }
            getDegreesVal(ishaDegrees1, ref mPredefTimers.ishaDegrees1);
            if (fajrDegrees2.SelectedValue == null)
            {
                return;
            }
            getDegreesVal(fajrDegrees2, ref mPredefTimers.fajrDegrees2);
            if (ishaMinutes2.SelectedValue == null)
            {
                return;
            }
            // Minutes are whole numbers read straight from the selected value.
            mPredefTimers.ishaMinutes2 = int.Parse((string)this.ishaMinutes2.SelectedValue);
            if (ishaMinutesRamadan.SelectedValue == null)
            {
                return;
            }
            mPredefTimers.ishaMinutesRamadan = int.Parse((string)this.ishaMinutesRamadan.SelectedValue);

            this.DialogResult = true;
            this.Close();
        }

        private void btnPredefTimer_MethodModalCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
