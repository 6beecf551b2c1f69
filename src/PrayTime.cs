using System;
using System.Globalization;

namespace AthanSip
{
    /// <summary>
    /// Prayer times from the sun's position: declination and equation of time for the date give
    /// noon, sunrise and sunset; Fajr and Isha come from twilight angles (or minutes after
    /// Maghrib), Asr from the shadow factor.
    /// </summary>
    public class PrayTime
    {
        // Calculation methods
        public const int Jafari = 0;  // Ithna Ashari
        public const int Karachi = 1; // University of Islamic Sciences, Karachi
        public const int ISNA = 2;    // Islamic Society of North America
        public const int MWL = 3;     // Muslim World League
        public const int Makkah = 4;  // Umm al-Qura, Makkah
        public const int Egypt = 5;   // Egyptian General Authority of Survey
        public const int Tehran = 6;  // Institute of Geophysics, University of Tehran
        public const int Custom = 7;

        // Per method: Fajr angle, Maghrib angle (0: at sunset), Isha angle, Isha minutes after
        // Maghrib (used when the Isha angle is 0).
        private static readonly double[,] mMethodParams =
        {
            { 16,   4,   14, 0 },
            { 18,   0,   18, 0 },
            { 15,   0,   15, 0 },
            { 18,   0,   17, 0 },
            { 18.5, 0,   0,  90 },
            { 19.5, 0,   17.5, 0 },
            { 17.7, 4.5, 14, 0 },
            { 18,   0,   17, 0 },
        };

        private int mMethod = MWL;
        private int mAsrFactor = 1;
        private double mFajrAngle = 18;
        private double mIshaAngle = 17;
        private double mIshaMinutes = 0;

        private double mLat;
        private double mJDate;

        //-------------------------------------------------------------------
        public void setCalcMethod(int method)
        {
            mMethod = method;
            if (method != Custom)
            {
                mFajrAngle = mMethodParams[method, 0];
                mIshaAngle = mMethodParams[method, 2];
                mIshaMinutes = mMethodParams[method, 3];
            }
        }

        /// <summary>
        /// 0 Shafii (shadow factor 1), 1 Hanafi (shadow factor 2).
        /// </summary>
        public void setAsrMethod(int method)
        {
            mAsrFactor = method + 1;
        }

        public void setFajrAngle(double angle)
        {
            mFajrAngle = angle;
        }

        public void setIshaAngle(double angle)
        {
            mIshaAngle = angle;
            mIshaMinutes = 0;
        }

        public void setIshaMinutes(int minutes)
        {
            mIshaAngle = 0;
            mIshaMinutes = minutes;
        }

        /// <summary>
        /// Fajr, Sunrise, Dhuhr, Asr, Maghrib, Sunset, Isha. A time that can't occur that day (the
        /// sun never reaches the angle) is negative. The Hijri adjustment decides Ramadan, when
        /// the Makkah method's Isha comes 120 minutes after Maghrib.
        /// </summary>
        public TimeSpan[] getDatePrayerTimes(DateTime date, double lat, double lng, double timezone, int hijriAdjustDays)
        {
            mLat = lat;
            mJDate = julianDate(date.Year, date.Month, date.Day) - lng / (15.0 * 24.0);

            double ishaMinutes = mIshaMinutes;
            if (mMethod == Makkah && new UmAlQuraCalendar().GetMonth(date.AddDays(hijriAdjustDays)) == 9)
            {
                ishaMinutes = 120;
            }

            // The times are worked out twice: the second pass takes the sun's position at the
            // time of the first.
            double[] times = { 5, 6, 12, 13, 18, 18, 18 };
            for (int pass = 0; pass < 2; pass++)
            {
                double[] f = new double[7];
                for (int i = 0; i < 7; i++)
                {
                    f[i] = times[i] / 24.0;
                }
                times[0] = sunAngleTime(mFajrAngle, f[0], true);
                times[1] = sunAngleTime(0.833, f[1], true);
                times[2] = midDay(f[2]);
                times[3] = asrTime(mAsrFactor, f[3]);
                times[5] = sunAngleTime(0.833, f[5], false);
                times[4] = mMethodParams[mMethod, 1] == 0 ? times[5] : sunAngleTime(mMethodParams[mMethod, 1], f[4], false);
                times[6] = mIshaAngle == 0 ? times[4] + ishaMinutes / 60.0 : sunAngleTime(mIshaAngle, f[6], false);
            }

            TimeSpan[] result = new TimeSpan[7];
            for (int i = 0; i < 7; i++)
            {
                double t = times[i] + timezone - lng / 15.0;
                result[i] = double.IsNaN(t) ? TimeSpan.FromMinutes(-1)
                                            : TimeSpan.FromMinutes(Math.Round(fixHour(t) * 60.0) % (24 * 60));
            }
            return result;
        }

        //-------------------------------------------------------------------
        private static double julianDate(int year, int month, int day)
        {
            if (month <= 2)
            {
                year -= 1;
                month += 12;
            }
            double a = Math.Floor(year / 100.0);
            double b = 2 - a + Math.Floor(a / 4.0);
            return Math.Floor(365.25 * (year + 4716)) + Math.Floor(30.6001 * (month + 1)) + day + b - 1524.5;
        }

        /// <summary>
        /// The sun's declination (degrees) and the equation of time (hours) at a Julian date.
        /// </summary>
        private static void sunPosition(double jd, out double declination, out double equation)
        {
            double d = jd - 2451545.0;
            double g = fixAngle(357.529 + 0.98560028 * d);
            double q = fixAngle(280.459 + 0.98564736 * d);
            double l = fixAngle(q + 1.915 * dSin(g) + 0.020 * dSin(2 * g));
            double e = 23.439 - 0.00000036 * d;

            double ra = dArcTan2(dCos(e) * dSin(l), dCos(l)) / 15.0;
            declination = dArcSin(dSin(e) * dSin(l));
            equation = q / 15.0 - fixHour(ra);
        }

        private double midDay(double dayFraction)
        {
            double decl, eqt;
            sunPosition(mJDate + dayFraction, out decl, out eqt);
            return fixHour(12 - eqt);
        }

        /// <summary>
        /// The time the sun stands the angle below the horizon, before noon or after it; NaN
        /// when it never does.
        /// </summary>
        private double sunAngleTime(double angle, double dayFraction, bool beforeNoon)
        {
            double decl, eqt;
            sunPosition(mJDate + dayFraction, out decl, out eqt);
            double noon = fixHour(12 - eqt);
            double cosH = (-dSin(angle) - dSin(decl) * dSin(mLat)) / (dCos(decl) * dCos(mLat));
            double t = dArcCos(cosH) / 15.0;
            return noon + (beforeNoon ? -t : t);
        }

        private double asrTime(int factor, double dayFraction)
        {
            double decl, eqt;
            sunPosition(mJDate + dayFraction, out decl, out eqt);
            double angle = -dArcCot(factor + dTan(Math.Abs(mLat - decl)));
            return sunAngleTime(angle, dayFraction, false);
        }

        //-------------------------------------------------------------------
        private static double dSin(double d) { return Math.Sin(d * Math.PI / 180.0); }
        private static double dCos(double d) { return Math.Cos(d * Math.PI / 180.0); }
        private static double dTan(double d) { return Math.Tan(d * Math.PI / 180.0); }
        private static double dArcSin(double x) { return Math.Asin(x) * 180.0 / Math.PI; }
        private static double dArcCos(double x) { return Math.Acos(x) * 180.0 / Math.PI; }
        private static double dArcTan2(double y, double x) { return Math.Atan2(y, x) * 180.0 / Math.PI; }
        private static double dArcCot(double x) { return Math.Atan(1.0 / x) * 180.0 / Math.PI; }

        private static double fixAngle(double a)
        {
            a = a - 360.0 * Math.Floor(a / 360.0);
            return a < 0 ? a + 360.0 : a;
        }

        private static double fixHour(double h)
        {
            h = h - 24.0 * Math.Floor(h / 24.0);
            return h < 0 ? h + 24.0 : h;
        }
    }
}
