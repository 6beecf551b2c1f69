/*
 * Dialog for overriding the location, time zone and daylight saving settings held in a
 * PredefinedTimersData object. The constructor copies the current values into the controls. OK
 * validates each enabled section and writes it back into the same object before closing with
 * DialogResult true. Sections are handled in the order location, time zone, daylight. A failed
 * check returns with its message shown and the dialog still open, while earlier sections have
 * already been written.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AthanSip
{
    /// <summary>
    /// Interaction logic for modalCustomLocationWnd.xaml
    /// </summary>
    public partial class modalCustomLocationWnd : Window
    {
        private LocalSettings.PredefinedTimersData mPredefTimers;
        public modalCustomLocationWnd(Window owner, LocalSettings.PredefinedTimersData predefTimers)
        {
            InitializeComponent();

            this.Owner = owner;
            this.mPredefTimers = predefTimers;

            predefTimers_ManualLocationCheckBox.IsChecked = mPredefTimers.manualLocation;
            // Invariant culture keeps a dot as the separator, so the text parses back the same way
            // on OK.
            predefTimers_ManualLocationLat.Text = mPredefTimers.lat.ToString(System.Globalization.CultureInfo.InvariantCulture);
            predefTimers_ManualLocationLng.Text = mPredefTimers.lng.ToString(System.Globalization.CultureInfo.InvariantCulture);

            predefTimers_ManualTZ.IsChecked = mPredefTimers.manualTZ;
            // This sets a first guess by exact text; the loop below replaces it with a tolerant
            // match.
            predefTimers_ManualTZCombo.SelectedValue = mPredefTimers.timezone.ToString(System.Globalization.CultureInfo.InvariantCulture);
            double tz, diff;
            // Picks the first entry within 0.1 hour of the stored zone, reading a comma as a dot,
            // e.g. a stored 5.5 selects an item shown as "5,5". With no match, the earlier
            // SelectedValue assignment stands.
            foreach (ComboBoxItem item in predefTimers_ManualTZCombo.Items)
            {
                tz = double.Parse(((String)item.Content).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                diff = Math.Abs(tz - mPredefTimers.timezone);
                if (diff <= 0.1)
                {
                    predefTimers_ManualTZCombo.SelectedItem = item;
                    break;
                }
            }


            predefTimers_ManualDaylight.IsChecked = mPredefTimers.manualDaylight;

            // Only +1 and -1 map to list entries; any other stored shift leaves nothing selected.
            if (mPredefTimers.daylightDeltaHours == 1)
            {
                predefTimer_DaylightDelta.SelectedIndex = 0;
            }
            else if (mPredefTimers.daylightDeltaHours == -1)
            {
                predefTimer_DaylightDelta.SelectedIndex = 1;
            }
            else
            {
                predefTimer_DaylightDelta.SelectedIndex = -1;
            }

            // DateTime.MinValue marks an unset date, so the picker is left empty.
            if (mPredefTimers.daylightStartPeriod != DateTime.MinValue)
            {
                daylightPickerFrom.SelectedDate = mPredefTimers.daylightStartPeriod;
            }

            if (mPredefTimers.daylightEndPeriod != DateTime.MinValue)
            {
                daylightPickerTo.SelectedDate = mPredefTimers.daylightEndPeriod;
            }

            DateTime now = DateTime.Today;
            // Both pickers only browse the current year, from 1 January through 31 December.
            daylightPickerFrom.DisplayDateStart = new DateTime(now.Year, 1, 1);
            daylightPickerFrom.DisplayDateEnd = new DateTime(now.Year, 12, DateTime.DaysInMonth(now.Year, 12));
            daylightPickerTo.DisplayDateStart = new DateTime(now.Year, 1, 1);
            daylightPickerTo.DisplayDateEnd = new DateTime(now.Year, 12, DateTime.DaysInMonth(now.Year, 12));


            manualLocationErrMsg.Text = "";
        }

        private void btnPredefTimer_LocationModalOK_Click(object sender, RoutedEventArgs e)
        {
            if (predefTimers_ManualLocationCheckBox.IsChecked == true)
            {
                // Accepts either a comma or a dot as the decimal separator, e.g. "51,5" becomes
                // 51.5. Text that is empty or not a number gets the range message too.
                double lat, lng;
                if (!double.TryParse(predefTimers_ManualLocationLat.Text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lat)
                 || (lat < -90) || (lat > 90))
                {
                    manualLocationErrMsg.Text = "Latitude value has to be in range [-90...90]";
                    return;
                }
                if (!double.TryParse(predefTimers_ManualLocationLng.Text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lng)
                 || (lng < -180) || (lng > 180))
                {
                    manualLocationErrMsg.Text = "Longitude value has to be in range [-180...180]";
                    return;
                }
                // Coordinates are stored only when both pass, so a bad longitude also leaves the
                // previous latitude in place.
                mPredefTimers.lat = lat;
                mPredefTimers.lng = lng;
                mPredefTimers.manualLocation = true;
            }
            else
            {
                // Unchecking keeps the last stored latitude and longitude; only the flag turns
                // off.
                mPredefTimers.manualLocation = false;
            }

            if (predefTimers_ManualTZ.IsChecked == true)
            {
                // With no item selected the text is empty, which fails to parse and gets the range
                // message.
                string tz = Convert.ToString(predefTimers_ManualTZCombo.SelectedValue);
                double tzVal;
                // Bounds are inclusive, e.g. "5,5" is stored as 5.5 while "16" is refused.
                if (!double.TryParse(tz.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out tzVal)
                 || (tzVal < -15) || (tzVal > 15))
                {
                    manualLocationErrMsg.Text = "Time zone value has to be in range [-15...15]";
                    return;
                }
                mPredefTimers.manualTZ = true;
                mPredefTimers.timezone = tzVal;
            }
            else
            {
                mPredefTimers.manualTZ = false;
            }

            if (predefTimers_ManualDaylight.IsChecked == true)
            {
                mPredefTimers.manualDaylight = true;

                // With no shift selected, 0 hours is stored.
                if (predefTimer_DaylightDelta.SelectedIndex == 0)
                {
                    mPredefTimers.daylightDeltaHours = 1;
                }
                else if (predefTimer_DaylightDelta.SelectedIndex == 1)
                {
                    mPredefTimers.daylightDeltaHours = -1;
                }
                else
                {
                    mPredefTimers.daylightDeltaHours = 0;
                }

                DateTime? dtFrom = daylightPickerFrom.SelectedDate;
                DateTime? dtTo = daylightPickerTo.SelectedDate;
                // manualDaylight and the hour shift are already stored at this point, so missing
                // dates leave them changed while the old period is kept.
                if ((!dtFrom.HasValue) || (!dtTo.HasValue))
                {
                    manualLocationErrMsg.Text = "Select begin/end of dayligh saving period.";
                    return;
                }
                mPredefTimers.daylightStartPeriod = dtFrom.Value;
                mPredefTimers.daylightEndPeriod = dtTo.Value;
            }
            else
            {
                mPredefTimers.manualDaylight = false;
            }

            // This is reached only when every enabled section has passed.
            this.DialogResult = true;
            this.Close();
        }

        private void btnPredefTimer_LocationModalCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel writes nothing, but sections stored by an earlier failed OK attempt stay in
            // mPredefTimers.
            this.DialogResult = false;
            this.Close();
        }
    }
}
