/*
 * Checks prayer-time calculation through LocalSettings.PredefinedTimersData. Each test sets a
 * place and a method, calls Calculate for a fixed date, and compares the GetTime results with
 * reference times, with another calculation, or with Maghrib. Further tests cover the
 * daylight-saving period, Hijri dates and the embedded country files.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Xunit;

namespace AthanSip.Tests
{
    public class PrayerTimesTests
    {
        /// <summary>
        /// Uses Riyadh's coordinates and UTC+3 with the given method; tests change lat, lng or
        /// timezone for other places.
        /// </summary>
        private static LocalSettings.PredefinedTimersData Riyadh(int method)
        {
            LocalSettings.PredefinedTimersData pt = new LocalSettings.PredefinedTimersData();
            pt.lat = 24.71; pt.lng = 46.68; pt.timezone = 3; pt.method = method;
            return pt;
        }

        /// <summary>
        /// Minutes from Maghrib to Isha: 90 for the Makkah method outside Ramadan, 120 within it.
        /// </summary>
        private static double IshaAfterMaghrib(LocalSettings.PredefinedTimersData pt)
        {
            return (pt.GetTime("Isha") - pt.GetTime("Maghrib")).TotalMinutes;
        }

        // Reference: Umm al-Qura times for Riyadh (24.71 N, 46.68 E, UTC+3) on 15 January 2024,
        // worked from the standard solar formulas by an independent implementation (adhan-js):
        // Fajr 05:17, Sunrise 06:40, Dhuhr 12:02, Asr 15:05, Maghrib 17:26, Isha 18:56.
        [Fact]
        public void RiyadhMakkahMethodMatchesReferenceWithinTwoMinutes()
        {
            LocalSettings.PredefinedTimersData pt = Riyadh(PrayTime.Makkah);
            Assert.True(pt.Calculate(new DateTime(2024, 1, 15, 10, 0, 0)));
            string[] names = { "Fajr", "Sunrise", "Dhuhr", "Asr", "Maghrib", "Isha" };
            string[] expected = { "05:17", "06:40", "12:02", "15:05", "17:26", "18:56" };
            for (int i = 0; i < names.Length; i++)
            {
                double diff = (pt.GetTime(names[i]) - TimeSpan.Parse(expected[i])).TotalMinutes;
                Assert.True(Math.Abs(diff) <= 2, names[i] + " is off by " + diff + " minutes");
            }
            // The Makkah method has no Isha angle, so Isha is Maghrib plus 90 minutes before each
            // is rounded to the minute, which makes the gap exactly 90.
            Assert.Equal(90, IshaAfterMaghrib(pt));
        }

        [Fact]
        public void MakkahIshaComesTwoHoursAfterMaghribInRamadanAfterTheHijriAdjustment()
        {
            LocalSettings.PredefinedTimersData pt = Riyadh(PrayTime.Makkah);
            pt.Calculate(new DateTime(2024, 3, 20));          // 10 Ramadan 1445
            Assert.Equal(120, IshaAfterMaghrib(pt));
            pt.Calculate(new DateTime(2024, 3, 10));          // 29 Shaban 1445
            Assert.Equal(90, IshaAfterMaghrib(pt));
            // With one day added, 10 March is looked up as 11 March in the Umm al-Qura calendar,
            // which falls in Ramadan, so the gap becomes 120.
            pt.hijriAddjustDays = 1;
            pt.Calculate(new DateTime(2024, 3, 10));
            Assert.Equal(120, IshaAfterMaghrib(pt));
        }

        [Fact]
        public void CustomMethodTakesItsAnglesOrItsIshaMinutes()
        {
            DateTime day = new DateTime(2024, 1, 15);
            LocalSettings.PredefinedTimersData mwl = Riyadh(PrayTime.MWL);
            mwl.Calculate(day);

            LocalSettings.PredefinedTimersData custom = Riyadh(PrayTime.Custom);
            // Degree fields hold tenths: 180 and 170 give MWL's 18° Fajr and 17° Isha, hence the
            // equal times.
            custom.twilightAngleInDegrees = true;
            custom.fajrDegrees1 = 180;
            custom.ishaDegrees1 = 170;
            custom.Calculate(day);
            Assert.Equal(mwl.GetTime("Fajr"), custom.GetTime("Fajr"));
            Assert.Equal(mwl.GetTime("Isha"), custom.GetTime("Isha"));

            // With the flag off, Isha comes a fixed number of minutes after Maghrib. That is 100
            // normally and 130 in Ramadan while exceptInRamadan keeps its default, then 100 again
            // once it is turned off.
            custom.twilightAngleInDegrees = false;
            custom.fajrDegrees2 = 185;
            custom.ishaMinutes2 = 100;
            custom.ishaMinutesRamadan = 130;
            custom.Calculate(day);
            Assert.Equal(100, IshaAfterMaghrib(custom));
            custom.Calculate(new DateTime(2024, 3, 20));
            Assert.Equal(130, IshaAfterMaghrib(custom));
            custom.exceptInRamadan = false;
            custom.Calculate(new DateTime(2024, 3, 20));
            Assert.Equal(100, IshaAfterMaghrib(custom));
        }

        [Fact]
        public void ATimeTheSunNeverReachesLeavesTheTimersAsTheyWere()
        {
            LocalSettings.PredefinedTimersData pt = Riyadh(PrayTime.MWL);
            // At 69.65° N on 21 June the sun never sinks 18° below the horizon, so Fajr cannot be
            // worked out, Calculate returns false, and the earlier Fajr time stays.
            pt.lat = 69.65;                                    // Tromso at midsummer
            pt.lng = 18.96;
            TimeSpan before = pt.GetTime("Fajr");
            Assert.False(pt.Calculate(new DateTime(2024, 6, 21)));
            Assert.Equal(before, pt.GetTime("Fajr"));
        }

        [Fact]
        public void DaylightSavingShiftsTimesByAnHourInsideThePeriodOnlyAndKeepsTheOffsetOnce()
        {
            // July and December of the current year lie inside and outside the period checked
            // here.
            int year = DateTime.Today.Year;
            LocalSettings.PredefinedTimersData pt = Riyadh(PrayTime.Egypt);
            pt.lat = 30.04; pt.lng = 31.24; pt.timezone = 2;
            // Adds a 5-minute shift to Dhuhr for pt only. July then differs from noDst by 60 + 5 =
            // 65 minutes and December by 5, so the shift is added once.
            pt.GetCollection()[2].deltaT = 5;
            pt.parseDaylight("Egypt");
            Assert.Equal(1, pt.daylightDeltaHours);
            // Egypt: from the last Friday of April to the last Thursday of October.
            Assert.Equal(DayOfWeek.Friday, pt.daylightStartPeriod.DayOfWeek);
            Assert.Equal(4, pt.daylightStartPeriod.Month);
            // April's last Friday falls on the 24th to the 30th and October's last Thursday on the
            // 25th to the 31st, so these bounds pick out the last one.
            Assert.True(pt.daylightStartPeriod.Day > 23);
            Assert.Equal(DayOfWeek.Thursday, pt.daylightEndPeriod.DayOfWeek);
            Assert.Equal(10, pt.daylightEndPeriod.Month);
            Assert.True(pt.daylightEndPeriod.Day > 24);

            LocalSettings.PredefinedTimersData noDst = Riyadh(PrayTime.Egypt);
            noDst.lat = 30.04; noDst.lng = 31.24; noDst.timezone = 2;
            foreach (DateTime day in new[] { new DateTime(year, 7, 1), new DateTime(year, 12, 1) })
            {
                pt.Calculate(day);
                noDst.Calculate(day);
                double shift = (pt.GetTime("Dhuhr") - noDst.GetTime("Dhuhr")).TotalMinutes;
                Assert.Equal(day.Month == 7 ? 65 : 5, shift);
            }

            pt.parseDaylight("Atlantis");
            Assert.Equal(0, pt.daylightDeltaHours);
        }

        [Fact]
        public void HijriDateTakesTheAdjustment()
        {
            LocalSettings.PredefinedTimersData pt = new LocalSettings.PredefinedTimersData();
            Assert.Equal("29. Shaban 1445", pt.todayToHijri(new DateTime(2024, 3, 10), false));
            pt.hijriAddjustDays = 1;
            // One added day turns 29 Shaban into 1 Ramadan; the day is written with two digits.
            Assert.Equal("01. Ramadan 1445", pt.todayToHijri(new DateTime(2024, 3, 10), false));
        }

        [Fact]
        public void EachCountryFileLoadsCitiesInRange()
        {
            Assembly app = typeof(LocalSettings).Assembly;
            string[] files = app.GetManifestResourceNames().Where(n => n.StartsWith("AthanSip.countries.")).ToArray();
            // Requiring Saudi_Arabia keeps the loop below from passing on an empty list.
            Assert.Contains("AthanSip.countries.Saudi_Arabia.xml", files);
            foreach (string file in files)
            {
                XmlDocument doc = new XmlDocument();
                using (Stream s = app.GetManifestResourceStream(file))
                {
                    doc.Load(s);
                }
                XmlNodeList cities = doc.SelectSingleNode("/prayertimes/country").ChildNodes;
                Assert.NotEmpty(cities);
                foreach (XmlNode n in cities)
                {
                    LocalSettings.CityItem city = new LocalSettings.CityItem();
                    city.Load(n);
                    // The bounds are 100 times the degree limits of ±90 and ±180; timezones span
                    // UTC−12 to UTC+14.
                    Assert.InRange(city.lat, -9000, 9000);
                    Assert.InRange(city.lng, -18000, 18000);
                    Assert.InRange(city.timezone, -12, 14);
                }
            }
        }
    }
}
