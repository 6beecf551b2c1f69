/*
 * Keeps the application's settings and the day's paging schedule in memory, and stores them as one
 * XML file in a folder under the common application data directory. Each stored section has a
 * Name, a Load and a Save, and that Name is both the element Save writes and the element
 * LocalSettings.Load hands back to it. Prayer times come from PredefinedTimersData.Calculate, and
 * user timers are minute offsets from them. CalcTimeToDial() turns every paging item's timer text
 * into a time of day, then builds a sorted list of DialContextItem objects for what is left of
 * today. VerifyCallStart passes due contexts to the clock window, and each context then pulls its
 * audio through the voice files and groups, which decode MP3 data into temporary WAV files with an
 * external decoder. Many members reach the shared LocalSettings through App.Current.LSettings, so
 * the sections depend on whichever instances it currently holds.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using System.Xml;
using System.Reflection;

using Microsoft.Win32;

using System.Globalization;

using AthanSip.Properties;
using System.Threading;

namespace AthanSip
{
    public class LocalSettings
    {
        static public int VoiceMsgPlayLine = 8;
        /// <summary>
        /// Line id that the DialContextItem constructor assigns to every new context;
        /// DialContextData.GetItemByLineId searches for it.
        /// </summary>
        static public int AutoPagingLine = 1;

        /* ======================================================================================================================================================  */

        public class AppWndStateData : IBaseSettingData
        {
            /// <summary>
            /// Saved window placement. All four sizes start at 0, and IsActual reports false while
            /// Height or Width is still 0, so a missing or zero-sized record can be told apart from
            /// a real one.
            /// </summary>
            public double Top = 0;
            public double Left = 0;
            public double Height = 0;
            public double Width = 0;
            public bool Maximized = false;
            public bool RunWhenComputerStarts = false;
            public bool MinimizeToTray = false;

            public string Name
            {
                get { return "wndState"; }
            }

            /// <summary>
            /// Needs all six attributes. A missing one gives a null attribute whose InnerText
            /// access throws, and LocalSettings.Load catches that and shows its error box. Save
            /// writes whole numbers, so no decimal separator has to be parsed here.
            /// </summary>
            public void Load(XmlNode n)
            {
                Top = Convert.ToDouble(n.Attributes["Top"].InnerText);
                Left = Convert.ToDouble(n.Attributes["Left"].InnerText);
                Height = Convert.ToDouble(n.Attributes["Height"].InnerText);
                Width = Convert.ToDouble(n.Attributes["Width"].InnerText);
                Maximized = Convert.ToBoolean(n.Attributes["Maximized"].InnerText);
                RunWhenComputerStarts = Convert.ToBoolean(n.Attributes["RunWhenComputerStarts"].InnerText);
            }
        
            public XmlElement Save(XmlDocument doc)
            {
                XmlElement myNode = doc.CreateElement(Name);

                // Positions are cast to int, which truncates toward zero: a Left of 120.7 is
                // stored as "120" and -8.4 as "-8", so reloading can move the window by less than
                // one unit.
                myNode.SetAttribute("Top", Convert.ToString((int)Top));
                myNode.SetAttribute("Left", Convert.ToString((int)Left));
                myNode.SetAttribute("Height", Convert.ToString((int)Height));
                myNode.SetAttribute("Width", Convert.ToString((int)Width));
                // Booleans are written as "True" or "False", the text Convert.ToBoolean parses
                // back in Load.
                myNode.SetAttribute("Maximized", Convert.ToString(Maximized));
                myNode.SetAttribute("RunWhenComputerStarts", Convert.ToString(RunWhenComputerStarts));

                return myNode;
            }

            public bool IsActual()
            {
                if (Height == 0 || Width == 0)
                    return false;

                return true;
            }
        };
        /* ======================================================================================================================================================  */

        public class SipAccessData : IBaseSettingData
        {
            /// <summary>
            /// Only Domain, User, DisplName, AuthId, Pass and Proxy go through Save and Load.
            /// regMsg, RememberMe, bIsRegistered and startTime exist only in memory and start at
            /// their defaults on each run.
            /// </summary>
            public string Domain = string.Empty;
            public string User = string.Empty;
            public string DisplName = string.Empty;
            public string AuthId = string.Empty;
            public string Pass = string.Empty;
            public string Proxy = string.Empty;
            public string regMsg = string.Empty;
            public bool RememberMe = false;
            public bool bIsRegistered = false;
            public DateTime startTime;

            public string Name
            {
                get { return "sipAccessData"; }
            }

            public void Load(XmlNode n)
            {
                // These five attributes are required. A missing one throws on the null attribute
                // and aborts the whole settings load through the catch in LocalSettings.Load, and
                // sections already read keep their new values.
                Domain = n.Attributes["Domain"].InnerText;
                User = n.Attributes["User"].InnerText;
                DisplName = n.Attributes["DisplName"].InnerText;
                AuthId = n.Attributes["AuthId"].InnerText;
                Pass = n.Attributes["Pass"].InnerText;

                // try to load Proxy if it's there, otherwise don't bother
                foreach (XmlAttribute a in n.Attributes)
                {
                    // When no Proxy attribute exists, Proxy keeps its current value, which is
                    // empty on a fresh object, so files without the attribute still load.
                    if (a.Name == "Proxy")
                        Proxy = a.InnerText;
                }
            }

            public XmlElement Save(XmlDocument doc)
            {
                XmlElement myNode = doc.CreateElement(Name);

                myNode.SetAttribute("Domain", Domain);
                myNode.SetAttribute("User", User);
                myNode.SetAttribute("DisplName", DisplName);
                myNode.SetAttribute("AuthId", AuthId);
                myNode.SetAttribute("Pass", Pass);
                // Proxy is always written, empty or not, so the next Load finds it through the
                // loop above.
                myNode.SetAttribute("Proxy", Proxy);

                return myNode;
            }

            public string BuildUri()
            {
                // Joins User and Domain with '@' and adds no scheme or port; with an empty User
                // the result starts with '@'.
                return string.Format("{0}@{1}", User, Domain);
            }
        };

        /* ======================================================================================================================================================  */

        public class PredefinedTimerItem : INotifyPropertyChanged
        {
            /// <summary>
            /// Index 0 to 5 from Timers. It picks the display name through getTimerName and, in
            /// Calculate, the slot of the computed array that this item takes.
            /// </summary>
            public int id { get; set; }
            /// <summary>
            /// Base time of day: the computed or loaded prayer time before the user's offset is
            /// applied.
            /// </summary>
            private TimeSpan mTimerTime = new TimeSpan(0, 0, 0);
            /// <summary>
            /// User offset added on top of the base; it is set only in whole minutes through
            /// deltaT.
            /// </summary>
            private TimeSpan mDeltaVal = new TimeSpan(0, 0, 0);

            /// <summary>
            /// delta is in minutes and goes through the deltaT setter, so it is truncated the same
            /// way as later edits.
            /// </summary>
            public PredefinedTimerItem(int i, TimeSpan t, int delta = 0)
            {
                id = i;
                mTimerTime = t;
                deltaT = delta;
            }

            /// <summary>
            /// Copies base time and offset field by field, so later changes to the copy do not
            /// touch the source.
            /// </summary>
            public PredefinedTimerItem(PredefinedTimerItem t)
            {
                id = t.id;
                mTimerTime = t.mTimerTime;
                mDeltaVal = t.mDeltaVal;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public string name
            {
                get {
                    // An id outside 0 to 5 yields "Unknown", so GetTime can then only match that
                    // literal name.
                    return getTimerName(id);
                }
            }

            /// <summary>
            /// These six strings are the keys the rest of the code compares.
            /// PredefinedTimersData.GetTime matches on them, UserTimersData.Contains reserves them,
            /// UserTimerItem.basedOn returns them, and a paging item whose timer text names a
            /// predefined timer resolves through them. Changing one makes saved dials and user
            /// timers that hold the old text stop resolving.
            /// </summary>
            static public string getTimerName(int idx)
            {
                switch (idx)
                {
                    case 0: return "Fajr";
                    case 1: return "Sunrise";
                    case 2: return "Dhuhr";
                    case 3: return "Asr";
                    case 4: return "Maghrib";
                    case 5: return "Isha";
                }
                return "Unknown";
            }

            public string displStr
            {
                get
                {
                    // Only the hours and minutes of dt are shown. The days component of a sum past
                    // midnight is dropped, so 23:50 plus a 20-minute offset shows as the time
                    // 00:10 (12:10 AM in 12-hour mode).
                    TimeSpan t = dt;
                    DateTime dateTime = new DateTime(2016, 1, 1, t.Hours, t.Minutes, 0);
                    // Formatting follows the user's 12- or 24-hour choice and interface culture
                    // through SettingsData.FormatTime.
                    return App.Current.LSettings.Settings.FormatTime(dateTime);
                }
            }
            public string displStrEn
            {
                get
                {
                    TimeSpan t = dt;
                    DateTime dateTime = new DateTime(2016, 1, 1, t.Hours, t.Minutes, 0);
                    // Same as displStr but formatted with FormatTimeEn, which uses the current
                    // thread culture rather than the selected one.
                    return App.Current.LSettings.Settings.FormatTimeEn(dateTime);
                }
            }
            public string serializeStr
            {
                // Serialises only the base time, without the offset, because Save writes the
                // offset in its own attribute. "hh" is the hours component, so 4h53m gives
                // "04:53".
                get { return mTimerTime.ToString(@"hh\:mm"); }
            }

            public TimeSpan dt
            {
                // Effective time: a base of 12:20 with an offset of 5 minutes reads as 12:25, and
                // a negative offset moves it earlier.
                get { return mTimerTime + mDeltaVal; }
                set
                {
                    // Only the base is replaced and the offset is kept, so when Calculate assigns
                    // a fresh computed time the user's adjustment still applies on top of it.
                    mTimerTime = value;
                    NotifyPropertyChanged("displStr");
                }
            }
            public double deltaT
            {
                set
                {
                    // The value is cast to int, truncating toward zero: 2.9 becomes 2 minutes and
                    // -2.9 becomes -2.
                    mDeltaVal = new TimeSpan(0, (int)value, 0);
                    NotifyPropertyChanged("displStr");
                }
                get
                {
                    // The whole offset in minutes, so 90 minutes (stored as 1h30m) reads back as
                    // 90.
                    return mDeltaVal.TotalMinutes;
                }

            }
            private void NotifyPropertyChanged(String propertyName = "")
            {
                // No event is raised while no handler is attached, as during construction.
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /* ======================================================================================================================================================  */

        public class PredefinedTimersData : IBaseSettingData
        {
            /// <summary>
            /// Values equal the positions of the default timers and the ids passed to getTimerName;
            /// Calculate compares an id with eIsha to choose its array slot.
            /// </summary>
            public enum Timers
            {
              eFajr = 0,
              eSunrise= 1,
              eDhuhr = 2,
              eAsr = 3,
              eMaghrib= 4,
              eIsha= 5
            };

       
            /// <summary>
            /// Returns the live list rather than a copy, so UI bindings, Calculate and
            /// FindNextTimer all see and change the same items.
            /// </summary>
            public ObservableCollection<PredefinedTimerItem> GetCollection()
            {
                return m_timersList;
            }
            /// <summary>
            /// Arabic culture whose calendar the constructor switches to UmAlQuraCalendar. Every
            /// Hijri date string and the Ramadan check in Calculate are formatted through it.
            /// </summary>
            private CultureInfo mHijri;

            //------------------------------
            public string country { get; set; }
            public string url    { get; set; }
            /// <summary>
            /// Days added to the date before Hijri conversion; Calculate also passes this value to
            /// getDatePrayerTimes.
            /// </summary>
            public int    hijriAddjustDays = 0;
            /// <summary>
            /// timezone, lat and lng go unchanged to getDatePrayerTimes. Load accepts either a
            /// comma or a dot as the decimal separator for them.
            /// </summary>
            public double timezone = 3;
            public double lat      = 25;
            public double lng      = 46;
            /// <summary>
            /// Passed to setCalcMethod; when it equals PrayTime.Custom, Calculate also applies the
            /// custom Fajr and Isha fields below. asrMethod goes to setAsrMethod.
            /// </summary>
            public int method = 4;
            public int asrMethod = 0;
            public string calcCity = "";

            public bool manualLocation = false;
            public bool manualTZ = false;

            //------------------------------
            private ObservableCollection<PredefinedTimerItem> m_timersList = new ObservableCollection<PredefinedTimerItem>();

            //------------------------------
            // custom parameters
            public bool exceptInRamadan = true;
            /// <summary>
            /// Chooses the custom scheme. true uses a Fajr and an Isha angle (fajrDegrees1,
            /// ishaDegrees1); false uses a Fajr angle with a fixed Isha delay in minutes
            /// (fajrDegrees2, ishaMinutes2).
            /// </summary>
            public bool twilightAngleInDegrees = true;
            /// <summary>
            /// Angles are stored in tenths of a degree: 100 is passed as 10.0 and 185 as 18.5.
            /// </summary>
            public int fajrDegrees1 = 100;
            public int fajrDegrees2 = 100;
            public int ishaDegrees1 = 100;
            /// <summary>
            /// Minutes handed to setIshaMinutes in the non-angle scheme.
            /// </summary>
            public int ishaMinutes2 = 30;
            /// <summary>
            /// Replaces ishaMinutes2 in the ninth Hijri month, but only when exceptInRamadan is set
            /// and the non-angle scheme is active.
            /// </summary>
            public int ishaMinutesRamadan = 120;

            // custom daylight saving parameters
            public bool manualDaylight = false;
            /// <summary>
            /// Hours that Calculate adds to every timer while today falls inside the start and end
            /// period; 0 turns the shift off. parseDaylight sets it to 1 on success and to 0 on
            /// failure.
            /// </summary>
            public int daylightDeltaHours = 0;
            /// <summary>
            /// Period limits are compared by tick count, and Save and Load store them as ticks.
            /// </summary>
            public DateTime daylightStartPeriod;
            public DateTime daylightEndPeriod;

            //-------------------------------------------------------------------
            public PredefinedTimersData()
            {
                // Built per instance here; the copy constructor shares the source's object instead
                // of making a new one.
                mHijri = new CultureInfo("ar-SA");
                mHijri.DateTimeFormat.Calendar = new UmAlQuraCalendar();

                // Defaults are added in Timers order, so each item's id equals its position in the
                // list.
                m_timersList.Add(new PredefinedTimerItem((int)Timers.eFajr,    new TimeSpan(04, 53, 0)));
                m_timersList.Add(new PredefinedTimerItem((int)Timers.eSunrise, new TimeSpan(06, 08, 0)));
                m_timersList.Add(new PredefinedTimerItem((int)Timers.eDhuhr,   new TimeSpan(12, 20, 0)));
                m_timersList.Add(new PredefinedTimerItem((int)Timers.eAsr,     new TimeSpan(15, 46, 0)));
                m_timersList.Add(new PredefinedTimerItem((int)Timers.eMaghrib, new TimeSpan(18, 31, 0)));
                m_timersList.Add(new PredefinedTimerItem((int)Timers.eIsha,    new TimeSpan(20, 01, 0)));
                
                // These repeat the field initialisers. The daylight fields keep their defaults, so
                // no shift applies until parseDaylight or Load sets them.
                country = "Saudi arabia";
                url = "";
                hijriAddjustDays = 0;
                timezone = 3;
                lat = 25;
                lng = 46;
                method = 4;
                asrMethod = 0;
                calcCity = "Riyadh";

                exceptInRamadan      = true;
                twilightAngleInDegrees = true;
                fajrDegrees1 = 100;
                fajrDegrees2 = 100;
                ishaDegrees1 = 100;
                ishaMinutes2 = 30;
                ishaMinutesRamadan = 120;
            }

            /// <summary>
            /// Makes an independent copy: scalar fields are copied and each timer item is
            /// duplicated, but the Hijri culture object is shared with the source.
            /// </summary>
            public PredefinedTimersData(PredefinedTimersData inData)
            {
                country = inData.country;
                url  = inData.url;
                hijriAddjustDays = inData.hijriAddjustDays;
                timezone = inData.timezone;
                lat = inData.lat;
                lng = inData.lng;
                method = inData.method;
                asrMethod = inData.asrMethod;
                calcCity = inData.calcCity;
                manualLocation = inData.manualLocation;
                manualTZ = inData.manualTZ;
                mHijri = inData.mHijri;

            
                foreach (PredefinedTimerItem t in inData.m_timersList)
                   m_timersList.Add(new PredefinedTimerItem(t));

                exceptInRamadan    = inData.exceptInRamadan;
                twilightAngleInDegrees = inData.twilightAngleInDegrees;
                fajrDegrees1  = inData.fajrDegrees1;
                fajrDegrees2  = inData.fajrDegrees2;
                ishaDegrees1  = inData.ishaDegrees1;
                ishaMinutes2  = inData.ishaMinutes2;
                ishaMinutesRamadan = inData.ishaMinutesRamadan;

                manualDaylight = inData.manualDaylight;
                daylightDeltaHours  = inData.daylightDeltaHours;
                daylightStartPeriod = inData.daylightStartPeriod;
                daylightEndPeriod   = inData.daylightEndPeriod;
            }

            public string Name
            {
                get { return "predefTimers"; }
            }

            /// <summary>
            /// Each child element is optional and handled by name, and unknown children are
            /// skipped. Inside a recognised element, every attribute read by indexer is required,
            /// and a missing one throws to LocalSettings.Load.
            /// </summary>
            public void Load(XmlNode n)
            {
                foreach (XmlNode node in n.ChildNodes)
                {
                    if (node.Name == "link")
                    {
                        country  = node.Attributes["country"].InnerText;
                    }
                    else if (node.Name == "calc")
                    {
                        hijriAddjustDays = int.Parse(node.Attributes["adjDays"].InnerText);
                        // A comma is turned into a dot before invariant parsing, so both "3,5" and
                        // "3.5" load as 3.5.
                        timezone = double.Parse(node.Attributes["tz"].InnerText.Replace(',', '.'), CultureInfo.InvariantCulture);
                        lat = double.Parse(node.Attributes["lat"].InnerText.Replace(',', '.'), CultureInfo.InvariantCulture);
                        lng = double.Parse(node.Attributes["lng"].InnerText.Replace(',', '.'), CultureInfo.InvariantCulture);
                        method = int.Parse(node.Attributes["method"].InnerText);
                        asrMethod = int.Parse(node.Attributes["asrMethod"].InnerText);
                        calcCity = node.Attributes["city"].InnerText;
                    }
                    else if (node.Name == "manual")
                    {
                        manualLocation = bool.Parse(node.Attributes["manualLocation"].InnerText);
                        manualTZ = bool.Parse(node.Attributes["manualTZ"].InnerText);
                    }
                    else if (node.Name == "custom")
                    {
                        exceptInRamadan    = bool.Parse(node.Attributes["exceptInRamadan"].InnerText);
                        twilightAngleInDegrees = bool.Parse(node.Attributes["twilightAngleInDegrees"].InnerText);
                        fajrDegrees1  = int.Parse(node.Attributes["fajrDegrees1"].InnerText);
                        fajrDegrees2  = int.Parse(node.Attributes["fajrDegrees2"].InnerText);
                        ishaDegrees1  = int.Parse(node.Attributes["ishaDegrees1"].InnerText);
                        ishaMinutes2  = int.Parse(node.Attributes["ishaMinutes2"].InnerText);
                        ishaMinutesRamadan = int.Parse(node.Attributes["ishaMinutesRamadan"].InnerText);
                    }
                    if (node.Name == "timers")
                    {
                        // The saved list replaces the defaults completely, in file order. An empty
                        // timers element leaves no timers, after which GetTime returns MinValue
                        // for every name.
                        m_timersList.Clear();
                        foreach (XmlNode n2 in node.ChildNodes)
                        {
                          String time = "";
                          int idx = 0;
                          int delta = 0;

                          // Attributes are optional here: idx and delta default to 0. A missing
                          // time leaves an empty string that TimeSpan.Parse rejects, throwing to
                          // LocalSettings.Load.
                          foreach (XmlAttribute a in n2.Attributes)
                          {
                            if (a.Name == "time")
                              time = a.InnerText;
                            else if (a.Name == "idx")
                              idx = int.Parse(a.InnerText);
                            else if (a.Name == "delta")
                                delta = int.Parse(a.InnerText);
                          }

                          // A time of "04:53" parses as 4 hours 53 minutes and becomes the base,
                          // with delta as the minute offset.
                          m_timersList.Add(new PredefinedTimerItem(idx, TimeSpan.Parse(time), delta));
                        }
                    }
                    if (node.Name == "daylight")
                    {
                        manualDaylight       = bool.Parse(node.Attributes["manualDaylight"].InnerText);
                        daylightDeltaHours   = int.Parse(node.Attributes["deltaHours"].InnerText);
                        // Periods are rebuilt from tick counts, matching Save's format exactly.
                        daylightStartPeriod  = new DateTime(long.Parse(node.Attributes["startPeriod"].InnerText));
                        daylightEndPeriod    = new DateTime(long.Parse(node.Attributes["endPeriod"].InnerText));
                    }
                }
            }

            /// <summary>
            /// Writes link, calc, manual, custom, timers and daylight children under one
            /// predefTimers element. Load reads them by name, so their order does not matter.
            /// </summary>
            public XmlElement Save(XmlDocument doc)
            {
                XmlElement myNode = doc.CreateElement(Name);

                XmlElement myLink = doc.CreateElement("link");
                myLink.SetAttribute("country", country);
                myNode.AppendChild(myLink);

                XmlElement myCalc = doc.CreateElement("calc");
                myCalc.SetAttribute("adjDays", hijriAddjustDays.ToString());
                // Invariant culture keeps the dot separator that Load parses.
                myCalc.SetAttribute("tz", timezone.ToString(CultureInfo.InvariantCulture));
                myCalc.SetAttribute("lat", lat.ToString(CultureInfo.InvariantCulture));
                myCalc.SetAttribute("lng", lng.ToString(CultureInfo.InvariantCulture));
                myCalc.SetAttribute("method", method.ToString());
                myCalc.SetAttribute("asrMethod", asrMethod.ToString());
                myCalc.SetAttribute("city", calcCity);
                myNode.AppendChild(myCalc);
                
                XmlElement myManual = doc.CreateElement("manual");
                myManual.SetAttribute("manualLocation", manualLocation.ToString());
                myManual.SetAttribute("manualTZ", manualTZ.ToString());
                myNode.AppendChild(myManual);

                XmlElement myCustom = doc.CreateElement("custom");
                myCustom.SetAttribute("exceptInRamadan", exceptInRamadan.ToString());
                myCustom.SetAttribute("twilightAngleInDegrees", twilightAngleInDegrees   .ToString());
                myCustom.SetAttribute("fajrDegrees1",   fajrDegrees1.ToString());
                myCustom.SetAttribute("fajrDegrees2",   fajrDegrees2.ToString());
                myCustom.SetAttribute("ishaDegrees1",   ishaDegrees1.ToString());
                myCustom.SetAttribute("ishaMinutes2",   ishaMinutes2.ToString());
                myCustom.SetAttribute("ishaMinutesRamadan", ishaMinutesRamadan.ToString());
                myNode.AppendChild(myCustom);

                XmlElement myTimers = doc.CreateElement("timers");
                foreach (PredefinedTimerItem t in m_timersList)
                {
                    XmlElement myTimer = doc.CreateElement("timer");
                    // Base and offset are kept apart; writing dt here would make the offset count
                    // twice once Load adds delta again.
                    myTimer.SetAttribute("time", t.serializeStr);
                    myTimer.SetAttribute("idx", t.id.ToString());
                    // The cast drops any fraction, though deltaT only ever holds whole minutes.
                    int val = (int)t.deltaT;
                    myTimer.SetAttribute("delta", val.ToString());

                    myTimers.AppendChild(myTimer);
                }
                myNode.AppendChild(myTimers);

                XmlElement myDaylight = doc.CreateElement("daylight");
                myDaylight.SetAttribute("manualDaylight", manualDaylight.ToString());
                myDaylight.SetAttribute("deltaHours",     daylightDeltaHours.ToString());
                myDaylight.SetAttribute("startPeriod",    daylightStartPeriod.Ticks.ToString());
                myDaylight.SetAttribute("endPeriod",      daylightEndPeriod.Ticks.ToString());
                myNode.AppendChild(myDaylight);
                
                return myNode;
            }

            /// <summary>
            /// Returns the effective time (base plus offset) of the first timer whose name matches
            /// exactly, case included.
            /// </summary>
            public TimeSpan GetTime(string name)
            {
                foreach (PredefinedTimerItem t in m_timersList)
                {
                    if (name == t.name)
                        return t.dt;
                }
                // MinValue is the not-found marker that CalcTimeToDial and UserTimersData.GetTime
                // test for.
                return TimeSpan.MinValue;
            }
           
            /// <summary>
            /// Formats a Gregorian date as a Hijri string "dd. &lt;month&gt; yyyy", with the month
            /// name taken from resources in Arabic or English rather than from the culture.
            /// </summary>
            public string todayToHijri(DateTime t, bool bIsArabic)
            {
                t = t.AddDays(hijriAddjustDays); // for ajusting to Saudi societies

                // The Hijri month number is read back from the formatted text so that getMonthName
                // can pick the matching resource string.
                int month = int.Parse(t.ToString("MM", mHijri));
                string strMonth = getMonthName(month, bIsArabic, true);
                
                return t.ToString("dd. ", mHijri) + strMonth + " " + t.ToString("yyyy", mHijri);
            }

            public string todayToHijri2(DateTime t)
            {
                t = t.AddDays(hijriAddjustDays); // for ajusting to Saudi societies
                // Numeric form "dd/MM/yyyy" in the Hijri calendar, with the same day adjustment as
                // todayToHijri.
                return t.ToString("dd/MM/yyyy", mHijri);
            }

            /// <summary>
            /// month must be 1 to 12; any other value returns "-undef-". Arabic Hijri names come
            /// from the arHjMontn resources, and the other three combinations come from arGrMonth,
            /// enHjMonth and enGrMonth.
            /// </summary>
            static public string getMonthName(int month, bool bIsArabic, bool bIsHijri)
            {
                string undef = "-undef-";

                // hijri months arabic
                if (bIsArabic && bIsHijri)
                {
                    switch (month)
                    {
                        case 1: return Resources.arHjMontn1;
                        case 2: return Resources.arHjMontn2;
                        case 3: return Resources.arHjMontn3;
                        case 4: return Resources.arHjMontn4;
                        case 5: return Resources.arHjMontn5;
                        case 6: return Resources.arHjMontn6;
                        case 7: return Resources.arHjMontn7;
                        case 8: return Resources.arHjMontn8;
                        case 9: return Resources.arHjMontn9;
                        case 10:return Resources.arHjMontn10;
                        case 11:return Resources.arHjMontn11;
                        case 12:return Resources.arHjMontn12;
                    }
                }
                // greggorian arabic
                if (bIsArabic && !bIsHijri)
                {
                    switch (month)
                    {
                        case 1: return Resources.arGrMonth1;
                        case 2: return Resources.arGrMonth2;
                        case 3: return Resources.arGrMonth3;
                        case 4: return Resources.arGrMonth4;
                        case 5: return Resources.arGrMonth5;
                        case 6: return Resources.arGrMonth6;
                        case 7: return Resources.arGrMonth7;
                        case 8: return Resources.arGrMonth8;
                        case 9: return Resources.arGrMonth9;
                        case 10: return Resources.arGrMonth10;
                        case 11: return Resources.arGrMonth11;
                        case 12: return Resources.arGrMonth12;
                    }
                }
                // hijri months english
                if (!bIsArabic)
                {
                    if (bIsHijri)
                    {
                        switch (month)
                        {
                            case 1: return Resources.enHjMonth1;
                            case 2: return Resources.enHjMonth2;
                            case 3: return Resources.enHjMonth3;
                            case 4: return Resources.enHjMonth4;
                            case 5: return Resources.enHjMonth5;
                            case 6: return Resources.enHjMonth6;
                            case 7: return Resources.enHjMonth7;
                            case 8: return Resources.enHjMonth8;
                            case 9: return Resources.enHjMonth9;
                            case 10: return Resources.enHjMonth10;
                            case 11: return Resources.enHjMonth11;
                            case 12: return Resources.enHjMonth12;
                        }
                    }
                    // greggory english
                    else
                    {
                        switch (month)
                        {
                            case 1: return Resources.enGrMonth1;
                            case 2: return Resources.enGrMonth2;
                            case 3: return Resources.enGrMonth3;
                            case 4: return Resources.enGrMonth4;
                            case 5: return Resources.enGrMonth5;
                            case 6: return Resources.enGrMonth6;
                            case 7: return Resources.enGrMonth7;
                            case 8: return Resources.enGrMonth8;
                            case 9: return Resources.enGrMonth9;
                            case 10: return Resources.enGrMonth10;
                            case 11: return Resources.enGrMonth11;
                            case 12: return Resources.enGrMonth12;
                        }
                    }
                }
                return undef;
            }

            /// <summary>
            /// Returns the timer with the smallest non-negative gap from spanNow, so a timer due at
            /// exactly spanNow counts. If every timer has already passed today, it returns null
            /// rather than wrapping to the first one of the next day.
            /// </summary>
            public PredefinedTimerItem FindNextTimer(TimeSpan spanNow)
            {
                // A one-day bound in minutes; no gap of 1440 or more can be chosen.
                double minTime = 24 * 60;
                PredefinedTimerItem t = null;

                foreach (LocalSettings.PredefinedTimerItem i in m_timersList)
                {
                    // Example: at 13:00, Dhuhr at 12:20 gives -40 and is skipped, while Asr at
                    // 15:46 gives 166 and wins unless a later timer is nearer.
                    double min = (i.dt - spanNow).TotalMinutes;
                    if (min >= 0 && min < minTime)
                    {
                        t = i;
                        minTime = min;
                    }
                }
                return t;
            }
            /// <summary>
            /// Recomputes all timers for the given day. It returns false without touching any timer
            /// when the computed set has a negative time, and it also returns false after any
            /// exception.
            /// </summary>
            public bool Calculate(DateTime today)
            {
                // A new PrayTime is made on each call, so method and angle settings from an
                // earlier call cannot carry over.
                PrayTime prayers = new PrayTime();

                prayers.setCalcMethod(method);
                prayers.setAsrMethod(asrMethod);

                if (method == PrayTime.Custom)
                {
                    if (twilightAngleInDegrees)
                    {
                        // Angle scheme: with fajrDegrees1 = 185 and ishaDegrees1 = 170, the angles
                        // passed are 18.5 and 17.0.
                        prayers.setFajrAngle(fajrDegrees1 / 10.0);
                        prayers.setIshaAngle(ishaDegrees1 / 10.0);
                    }
                    else
                    {
                        prayers.setFajrAngle(fajrDegrees2 / 10.0);
                        prayers.setIshaMinutes(ishaMinutes2);

                        if (exceptInRamadan)
                        {
                            DateTime t = today;
                            t = t.AddDays(hijriAddjustDays); // for ajusting to Saudi societies
                            // The month comes from the adjusted Hijri date, so hijriAddjustDays
                            // also shifts the days on which the Ramadan delay starts and ends.
                            int month = int.Parse(t.ToString("MM", mHijri));
                            
                            if (month == 9) // Ramadan month = 9
                                prayers.setIshaMinutes(ishaMinutesRamadan);
                        }
                    }
                }

                try
                {
                    // hijriAddjustDays is passed as well; the result is indexed below by timer id.
                    TimeSpan[] c = prayers.getDatePrayerTimes(today, lat, lng, timezone, hijriAddjustDays);

                    foreach (TimeSpan ct in c)
                    {
                        if (ct < TimeSpan.Zero) // this can happen in high latitude places during winter
                            return false;
                    }

                    foreach (PredefinedTimerItem t in GetCollection())
                    {
                        // Ids 0 to 4 take slots 0 to 4 and Isha (id 5) takes slot 6, so slot 5 of
                        // the result is never read and the array needs at least seven entries.
                        t.dt = c[t.id == (int)Timers.eIsha ? t.id + 1 : t.id];
                    }

                    // calc daylight saving
                    if (daylightDeltaHours != 0)
                    {
                        // Both bounds are exclusive, so a today whose ticks equal
                        // daylightStartPeriod or daylightEndPeriod gets no shift.
                        if (today.Ticks > daylightStartPeriod.Ticks && today.Ticks < daylightEndPeriod.Ticks)
                        {

                            TimeSpan t = new TimeSpan(daylightDeltaHours, 0, 0);
                            foreach (PredefinedTimerItem tl in GetCollection())
                            {
                                // The shift is added to the freshly assigned base times, so
                                // Calculate must run only once per assignment; calling the shift
                                // step twice would add the hours twice. dt reads the offset too,
                                // which is taken back out so that only the hours are added.
                                tl.dt += t - TimeSpan.FromMinutes(tl.deltaT);
                            }
                        }
                    }
                    return true;
                }
                catch
                {
                    // Any exception, whether from getDatePrayerTimes or from the index mapping,
                    // returns false instead of propagating.
                    return false;
                }
            }
            /// <summary>
            /// Fills the daylight fields for a country from the embedded daylight table. On success
            /// the shift is 1 hour between two days of the current year; on any failure the shift
            /// is switched off.
            /// </summary>
            public void parseDaylight(string country)
            {
                 try
                 {

                     XmlDocument doc = new XmlDocument();
                     doc.LoadXml(Resources.daylight);

                     // The country text is inserted as is between single quotes. A name containing
                     // an apostrophe makes the query invalid, and that exception lands in the
                     // catch below.
                     string formatter = string.Format(@"/daylight/country[@name='{0}']", country);

                     // A country missing from the table gives a null node, and reading its
                     // ChildNodes throws into the catch, which disables the shift.
                     XmlNode node = doc.SelectSingleNode(formatter);
                     string start_day = "";
                     string start_month = "";
                     string start_idx = "";

                     string end_day = "";
                     string end_idx = "";
                     string end_month = "";

                     foreach (XmlNode dlNode in node.ChildNodes)
                     {
                         switch(dlNode.Name)
                         {
                             // start_end_month supplies the start's occurrence index and
                             // end_start_month the end's, while start_month_daylight and
                             // end_month_daylight give the month numbers.
                             case "start_day":           start_day = dlNode.InnerText;
                                                         break;
                             case "start_end_month":     start_idx = dlNode.InnerText;
                                                         break;
                             case "start_month_daylight":start_month = dlNode.InnerText;
                                                         break;

                             case "end_day":             end_day = dlNode.InnerText;
                                                         break;
                             case "end_start_month":     end_idx = dlNode.InnerText;
                                                         break;
                             case "end_month_daylight":  end_month = dlNode.InnerText;
                                                         break;
                         }
                     }

                     // The dates use DateTime.Today.Year, so they are tied to the year in which
                     // this runs.
                     manualDaylight = false;
                     daylightDeltaHours = 1;
                     daylightStartPeriod = calcDaylightFormat(start_day, start_month, start_idx);
                     daylightEndPeriod   = calcDaylightFormat(end_day, end_month, end_idx);
                 }
                 catch (Exception)
                 {
                     // Zero hours makes Calculate skip the shift, and MinValue periods also keep
                     // its range test false.
                     manualDaylight = false;
                     daylightDeltaHours = 0;
                     daylightStartPeriod  = DateTime.MinValue;
                     daylightEndPeriod    = DateTime.MinValue;
                 }
             }

             /// <summary>
             /// start_day is a weekday name or a day number, and start_idx is Start, 2, 3 or End.
             /// It returns midnight of the matching day in month start_month of the current year,
             /// or MinValue when the index text is none of those.
             /// </summary>
             private DateTime calcDaylightFormat(string start_day, string start_month, string start_idx)
             {
                int month = int.Parse(start_month);
                int nthDay = 0;
                DayOfWeek dayOfWeek = DayOfWeek.Sunday;
                bool bIsDayOfWeek = false;
            
                // Only Sunday, Thursday, Friday and Saturday are recognised. Any other text,
                // Monday included, goes to int.Parse, and a non-number throws back to
                // parseDaylight.
                switch (start_day)
                {
                    case "Sunday": dayOfWeek = DayOfWeek.Sunday; bIsDayOfWeek = true; break;
                    case "Thursday": dayOfWeek = DayOfWeek.Thursday; bIsDayOfWeek = true; break;
                    case "Friday": dayOfWeek = DayOfWeek.Friday; bIsDayOfWeek = true; break;
                    case "Saturday": dayOfWeek = DayOfWeek.Saturday; bIsDayOfWeek = true; break;
                    default: nthDay = int.Parse(start_day); break;
                }

                 // A fixed day: start_day "25" returns day 25 of the given month; a day the month
                 // lacks throws back to parseDaylight.
                 if (!bIsDayOfWeek)
                     return new DateTime(DateTime.Today.Year, month, nthDay);

                 // Steps forward from the 1st to the first day of the month with the wanted
                 // weekday.
                 DateTime firstOfMonth = new DateTime(DateTime.Today.Year, month, 1);
                 while (firstOfMonth.DayOfWeek != dayOfWeek)
                    firstOfMonth = firstOfMonth.AddDays(1);

                // Start is the first such weekday, and "2" and "3" add one and two weeks for the
                // second and third.
                if (start_idx == "Start")
                    return firstOfMonth;
         
                if (start_idx == "2")
                {
                    firstOfMonth = firstOfMonth.AddDays(7);
                    return firstOfMonth;
                }
                if (start_idx == "3")
                {
                    firstOfMonth = firstOfMonth.AddDays(14);
                    return firstOfMonth;
                }
                // End keeps adding a week while the result stays in the month. If the first Friday
                // is day 3, a 31-day month returns day 31 and a 30-day month returns day 24. No
                // more than four week steps fit in a month, so the fifth check always returns.
                if (start_idx == "End")
                {
                    for (int i = 0; i < 5; i++)
                    {
                        DateTime check = firstOfMonth.AddDays(7);
                        if (check.Month != month)
                            return firstOfMonth;
                        firstOfMonth = check;
                    }
                }
              // Reached only for an index text other than Start, 2, 3 or End.
              return DateTime.MinValue;
        }

        }
        //  ##############################################################################

        public class UserTimerItem : INotifyPropertyChanged
        {
            /// <summary>
            /// Id of the predefined timer this one follows, 0 to 5 as in Timers.
            /// </summary>
            private int baseAthanTimerIdx;
            /// <summary>
            /// true subtracts deltaMinutes from the base time, false adds it.
            /// </summary>
            private bool bIsBefore;
            private int mDeltaMinutes;
            private string mName;
            //-------------------------------------------------------------------
            public UserTimerItem()
            {
            }
            /// <summary>
            /// Copies all four fields; handlers attached to the source are not carried over.
            /// </summary>
            public UserTimerItem(UserTimerItem t)
            {
                mName = t.mName;
                bIsBefore = t.bIsBefore;
                mDeltaMinutes = t.mDeltaMinutes;
                baseAthanTimerIdx = t.baseAthanTimerIdx;
            }
            public event PropertyChangedEventHandler PropertyChanged;
            //-------------------------------------------------------------------
            public string name
            {
                get { return mName; }
                set
                {
                    mName = value;
                    NotifyPropertyChanged("name");
                }
            }
            public int deltaMinutes
            {
                get { return mDeltaMinutes; }
                set
                {
                    mDeltaMinutes = value;
                    NotifyPropertyChanged("deltaMinutes");
                }
            }
            public string basedOn
            {
                get {
                    // Returns the predefined timer's name, which UserTimersData.GetTime then looks
                    // up; an id outside 0 to 5 gives "Unknown".
                    return PredefinedTimerItem.getTimerName(baseAthanTimerIdx);
                }
            }
            public string position
            {
                get {
                    // Display text only; Save stores the flag itself through isBefore.
                    return bIsBefore ? "Before" : "After";
                }
            }
            /// <summary>
            /// Raises basedOn rather than a field name, since basedOn is the property that shows
            /// the index; setIsBefore raises position the same way.
            /// </summary>
            public void setBaseTimer(int idx)
            {
                baseAthanTimerIdx = idx;
                NotifyPropertyChanged("basedOn");
            }
            public void setIsBefore(bool b)
            {
                bIsBefore = b;
                NotifyPropertyChanged("position");
            }
            public bool isBefore()
            {
                return bIsBefore;
            }
            public int baseTimer()
            {
                return baseAthanTimerIdx;
            }
            //-------------------------------------------------------------------
            private void NotifyPropertyChanged(String propertyName = "")
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        //  ##############################################################################

        public class UserTimersData : IBaseSettingData
        {
            private ObservableCollection<UserTimerItem> m_timersList = 
                new ObservableCollection<UserTimerItem>();

            //-------------------------------------------------------------------
            public ObservableCollection<UserTimerItem> GetCollection()
            {
                return m_timersList;
            }

            /// <summary>
            /// A match on a name held by a different item counts as a duplicate, so an item being
            /// edited does not clash with itself. The names of the six predefined timers, Fajr to
            /// Isha, also count as taken.
            /// </summary>
            public bool Contains(UserTimerItem t)
            {
                foreach (UserTimerItem item in m_timersList)
                {
                    if (t.name == item.name &&
                       (!ReferenceEquals(t, item)))
                        return true;
                }

                for (int i = 0; i < 6; i++)
                {
                    if (t.name == PredefinedTimerItem.getTimerName(i))
                        return true;
                }

                return false;
            }
            //-------------------------------------------------------------------
            public UserTimersData()
            {
            }

            /// <summary>
            /// Deep copy: each item is duplicated, so edits on the copy leave the source list
            /// unchanged.
            /// </summary>
            public UserTimersData(UserTimersData inData)
            {
                foreach (UserTimerItem t in inData.m_timersList)
                {
                    m_timersList.Add(new UserTimerItem(t));
                }
            }
            public string Name
            {
                get { return "userTimers"; }
            }

            /// <summary>
            /// Replaces the list. Each child needs name, before, minutes and base attributes, and a
            /// missing one throws to LocalSettings.Load.
            /// </summary>
            public void Load(XmlNode n)
            {
                m_timersList.Clear();
                foreach (XmlNode t in n.ChildNodes)
                {
                    UserTimerItem u_timer = new UserTimerItem();
                    u_timer.name = t.Attributes["name"].InnerText;
                    u_timer.setIsBefore(bool.Parse(t.Attributes["before"].InnerText)); 
                    u_timer.deltaMinutes=int.Parse(t.Attributes["minutes"].InnerText);
                    u_timer.setBaseTimer(int.Parse(t.Attributes["base"].InnerText));
                    m_timersList.Add(u_timer);
                }
            }

            /// <summary>
            /// Writes one utimer element per item, storing the flag and base id rather than the
            /// display strings.
            /// </summary>
            public XmlElement Save(XmlDocument doc)
            {
                XmlElement myNode = doc.CreateElement(Name);

                foreach (UserTimerItem t in m_timersList)
                {
                    XmlElement myTimer = doc.CreateElement("utimer");
                    myTimer.SetAttribute("name",    t.name);
                    myTimer.SetAttribute("before",  t.isBefore().ToString());
                    myTimer.SetAttribute("minutes", t.deltaMinutes.ToString());
                    myTimer.SetAttribute("base",    t.baseTimer().ToString());
                    myNode.AppendChild(myTimer);
                }

                return myNode;
            }
            //-------------------------------------------------------------------
            public TimeSpan GetTime(string name)
            {
                foreach (UserTimerItem t in m_timersList)
                {
                    if (name == t.name)
                    {
                        // The base comes from the application's current PredefTimers, not from any
                        // PredefinedTimersData passed to CalcTimeToDial, and it includes that
                        // timer's own offset.
                        TimeSpan start = App.Current.LSettings.PredefTimers.GetTime(t.basedOn);
                        // Example: Asr at 15:46 with 10 minutes before gives 15:36; with 10
                        // minutes after it gives 15:56.
                        start += new TimeSpan(0, t.isBefore()?-t.deltaMinutes:t.deltaMinutes, 0);

                        return start;
                    }
                }
                // MinValue when no user timer has this name; CalcTimeToDial then tries the
                // exact-time format.
                return TimeSpan.MinValue;
            }
        }

        //  ##############################################################################

        public class VoiceFileItem : INotifyPropertyChanged
        {
            /// <summary>
            /// path is a file path, relative to the home folder or absolute, or for built-in
            /// messages the derived display name. resource holds the manifest resource name for
            /// built-ins and null otherwise, and GetItem decides by it.
            /// </summary>
            public string path { get; set; }
            public string resource { get; set; }

            /// <summary>
            /// Two-digit position text set by VoiceFilesData, such as "03".
            /// </summary>
            private string mNumb;
            private string mNote;
            private TimeSpan mDuration = new TimeSpan(0, 0, 0);

            // ----------------------------------------
            public VoiceFileItem()
            {
            }
            /// <summary>
            /// Copies through the setters; handlers attached to the source are not carried over.
            /// </summary>
            public VoiceFileItem(VoiceFileItem t)
            {
                path = t.path;
                numb = t.numb;
                note = t.note;
                resource = t.resource;
                duration = t.duration;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public string pathNumb
            {
                get {
                    // Number then path, for example "03 Makkah".
                    return string.Format("{0} {1}", mNumb, path);
                }
            }
            public string durationStr
            {
                get {
                    // Only the Minutes and Seconds components are shown, so a duration of 1h02m05s
                    // shows as "02:05".
                    return string.Format("{0:D2}:{1:D2}", mDuration.Minutes, mDuration.Seconds);
                }
            }
            public TimeSpan duration
            {
                get { return mDuration;}
                set
                {
                    mDuration = value;
                    NotifyPropertyChanged("duration");
                }
            }
            public string numb
            {
                get { return mNumb; }
                set
                {
                    mNumb = value;
                    NotifyPropertyChanged("numb");
                }
            }
            public string note
            {
                get { return mNote; }
                set
                {
                    mNote = value;
                    NotifyPropertyChanged("note");
                }
            }
            private void NotifyPropertyChanged(String propertyName = "")
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        //  ##############################################################################

        public class VoiceFilesData : IBaseSettingData, INotifyPropertyChanged
        {
            private ObservableCollection<VoiceFileItem> m_msgsList = 
                new ObservableCollection<VoiceFileItem>();

            /// <summary>
            /// Element name for the top-level list. Group instances overwrite it with their own
            /// name, which Contains and GetItemByName compare.
            /// </summary>
            private string m_name = "voiceMsgs";
            /// <summary>
            /// For a group, makes DialContextItem play the files in random order without repeats.
            /// </summary>
            private bool m_random = false;

            //-------------------------------------------------------------------
            public ObservableCollection<VoiceFileItem> GetCollection()
            {
                return m_msgsList;
            }

            //-------------------------------------------------------------------
            public VoiceFilesData()
            {
            }

            /// <summary>
            /// Duplicates each item and copies the name and random flag, so the copy can be edited
            /// independently.
            /// </summary>
            public VoiceFilesData(VoiceFilesData inData)
            {
                foreach (VoiceFileItem t in inData.m_msgsList)
                {
                    m_msgsList.Add(new VoiceFileItem(t));
                }
                Name = inData.Name;
                IsRandom = inData.IsRandom;
            }

            /// <summary>
            /// Exact, case-sensitive path match.
            /// </summary>
            public bool Contains(string path)
            {
                foreach (VoiceFileItem t in m_msgsList)
                {
                    if (path == t.path)
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Finds the first item whose path matches and returns GetItem for its index, which may
            /// be a new temporary WAV file; returns "" when nothing matches.
            /// </summary>
            public string GetItem(string fileORresourceName)
            {
                for (int i = 0; i < m_msgsList.Count; i++)
                {
                    if (fileORresourceName == m_msgsList[i].path)
                        return GetItem(i);
                }
                return "";
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Settable: Load sets it from a group element's name attribute, and Save writes it
            /// back as that attribute for groups.
            /// </summary>
            public string Name
            {
                get { return m_name; }
                set
                {
                    m_name = value;
                    NotifyPropertyChanged("Name");
                }
            }

            public bool IsRandom
            {
                get { return m_random; }
                set
                {
                    m_random = value;
                    NotifyPropertyChanged("IsRandom");
                }
            }

            public string TotalFiles()
            {
                // The item count as text, for display.
                return m_msgsList.Count.ToString();
            }

            public TimeSpan CalcTotalDuration()
            {
                // Plain sum of the items' duration fields; built-ins without a known length add
                // zero.
                TimeSpan totalTime = new TimeSpan(0, 0, 0);
                foreach (VoiceFileItem t in m_msgsList)
                {
                    totalTime += t.duration;
                }
                return totalTime;
            }
            public string TotalDuration()
            {
                TimeSpan totalTime = CalcTotalDuration();
                // Shows only the Minutes and Seconds components, so a total of 75 min 10 s reads
                // "15m:10s".
                return string.Format("{0:D2}m:{1:D2}s", totalTime.Minutes, totalTime.Seconds);
            }

            /// <summary>
            /// Extracts an embedded MP3 into a temporary file, decodes it to WAV and returns the
            /// WAV path. That path ends in .tmp, so deleteTmpFile will remove it.
            /// </summary>
            private string CopyResource(string resourceName)
            {
                // GetTempFileName creates an empty .tmp file, which is reused as the decoder's WAV
                // output.
                string tempFileNameWav = System.IO.Path.GetTempFileName();
                // The MP3 copy sits next to it, under the same name plus .mp3.
                string tempFileNameMp3 = tempFileNameWav + ".mp3";

                using (System.IO.Stream input = GetType().Assembly.GetManifestResourceStream(resourceName))
                {
                    using (System.IO.Stream output = File.OpenWrite(tempFileNameMp3))
                    {
                        input.CopyTo(output);
                    }
                }
                convertMp3(tempFileNameMp3, tempFileNameWav);
                // Only the MP3 copy is deleted here; the caller owns the WAV file.
                File.Delete(tempFileNameMp3);

                return tempFileNameWav;
            }

            /// <summary>
            /// Returns a playable WAV path for the item at voiceMsgIdx, or "" when the index is out
            /// of range. Built-ins and MP3 files produce a new temporary file on each call; WAV
            /// files return the stored path, which may still be relative.
            /// </summary>
            public string GetItem(int voiceMsgIdx)
            {
                if (voiceMsgIdx < 0 || voiceMsgIdx >= m_msgsList.Count)
                    return "";
                VoiceFileItem item = m_msgsList[voiceMsgIdx];

                // Resource items are decoded from the assembly even though their path is only a
                // display name.
                if (item.resource != null)
                {
                    return CopyResource(item.resource);
                }

                // .mp3 => convert to wav
                if (item.path.ToLowerInvariant().Contains(".mp3"))
                {
                    // A relative MP3 path is resolved against the home folder before decoding; the
                    // returned temporary path is absolute.
                    string strFullPath =  item.path;
                    App.Current.LSettings.appendHomePath(ref strFullPath);

                    string tempFileNameWav = System.IO.Path.GetTempFileName();
                    convertMp3(strFullPath, tempFileNameWav);
                    return tempFileNameWav;
                }
                 
                // .wav
                return item.path;
            }

            /// <summary>
            /// Duration of the first item with this exact path, or MinValue when there is none.
            /// CalcPlayDuration passes that marker on, so IntersectsWithOthers skips the item.
            /// </summary>
            public TimeSpan GetItemDuration(string path)
            {
                foreach (VoiceFileItem t in m_msgsList)
                {
                    if (t.path == path)
                        return t.duration;
                }
                return TimeSpan.MinValue;
            }
            
            public bool IsEmpty()
            {
                return m_msgsList.Count == 0;
            }

            /// <summary>
            /// Runs the decoder executable kept in the home folder with --decode and both paths in
            /// quotes, with no window and no shell. It blocks the calling thread until the process
            /// exits.
            /// </summary>
            static public void convertMp3(string tmpFileNameMp3, string tmpFileNameWav)
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo
                {
                  CreateNoWindow = true,
                  FileName = (App.Current.LSettings.homePath() + "lame.exe"),
                  UseShellExecute = false,
                  WorkingDirectory = App.Current.LSettings.homePath(),
                  Arguments = string.Format("--decode \"{0}\" \"{1}\"", tmpFileNameMp3, tmpFileNameWav)
                };

                using (Process process = Process.Start(processStartInfo))
                    process.WaitForExit();
            }

            /// <summary>
            /// Deletes only paths containing ".tmp", which are the files CopyResource and GetItem
            /// create, so stored WAV files returned as is stay untouched. The variable is set to
            /// null, so a second call does nothing.
            /// </summary>
            static public void deleteTmpFile(ref string tmpFileNameWav)
            {
                if (tmpFileNameWav != null && tmpFileNameWav.Contains(".tmp"))
                {
                    File.Delete(tmpFileNameWav);
                    tmpFileNameWav = null;
                }
            }

            /// <summary>
            /// Appends an item numbered after the current count: the first gets "01", the twelfth
            /// "12".
            /// </summary>
            public void AddItem(string path, string resource, string note, TimeSpan duration)
            {
                VoiceFileItem t = new VoiceFileItem();
                
                t.path = path;
                t.numb = (m_msgsList.Count+1).ToString("D2");
                t.resource = resource;
                t.note     = note;
                t.duration = duration;
                m_msgsList.Add(t);
            }

            /// <summary>
            /// Removes every item with this path, walking backwards so that RemoveAt does not skip
            /// the next entry; the remaining numbers are left as they were.
            /// </summary>
            public void VoiceMsgRemoved(string voiceMsg)
            {
                for (int i = m_msgsList.Count - 1; i >= 0; i--)
                    if (m_msgsList[i].path == voiceMsg)
                        m_msgsList.RemoveAt(i);
            }

            public void RemoveItem(int idx)
            {
                m_msgsList.RemoveAt(idx);

                // Renumbers only the items from the removed position on: removing index 1 of four
                // items turns the old "03" and "04" into "02" and "03".
                for (int i = m_msgsList.Count - 1; i >= idx; i--)
                {
                    m_msgsList[i].numb = (i+1).ToString("D2");
                }
            }

            /// <summary>
            /// Searches from the end and returns the resource of the last item with this path, or
            /// null when there is no such item or it is a file.
            /// </summary>
            public string GetResourceByPath(string path)
            {
                for (int i = m_msgsList.Count - 1; i >= 0; i--)
                {
                    if (m_msgsList[i].path == path)
                        return m_msgsList[i].resource;
                }
                return null;
            }

            /// <summary>
            /// Adds one item per embedded resource whose name contains ".mp3", in the order the
            /// assembly lists them. LocalSettings.Load calls this before reading the file, so these
            /// items take the first numbers.
            /// </summary>
            public void LoadFromResources()
            {
                string[] files = Assembly.GetExecutingAssembly().GetManifestResourceNames();
                foreach (string src in files)
                {
                    if (src.IndexOf(".mp3") != -1)
                    {
                        // Drops the first 16 characters and the trailing ".mp3" (4 characters),
                        // then turns underscores into spaces. The result is both the item's path
                        // and the key for getResourceDuration.
                        string note = src.Substring(16, src.Length - 16 - 4).Replace('_', ' ');
                        AddItem(note, src, "Pre-Recorded", getResourceDuration(note));
                    }
                }
            }
            /// <summary>
            /// Lengths of the built-ins, keyed by the derived name; "Makkah", for example, gets
            /// 3m22s and shows as "03:22". Any other name gets zero.
            /// </summary>
            private TimeSpan getResourceDuration(string resource)
            {
              switch (resource)
              {
                case "Makkah": return new TimeSpan(0,3, 22); 
                case "Madina": return new TimeSpan(0, 3, 9);
                case "Alaqsa": return new TimeSpan(0, 3, 46);
                case "Entrance of Fajr - Arb"  : return new TimeSpan(0, 0, 9);
                case "Entrance of Fajr - Eng"  : return new TimeSpan(0, 0, 5); 
                case "Entrance of Dhuhr -Arb"  : return new TimeSpan(0, 0, 9);
                case "Entrance of Dhuhr -Eng"  : return new TimeSpan(0, 0, 5); 
                case "Entrance of Asr - Arb"   : return new TimeSpan(0, 0, 9);
                case "Entrance of Asr - Eng"   : return new TimeSpan(0, 0, 5); 
                case "Entrance of Maghrib - Arb": return new TimeSpan(0, 0, 9);
                case "Entrance of Maghrib - Eng": return new TimeSpan(0, 0, 5);
                case "Entrance of Isha - Arb"  : return new TimeSpan(0, 0, 9);
                case "Entrance of Isha - Eng"  : return new TimeSpan(0, 0, 5);
                case "Cashiers will close - Arb": return new TimeSpan(0, 0,12);
                case "Cashiers will close - Eng": return new TimeSpan(0, 0, 8);
                case "Waiting - Arb" : return new TimeSpan(0, 0, 11);
                case "Waiting - Eng" : return new TimeSpan(0, 0, 9);
                case "Closing - Arb" : return new TimeSpan(0, 0, 11);
                case "Closing - Eng" : return new TimeSpan(0, 0, 9);
                case "Tone"          : return new TimeSpan(0, 0, 2);
              }
              return new TimeSpan(0, 0, 0);
            }

            /// <summary>
            /// Reads either the top-level list or one group; only a group element carries name and
            /// rnd. Entries are appended with AddItem, so on the top-level list they are numbered
            /// after the built-ins already added.
            /// </summary>
            public void Load(XmlNode n)
            {
                if (n.Name == "group")
                {
                    Name = n.Attributes["name"].InnerText;
                    IsRandom = bool.Parse(n.Attributes["rnd"].InnerText);
                }
                foreach (XmlNode t in n.ChildNodes)
                {
                  // Each attribute is optional: a missing path or note leaves an empty string and
                  // a missing duration leaves zero. duration is stored in ticks.
                  TimeSpan time = new TimeSpan(0, 0, 0);
                  string path = "";
                  string note = "";

                  foreach (XmlAttribute a in t.Attributes)
                  {
                    if (a.Name == "path")
                      path = a.InnerText;
                    else if (a.Name == "note")
                      note = a.InnerText;
                    else if (a.Name == "duration")
                      time = new TimeSpan(long.Parse(a.InnerText));
                  }
                  // A group entry that names a built-in gets its resource back, so GetItem decodes
                  // it from the assembly; for any other path the result is null and the entry is
                  // treated as a file.
                  string resource = App.Current.LSettings.VoiceFiles.GetResourceByPath(path);
                  AddItem(path, resource, note, time);
                }
            }

            public XmlElement Save(XmlDocument doc)
            {
                // The interface form: a call with one argument binds here and writes the top-level
                // list.
                return Save(doc, null);
            }

            /// <summary>
            /// With no parent it writes the top-level list under Name. With a parent it writes a
            /// group element carrying name and rnd and appends that element to the parent itself.
            /// </summary>
            public XmlElement Save(XmlDocument doc, XmlElement parent = null)
            {
                XmlElement myNode = doc.CreateElement(parent == null ? Name : "group");

                if (parent != null)
                {
                    myNode.SetAttribute("name", Name);
                    myNode.SetAttribute("rnd", IsRandom.ToString());
                }

                foreach (VoiceFileItem t in m_msgsList)
                {
                    // The top-level list leaves built-ins out because LoadFromResources recreates
                    // them at every start; groups keep them, since a group's membership exists
                    // only in the file.
                    if (t.resource == null || parent != null)
                    {
                        XmlElement myVmsg = doc.CreateElement("vmsg");
                        myVmsg.SetAttribute("path", t.path);
                        myVmsg.SetAttribute("note", t.note);
                        myVmsg.SetAttribute("duration",  t.duration.Ticks.ToString());
                        myNode.AppendChild(myVmsg);
                    }
                }

                if (parent != null)
                    parent.AppendChild(myNode);

                return myNode;
            }

            private void NotifyPropertyChanged(String propertyName = "")
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        //  ##############################################################################

        public class VoiceGroupsData : IBaseSettingData
        {
            private ObservableCollection<VoiceFilesData> m_msgsList =
               new ObservableCollection<VoiceFilesData>();

            //-------------------------------------------------------------------
            public ObservableCollection<VoiceFilesData> GetCollection()
            {
                return m_msgsList;
            }

            /// <summary>
            /// True when another instance already uses this group name. The instance compared with
            /// itself does not count, so an edited group keeping its own name passes.
            /// </summary>
            public bool Contains(VoiceFilesData t)
            {
                foreach (VoiceFilesData item in m_msgsList)
                {
                    if (t.Name == item.Name && (!ReferenceEquals(t, item)))
                        return true;
                }
                return false;
            }

            /// <summary>
            /// First group with this exact name, or null; callers read null as "the name is a
            /// single file, not a group".
            /// </summary>
            public VoiceFilesData GetItemByName(string name)
            {
                foreach (VoiceFilesData t in m_msgsList)
                {
                    if (name == t.Name)
                        return t;
                }
                return null;
            }

            public VoiceGroupsData()
            {
            }

            /// <summary>
            /// Deep copy: each group is duplicated together with its items.
            /// </summary>
            public VoiceGroupsData(VoiceGroupsData inData)
            {
                foreach (VoiceFilesData t in inData.m_msgsList)
                {
                    m_msgsList.Add(new VoiceFilesData(t));
                }
            }
            //------------------------------------------------------
            public string GetFile(string voiceMsgGroup, int voiceMsgIdx)
            {
                // For a group name, returns its item at voiceMsgIdx, which may be a new temporary
                // file.
                foreach (VoiceFilesData t in m_msgsList)
                {
                    if (t.Name == voiceMsgGroup)
                       return t.GetItem(voiceMsgIdx);
                }
                // Otherwise the name is taken as a single file from the top-level list, which has
                // only one entry to play: index 0 returns it and any higher index returns "" to
                // mark the end.
                return (voiceMsgIdx == 0)
                     ? App.Current.LSettings.VoiceFiles.GetItem(voiceMsgGroup) : "";
            }
            //------------------------------------------------------
            public int GetIndex(string voiceMsgGroup)
            {
                // Position of the first group with this name, or -1.
                int i = 0;
                foreach (VoiceFilesData t in m_msgsList)
                {
                    if (t.Name == voiceMsgGroup)
                        return i;
                    i++;
                }
                return -1;
            }
            //------------------------------------------------------
            public void VoiceMsgRemoved(string voiceMsg)
            {
                // Removes the file from every group; the groups are not renumbered.
                foreach (VoiceFilesData t in m_msgsList)
                {
                   t.VoiceMsgRemoved(voiceMsg);
                }
            }

            //-------------------------------------------------------------------
            public string Name
            {
                get { return "voiceGroups"; }
            }

            /// <summary>
            /// Replaces all groups, loading each child element as one group with its name and
            /// random flag.
            /// </summary>
            public void Load(XmlNode n)
            {
                m_msgsList.Clear();
                foreach (XmlNode t in n.ChildNodes)
                {
                    VoiceFilesData d = new VoiceFilesData();
                    d.Load(t);
                    m_msgsList.Add(d);
                }
            }

            public XmlElement Save(XmlDocument doc)
            {
                XmlElement myNode = doc.CreateElement(Name);
                foreach (VoiceFilesData t in m_msgsList)
                {
                   // Each group appends itself to myNode inside Save, so the returned element is
                   // not needed here.
                   t.Save(doc, myNode);
                }
                return myNode;
            }
        }

        //  ##############################################################################

        public class AutoPagingItem : INotifyPropertyChanged
        {
            /// <summary>
            /// Bit flags that start from Saturday; a day set is any sum of them, so every = 5 (eSat
            /// + eMon) means Saturday and Monday.
            /// </summary>
            public enum Days
            {
              eSat = 1<<0,
              eSun = 1<<1,
              eMon = 1<<2,
              eTue = 1<<3,
              eWed = 1<<4,
              eThu = 1<<5,
              eFri = 1<<6,
              /// <summary>
              /// 127 is all seven bits set: 1 + 2 + 4 + 8 + 16 + 32 + 64.
              /// </summary>
              eEveryDay = 127
            };
            /// <summary>
            /// Records how the timer text resolved in CalcTimeToDial; eUnknown also makes
            /// canDialToday return false.
            /// </summary>
            public enum TimerType
            {
              eUnknown = 0,
              ePredefined = 1,
              eUserDefined = 2,
              eExactTime = 3,
            }

            protected string mDestNumber;
            protected string mVoiceMsg;
            protected string mTimer;
            /// <summary>
            /// mEvery is the Days bit set. mPlayDelay is copied into the dial context's
            /// playDelaySeconds.
            /// </summary>
            protected int    mEvery;
            protected int    mPlayDelay; 
            protected bool   mSkipMe;
            /// <summary>
            /// Two-digit position set by AutoPagingData.updateNumbering.
            /// </summary>
            protected string mNumb;
            protected bool mNoDial;
            //-------------------------------------------------------------------
            public TimeSpan dialTime;
            public TimerType type = TimerType.eUnknown;

            //-------------------------------------------------------------------
            public AutoPagingItem()
            {
            }
            
            /// <summary>
            /// Copies the stored fields and the computed dialTime through the setters.
            /// </summary>
            public AutoPagingItem(AutoPagingItem t)
            {
                destNumber = t.destNumber;
                dialTime = t.dialTime;
                voiceMsg = t.voiceMsg;
                timer    = t.timer;
                every    = t.every;
                playDelay = t.playDelay; 
                skipMe   = t.skipMe;
                mNumb    = t.mNumb;
                mNoDial  = t.mNoDial;
            }
            
            //-------------------------------------------------------------------
            public event PropertyChangedEventHandler PropertyChanged;
            //-------------------------------------------------------------------
            public string destNumber 
            {
                get { return mDestNumber; }
                set
                {
                    mDestNumber = value;
                    NotifyPropertyChanged("destNumber");
                }
            }

            public string voiceMsg
            {
                get { return mVoiceMsg; }
                set
                {
                    mVoiceMsg = value;
                    NotifyPropertyChanged("voiceMsg");
                }
            }

            public string timer
            {
                get { return mTimer; }
                set
                {
                    mTimer = value;
                    NotifyPropertyChanged("timer");
                }
            }
            public int every
            {
                get { return mEvery; }
                set
                {
                    mEvery = value;
                    // Raises days rather than every, because days is the derived text the list
                    // shows.
                    NotifyPropertyChanged("days");
                }
            }

            public int playDelay
            {
                get { return mPlayDelay; }
                set
                {
                    mPlayDelay = value;
                    NotifyPropertyChanged("playDelay");
                }
            }

            public bool skipMe
            {
                get { return mSkipMe; }
                set
                {
                    mSkipMe = value;
                    NotifyPropertyChanged("skipMe");
                }
            }

            public string numb
            {
                get { return mNumb; }
                set
                {
                    mNumb = value;
                    NotifyPropertyChanged("numb");
                }
            }

            public bool noDial
            {
                get { return mNoDial; }
                set
                {
                    mNoDial = value;
                    NotifyPropertyChanged("noDial");
                }
            }

            public string TimerStr
            {
              get {
                        // Exact-time items show "Timer" in place of their clock text, and
                        // DialContextItem puts the formatted dial time after it.
                        return type != TimerType.eExactTime ? mTimer : "Timer";
              }
            }
            private void NotifyPropertyChanged(String propertyName = "")
            {
                if (this.PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public string days
            {
                get
                {
                    // 127 shows as "Everyday". Other sets list each day in Saturday-first order
                    // with a trailing space, and 0 gives an empty string.
                    if (every == (int)Days.eEveryDay)
                        return "Everyday";
                    string str = "";
                    if ((every & (int)Days.eSat) != 0) str += "Sat ";
                    if ((every & (int)Days.eSun) != 0) str += "Sun ";
                    if ((every & (int)Days.eMon) != 0) str += "Mon ";
                    if ((every & (int)Days.eTue) != 0) str += "Tue ";
                    if ((every & (int)Days.eWed) != 0) str += "Wed ";
                    if ((every & (int)Days.eThu) != 0) str += "Thu ";
                    if ((every & (int)Days.eFri) != 0) str += "Fri ";
                    return str;
                }
            }

            /// <summary>
            /// An item is blocked for the day when any dial context made from it has been skipped.
            /// A context made from an item with skipMe set starts skipped.
            /// </summary>
            public bool canDialToday(DayOfWeek dayNow)
            {
                // Checked first, so a skipped context blocks the item even when its days include
                // today.
                if (App.Current.LSettings.DialContexts.IsSetSkipMe(this))
                     return false;

                if (type == TimerType.eUnknown)
                    return false;

                if (every == (int)Days.eEveryDay)
                    return true;

                int t = 0;
                // DayOfWeek counts from Sunday as 0 but Days starts at Saturday, so each day is
                // mapped explicitly. For example, every = 34 (eSun + eThu) is true on Thursday and
                // false on Friday, and every = 0 is never true.
                switch (dayNow)
                {
                    case DayOfWeek.Sunday: t = (int)Days.eSun; break;
                    case DayOfWeek.Monday: t = (int)Days.eMon; break;
                    case DayOfWeek.Tuesday: t = (int)Days.eTue; break;
                    case DayOfWeek.Wednesday: t = (int)Days.eWed; break;
                    case DayOfWeek.Thursday: t = (int)Days.eThu; break;
                    case DayOfWeek.Friday: t = (int)Days.eFri; break;
                    case DayOfWeek.Saturday: t = (int)Days.eSat; break;
                }
                return (every & t) != 0;
            }
        }
       
        /// <summary>
        /// One scheduled call for today built from an AutoPagingItem. It carries display text for
        /// the list, the connection and playback state used during the call, and the cursor through
        /// the files to play.
        /// </summary>
        public class DialContextItem : INotifyPropertyChanged
        {
            protected string    mStateStr;
            protected string    mToltipStr;
            private string mUpStr;
            private string mDnStr;
            //-------------------------------------------------------------------
            public string timer;
            public string destNumber { get; set; }
            /// <summary>
            /// Name of a single message to play, or "" when voiceMsg names a group.
            /// </summary>
            public string voiceFileToPlay;
            private VoiceFilesData groupToPlay;
            public TimeSpan dialTime;
            public DispatcherTimer mDelayTimer;

            /// <summary>
            /// Seconds copied from the item's playDelay.
            /// </summary>
            public int playDelaySeconds;
            // --------------------------------
            public int lineId;
            /// <summary>
            /// 0 means no call is attached; skipStr and IsCallInProgress test for that.
            /// </summary>
            public int connId;
            public bool isStarted;
            public bool callEstablished;
            /// <summary>
            /// Counts the calls to getNextFileToPlay, starting at 0.
            /// </summary>
            public int voiceMsgIdx;
            public DateTime establishedTime;
            public string filetoPlay;
            //-------------------------------------------------------------------
            public event PropertyChangedEventHandler PropertyChanged;
            
            protected bool mbIsAutoPaging;
            protected bool mbAlredyDone;
            protected bool mbSkipMe;
            protected bool mbNoDial;

            /// <summary>
            /// Link back to the source item, which IsSetSkipMe compares by reference and iconStr
            /// reads.
            /// </summary>
            public AutoPagingItem mParentItem;
            //-------------------------------------------------------------------
            public DialContextItem(AutoPagingItem t, DateTime timeNow, bool isAutoPaging=true)
            {
                mParentItem = t;
              
                dialTime = t.dialTime;
                // A null destination becomes "Local".
                destNumber = t.destNumber == null ? "Local" : t.destNumber;
                timer = t.TimerStr;
                playDelaySeconds = t.playDelay;

                mbNoDial = t.noDial;
                // The item's skipMe flag makes the context start skipped, so VerifyCallStart
                // passes it over and canSkip is Collapsed.
                mbSkipMe = t.skipMe;

                // The message name is first looked up as a group; only when no group has that name
                // is it kept as a single file.
                groupToPlay = App.Current.LSettings.VoiceGroups.GetItemByName(t.voiceMsg);
                voiceFileToPlay = groupToPlay == null ? t.voiceMsg : "";

                //------------------------------------------------------------------------------------
                DateTime dateTime = new DateTime(timeNow.Year, 
                                        timeNow.Month, timeNow.Day, dialTime.Hours, dialTime.Minutes, 0);

                // The dial time is put on today's date only to format it. With the English
                // interface in 12-hour mode, upStr reads like "Timer 07:30 PM" for an exact time
                // or "Asr 03:46 PM" for a predefined one.
                mUpStr = string.Format("{0} {1}", t.TimerStr, App.Current.LSettings.Settings.FormatTime(dateTime));
                mDnStr = string.Format("Dest: '{0}' Audio: '{1}'", destNumber, t.voiceMsg);
                mStateStr = "Ready";
                callEstablished = false;

                mbIsAutoPaging = isAutoPaging;
                mbAlredyDone = false;
                // Every context starts on AutoPagingLine, not yet started and not done.
                lineId = LocalSettings.AutoPagingLine;

                isStarted = false;
            }
            //-------------------------------------------------------------------
            public string iconStr
            {
             get {
                    // User-defined timers get the before/after icon; every other type gets the
                    // plain one.
                    return mParentItem.type != AutoPagingItem.TimerType.eUserDefined 
                              ? "icons/dialItem.png" : "icons/dialItemBeforeAfter.png"; 
                 }
            }
            public string upStr
            {
                get { return mUpStr; }
            }
            public string dnStr
            {
                get { return mDnStr; }
            }
            public string stateStr
            {
                get { return mStateStr; } 
                set
                {
                    // skipStr is raised too, because it has no setter and depends on connId, so a
                    // state change is what refreshes it.
                    mStateStr = value;
                    NotifyPropertyChanged("stateStr");
                    NotifyPropertyChanged("skipStr");
                }
            }
            public string skipStr
            {
                // Shows "Skip" before a call is attached and "Stop" while connId is set.
                get { return connId == 0 ? "Skip" : "Stop"; }
            }
            public Visibility canSkip
            {
                // Hidden once the context is done or skipped.
                get { return mbAlredyDone || mbSkipMe ? Visibility.Collapsed: Visibility.Visible; }
            }

            public bool willPlay()
            {
                // True when a single file name is set or a group was found; an empty group still
                // counts.
                return voiceFileToPlay.Length != 0 || (groupToPlay != null);
            }
            /// <summary>
            /// Marks the context finished and no longer started, so GetCurrentlyPlayingItem stops
            /// returning it.
            /// </summary>
            public void setDone()
            {
                isStarted = false;
                mbAlredyDone = true;
                NotifyPropertyChanged("canSkip");
            }
            
            /// <summary>
            /// Marks the context skipped. VerifyCallStart then ignores it, and canDialToday blocks
            /// its item until CalcTimeToDial clears the contexts.
            /// </summary>
            public void setSkipMe()
            {
                mbSkipMe = true;
                NotifyPropertyChanged("canSkip");
            }
            
            public bool isSetSkipMe()
            {
                return mbSkipMe;
            }

            public bool isNoDial()
            {
                return mbNoDial;
            }
            public string toltipStr
            {
                get { return mToltipStr; }
                set
                {
                    mToltipStr = value;
                    NotifyPropertyChanged("toltipStr");
                }
            }

            /// <summary>
            /// Returns the next file to play, or "" when nothing is left, and advances voiceMsgIdx
            /// on every call.
            /// </summary>
            public string getNextFileToPlay()
            {
                string sfp = "";

                if (groupToPlay == null)
                {
                    // A single message plays once: only the first call (index 0) returns a file.
                    if (voiceMsgIdx == 0)
                    {
                        // Resolved through the top-level list, which may decode it into a
                        // temporary WAV; a name not in the list is used as the path itself.
                        sfp = App.Current.LSettings.VoiceFiles.GetItem(voiceFileToPlay);
                        if (sfp == "") sfp = voiceFileToPlay;
                    }
                }
                else
                {
                    int totalFiles = groupToPlay.GetCollection().Count;
                    // A group of three gives files on calls 0, 1 and 2, then "" on the fourth
                    // call.
                    if (voiceMsgIdx < totalFiles)
                    {
                        int playIdx = calcNextRndIdx(voiceMsgIdx, totalFiles, groupToPlay.IsRandom);
                        sfp = groupToPlay.GetItem(playIdx);
                    }
                }
                // Relative paths get the home folder prepended; temporary and other absolute paths
                // are left as they are.
                if (sfp != "")
                    App.Current.LSettings.appendHomePath(ref sfp);

                voiceMsgIdx++;

                return sfp;
            }

            /// <summary>
            /// Indexes already drawn for this context, so a random group plays each file once.
            /// </summary>
            List<int>  mRndIndexes;

            /// <summary>
            /// Non-random groups play in list order; random ones draw until an unused index comes
            /// up. getNextFileToPlay calls this only while fewer than totalFiles files have been
            /// taken, so an unused index exists on each call.
            /// </summary>
            private int calcNextRndIdx(int curIdx, int totalFiles, bool isRandom)
            {
                if (!isRandom)
                     return curIdx;

                if (mRndIndexes == null)
                    mRndIndexes = new List<int>();

                // A repeated draw just loops again, so generators created close together only cost
                // extra iterations.
                Random rand = new Random();
          
                bool isNewIdx = true;
                while (isNewIdx)
                {
                    int newRndIdx = rand.Next(0, totalFiles);
                    if (!mRndIndexes.Contains(newRndIdx))
                    {
                        mRndIndexes.Add(newRndIdx);
                        return newRndIdx;
                    }
                }
                // Not reached: the loop exits only through the return inside it.
                return 0;
            }
    
            private void NotifyPropertyChanged(String propertyName = "")
            {
                if (this.PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            public bool IsAutoPaging
            {
                // true for every context that DialContextData.Add creates.
                get { return mbIsAutoPaging; }
            }
        }
        //  ##############################################################################

        public class AutoPagingData : IBaseSettingData
        {
            private ObservableCollection<AutoPagingItem> m_msgsList =
                new ObservableCollection<AutoPagingItem>();

            //-------------------------------------------------------------------
            public ObservableCollection<AutoPagingItem> GetCollection()
            {
                // Live list, shared with the UI.
                return m_msgsList;
            }

            //-------------------------------------------------------------------
            public AutoPagingData()
            {
            }

            /// <summary>
            /// Deep copy, one new AutoPagingItem per item.
            /// </summary>
            public AutoPagingData(AutoPagingData inData)
            {
                foreach (AutoPagingItem t in inData.m_msgsList)
                {
                    m_msgsList.Add(new AutoPagingItem(t));
                }
            }

            //-------------------------------------------------------------------
            public string IntersectsWithOthers(AutoPagingItem t, int itemIndex,
                    VoiceFilesData         voiceFiles, 
                    VoiceGroupsData        voiceGroups,
                    ref TimeSpan    foundItemEnd)
            {
                // Returns the number (numb) of the first other item whose play window overlaps t's
                // on a shared day, or null. foundItemEnd receives the end of the last item
                // compared, which is the clashing item's end when one is returned.
                TimeSpan fileDuration = CalcPlayDuration(t, voiceFiles, voiceGroups);
                // No known duration means no file to play, so nothing can clash.
                if (fileDuration == TimeSpan.MinValue)
                    return null; // no file(s) to play

                TimeSpan fileBegin = t.dialTime;
                // The window runs from dialTime to dialTime plus the play length plus the global
                // playDelay in seconds: 12:20 with 3m22s and a delay of 5 gives 12:20:00 to
                // 12:23:27.
                TimeSpan fileEnd = t.dialTime + fileDuration + 
                      new TimeSpan(0, 0, App.Current.LSettings.Settings.playDelay);
                
                int idx = 0;
                foreach (AutoPagingItem item in m_msgsList)
                {
                    // Skips the edited item by position and any item with no day in common. idx++
                    // is evaluated first for every item, so positions stay aligned.
                    if (itemIndex == (idx++) || ((t.every & item.every) == 0))
                        continue;

                    TimeSpan itemDuration = CalcPlayDuration(item, voiceFiles, voiceGroups);
                    if (itemDuration == TimeSpan.MinValue)
                        continue; // no file to play

                    TimeSpan itemBegin = item.dialTime;
                    TimeSpan chkEnd = itemDuration + item.dialTime + 
                                      new TimeSpan(0, 0, App.Current.LSettings.Settings.playDelay);

                    foundItemEnd = chkEnd;
                    // Intervals are closed, so touching ends clash and an item that starts exactly
                    // when t's window ends is reported. The second test catches an item window
                    // that fully contains t's.
                    if ((fileBegin <= itemBegin && itemBegin <= fileEnd) ||
                        (fileBegin <= chkEnd    && chkEnd <= fileEnd))
                        return item.numb;

                    if ((itemBegin <= fileBegin && fileBegin <= chkEnd) ||
                        (itemBegin <= fileEnd    && fileEnd <= chkEnd))
                        return item.numb;
                    
                }
                return null;
            }
            /// <summary>
            /// A group's length is the sum of its files. A single file's length comes from the
            /// top-level list, or MinValue when it is not there.
            /// </summary>
            protected TimeSpan CalcPlayDuration(AutoPagingItem  t, 
                                 VoiceFilesData         voiceFiles, 
                                 VoiceGroupsData        voiceGroups)
            {
               VoiceFilesData group = voiceGroups.GetItemByName(t.voiceMsg);
               return group == null ? voiceFiles.GetItemDuration(t.voiceMsg)
                                    : group.CalcTotalDuration();
            }

            /// <summary>
            /// itemIndex is -1 for a new item, so no position is excluded.
            /// </summary>
            public bool Contains(AutoPagingItem t, int itemIndex = -1)
            {
                int idx = 0;
                foreach (AutoPagingItem item in m_msgsList)
                {
                    // Two items are duplicates when destination, timer and no-dial flag all match,
                    // whatever the message or days. The item at itemIndex, the one being edited,
                    // is left out.
                    if (itemIndex != idx++
                     && t.destNumber == item.destNumber 
                     && t.timer == item.timer 
                     && t.noDial == item.noDial 
                     && (!ReferenceEquals(t, item)))
                        return true;
                }
                return false;
            }
            /// <summary>
            /// Removes every dial that uses this timer text; the numbers are not refreshed here.
            /// </summary>
            public void UserTimerRemoved(string timerName)
            {
                for (int i = m_msgsList.Count - 1; i >= 0; i--)
                    if (m_msgsList[i].timer == timerName)
                        m_msgsList.RemoveAt(i);
            }

            /// <summary>
            /// Removes the dials playing this message and renumbers the rest; VoiceGroupRemoved
            /// does the same for a group name, since both are stored in voiceMsg.
            /// </summary>
            public void VoiceMsgRemoved(string voiceMsg)
            {
                for (int i = m_msgsList.Count - 1; i >= 0; i--)
                    if (m_msgsList[i].voiceMsg == voiceMsg)
                        m_msgsList.RemoveAt(i);

                updateNumbering();
            }
            
            public void VoiceGroupRemoved(string voiceGroup)
            {
                for (int i = m_msgsList.Count - 1; i >= 0; i--)
                    if (m_msgsList[i].voiceMsg == voiceGroup)
                        m_msgsList.RemoveAt(i);

                updateNumbering();
            }

            public void updateNumbering()
            {
                for (int i = m_msgsList.Count - 1; i >= 0; i--)
                {
                    // Position plus one as two digits, so the third item becomes "03".
                    m_msgsList[i].numb = (i + 1).ToString("D2");
                }
            }

            //-------------------------------------------------------------------
            public string Name
            {
                get { return "dials"; }
            }

            /// <summary>
            /// Replaces all dials. Every attribute is optional, and a missing one keeps its
            /// default; an every of 0 means the dial never passes canDialToday. dialTime and type
            /// are not stored and stay unset until CalcTimeToDial runs.
            /// </summary>
            public void Load(XmlNode n)
            {
                m_msgsList.Clear();
                foreach (XmlNode t in n.ChildNodes)
                {
                    AutoPagingItem item = new AutoPagingItem();
                    foreach (XmlAttribute u in t.Attributes)
                    {
                        if (u.Name == "number")
                            item.destNumber = u.InnerText;
                        else if (u.Name == "vmsg")
                            item.voiceMsg = u.InnerText;
                        else if (u.Name == "timer")
                            item.timer = u.InnerText;
                        else if (u.Name == "every")
                            item.every = int.Parse(u.InnerText);
                        else if (u.Name == "delay")
                            item.playDelay = int.Parse(u.InnerText);
                        else if (u.Name == "skip")
                            item.skipMe = bool.Parse(u.InnerText);
                        if (u.Name == "noDial")
                            item.noDial = bool.Parse(u.InnerText);
                    }
                    m_msgsList.Add(item);
                }
                updateNumbering();
            }

            /// <summary>
            /// Stores the timer text, not the computed dialTime, so times are recomputed after each
            /// load.
            /// </summary>
            public XmlElement Save(XmlDocument doc)
            {
                XmlElement myNode = doc.CreateElement(Name);

                foreach (AutoPagingItem t in m_msgsList)
                {
                    XmlElement myDial = doc.CreateElement("dial");
                    myDial.SetAttribute("number", t.destNumber);
                    myDial.SetAttribute("vmsg",   t.voiceMsg);
                    myDial.SetAttribute("timer",  t.timer);
                    myDial.SetAttribute("every",  t.every.ToString());
                    myDial.SetAttribute("delay",  t.playDelay.ToString());
                    myDial.SetAttribute("skip",   t.skipMe.ToString());
                    myDial.SetAttribute("noDial", t.noDial.ToString());

                    myNode.AppendChild(myDial);
                }
                return myNode;
            }

            /// <summary>
            /// Picks the nearest dial allowed today that is at least one minute ahead; dials within
            /// the coming minute are left to VerifyCallStart. Returns null when nothing qualifies.
            /// </summary>
            public AutoPagingItem FindNextTimer(TimeSpan spanNow, DayOfWeek dayNow)
            {
                double minTime = 24 * 60;
                AutoPagingItem t = null;

                foreach (LocalSettings.AutoPagingItem item in m_msgsList)
                {
                    if (!item.canDialToday(dayNow))
                        continue;

                    double min = (item.dialTime - spanNow).TotalMinutes;
                    // Example with spanNow at 12:19: a dial at 12:20 gives 1 and qualifies, while
                    // one at 12:19 gives 0 and is skipped.
                    if (min < 1)
                        continue;

                    if (min < minTime)
                    {
                        t = item;
                        minTime = min;
                    }
                }

                return t;
            }
        }

       //  ---------------------------------------------------------
        public class DialContextData
        {
            /// <summary>
            /// Live list in ascending dialTime order, kept that way by Add.
            /// </summary>
            public ObservableCollection<DialContextItem> GetCollection()
            {
                return m_msgsList;
            }
            private ObservableCollection<DialContextItem> m_msgsList =
                 new ObservableCollection<DialContextItem>();
            //-------------------------------------------------------------------
            public DialContextData()
            {
            }

            public void Clear()
            {
                m_msgsList.Clear();
            }

            /// <summary>
            /// First context with this connection id; passing 0 returns the first context without a
            /// call.
            /// </summary>
            public DialContextItem GetItemByConnId(int connectionId)
            {
                foreach (DialContextItem t in m_msgsList)
                {
                    if (t.connId == connectionId)
                        return t;
                }
                return null;
            }

            /// <summary>
            /// Contexts built by Add all start on AutoPagingLine, so unless lineId is changed this
            /// returns the first one.
            /// </summary>
            public DialContextItem GetItemByLineId(int lineId)
            {
                foreach (DialContextItem t in m_msgsList)
                {
                    if (t.lineId == lineId)
                        return t;
                }
                return null;
            }
            
            /// <summary>
            /// First context whose isStarted is set.
            /// </summary>
            public DialContextItem GetCurrentlyPlayingItem()
            {
                foreach (DialContextItem t in m_msgsList)
                {
                   if (t.isStarted)
                       return t;
                }
                return null;
            }

            /// <summary>
            /// Adds a context for today only if the item resolved and its time has not passed; the
            /// item's days are not checked here.
            /// </summary>
            public void Add(AutoPagingItem baseItem)
            {
                if (baseItem.dialTime == TimeSpan.MinValue)
                    return;

                DateTime timeNow = DateTime.Now;
                // Seconds are dropped, so an item due this minute gives 0 and is still added.
                TimeSpan spanNow = new TimeSpan(timeNow.Hour, timeNow.Minute, 0);

                double min = (baseItem.dialTime - spanNow).TotalMinutes;
                if (min < 0)
                    return;
                // find place to insert
                int idx = 0;
                // Inserts before the first context with an equal or later time: adding 12:20 to
                // [12:00, 12:20, 15:46] puts it at position 1, ahead of the existing 12:20.
                foreach (DialContextItem item in m_msgsList)
                {
                    if (baseItem.dialTime <= item.dialTime)
                        break;
                    idx++;
                }

                m_msgsList.Insert(idx, new LocalSettings.DialContextItem(baseItem, timeNow, true));
            }
            /// <summary>
            /// Hands every non-skipped context due within [0, 1) minutes of spanNow to
            /// StartPhoneCall on the window's dispatcher. The call is queued rather than run
            /// inline.
            /// </summary>
            public void VerifyCallStart(TimeSpan spanNow, ClockWindow parentWnd)
            {
                foreach (DialContextItem t in m_msgsList)
                {
                    if (t.isSetSkipMe())
                        continue;
                    double min = (t.dialTime - spanNow).TotalMinutes;
                    if (min >= 0 && min < 1)
                    {
                        parentWnd.Dispatcher.BeginInvoke(new Action<DialContextItem>(parentWnd.StartPhoneCall), t);
                    }
                }
            }
           
            /// <summary>
            /// True when a context built from this exact item, compared by reference, is skipped.
            /// </summary>
            public bool IsSetSkipMe(AutoPagingItem parentItem)
            {
                foreach (DialContextItem t in m_msgsList)
                {
                    if (t.mParentItem == parentItem && t.isSetSkipMe())
                        return true;
                }
                return false;
            }

            public bool IsCallInProgress()
            {
                // Any context with a connection id counts as a call in progress.
                foreach (DialContextItem t in m_msgsList)
                {
                    if (t.connId != 0)
                        return true;
                }
                return false;
            }
        }

        //  -------------------------------------
        public class SettingsData
        {
            public bool autoStart = false;
            /// <summary>
            /// Value as last loaded or written to the registry; RegisterInStartup compares against
            /// it so that it touches the registry only after a change.
            /// </summary>
            private bool autoStartPrevValue;
            public bool minimizeToTray = false;
            public bool arabicInterface = false;
            
            /// <summary>
            /// Stored in themeMode as an int; 0, the default, is automatic.
            /// </summary>
            public enum ThemeModes
            {
              eAuto  = 0,
              eDay   = 1,
              eNight = 2
            }
            public int  themeMode;

            public string license = string.Empty;
            public bool   timeFormat12h = true;
            /// <summary>
            /// Seconds added to each play window in IntersectsWithOthers.
            /// </summary>
            public int    playDelay = 0;
            public string overrideDest;
            public bool   isFirstStart = true;
            public string playbackDevice;   
            /// <summary>
            /// Stays 50 when the file has no playerVolume attribute.
            /// </summary>
            public int    playerVolume = 50;
            
            //----------------------
            private CultureInfo defCI;
            private CultureInfo arCI;

            public SettingsData()
            {
                // Arabic culture with the Gregorian calendar for clock times; defCI is the US
                // English culture, also Gregorian.
                arCI = new CultureInfo("ar-SA");
                arCI.DateTimeFormat.Calendar = new GregorianCalendar();

                defCI = new CultureInfo("en-US");
                defCI.DateTimeFormat.Calendar = new GregorianCalendar();
            }

            public string Name
            {
                get { return "settings"; }
            }

            /// <summary>
            /// Every attribute is optional and keeps its default when absent; unknown attributes
            /// are ignored.
            /// </summary>
            public void Load(XmlNode n)
            {
                foreach (XmlAttribute t in n.Attributes)
                {
                    if (t.Name == "arabic")
                        arabicInterface = bool.Parse(t.InnerText);
                    else if (t.Name == "autoStart")
                        autoStart = bool.Parse(t.InnerText);
                    else if (t.Name == "themeMode")
                        themeMode =int.Parse(t.InnerText);
                    else if (t.Name == "minimizeToTray")
                        minimizeToTray = bool.Parse(t.InnerText);
                    else if (t.Name == "timeFormat12h")
                        timeFormat12h = bool.Parse(t.InnerText);
                    else if (t.Name == "playDelay")
                        playDelay = int.Parse(t.InnerText);
                    else if (t.Name == "license")
                        license = t.InnerText;
                    else if (t.Name == "overridedest")
                        overrideDest = t.InnerText;
                    else if (t.Name == "isFirstStart")
                        isFirstStart = bool.Parse(t.InnerText);

                    if (t.Name == "playbackDevice")
                        playbackDevice = t.InnerText;
                    if (t.Name == "playerVolume")
                        playerVolume = int.Parse(t.InnerText);
                }
                // Taken after loading, so the loaded value itself never triggers a registry write.
                autoStartPrevValue = autoStart;
            }
        
            public XmlElement Save(XmlDocument doc)
            {
                XmlElement myNode = doc.CreateElement(Name);
                myNode.SetAttribute("arabic",  arabicInterface.ToString());
                myNode.SetAttribute("autoStart",  autoStart.ToString());
                myNode.SetAttribute("themeMode",  themeMode.ToString());
                myNode.SetAttribute("minimizeToTray",  minimizeToTray.ToString());
                myNode.SetAttribute("timeFormat12h",   timeFormat12h.ToString());
                myNode.SetAttribute("playDelay",      playDelay.ToString());
                myNode.SetAttribute("license", license);
                myNode.SetAttribute("overridedest", overrideDest);
                myNode.SetAttribute("isFirstStart", isFirstStart.ToString());

                myNode.SetAttribute("playbackDevice", playbackDevice);
                myNode.SetAttribute("playerVolume",   playerVolume.ToString());

                return myNode;
            }       

            /// <summary>
            /// Adds or removes the application's entry under the current user's Run key, and only
            /// when autoStart differs from the last value seen.
            /// </summary>
            public void RegisterInStartup()
            {
                if (autoStartPrevValue == autoStart)
                    return;
                
                autoStartPrevValue = autoStart;

                using (RegistryKey rkApp = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                {
                    if (autoStart)
                    {
                        // The executing assembly's file path becomes the value.
                        string strPath = Assembly.GetExecutingAssembly().Location;
                        rkApp.SetValue("AthanSip", strPath);
                    }
                    else
                        rkApp.DeleteValue("AthanSip");
                }
            }

            public CultureInfo SelCulture
            {
                get
                {
                    // The Arabic culture for the Arabic interface, otherwise US English.
                    return arabicInterface ? arCI : defCI;
                }
            }

            public bool IsAutoThemeEnabled
            {
                get { return themeMode == (int)ThemeModes.eAuto; }
            }

            public bool IsNightModeEnabled
            {
                get { return themeMode == (int)ThemeModes.eNight; }
            }

            public string FormatTime(DateTime t)
            {
                // In 12-hour mode, 13:05 gives "01:05 PM" in the US English culture; in 24-hour
                // mode it gives "13:05".
                return t.ToString(timeFormat12h ? "hh:mm tt" : "HH:mm", SelCulture);
            }
            public string FormatTimeEn(DateTime t)
            {
                // Same patterns, but formatted with the current thread culture instead of
                // SelCulture.
                return t.ToString(timeFormat12h ? "hh:mm tt" : "HH:mm");
            }
            public string FormatTimeDateEn(DateTime t)
            {
                // Day and month come first, and the '/' is replaced by the current culture's date
                // separator.
                return t.ToString(timeFormat12h ? "dd/MM hh:mm tt" : "dd/MM HH:mm");
            }
        }
        //  --------------------------------------------------
        public class CityItem
        {
            /// <summary>
            /// Coordinates, timezone and daylight are whole numbers; a decimal value fails
            /// int.Parse, and ParseCountryCities then logs the error and returns false.
            /// </summary>
            public string name;
            public int lat;
            public int lng;
            public int timezone;
            public int daylight;

            /// <summary>
            /// Needs a name attribute. The value elements are optional children and stay 0 when
            /// absent.
            /// </summary>
            public void Load(System.Xml.XmlNode n)
            {
                name = n.Attributes["name"].InnerText;
                foreach (XmlNode t in n.ChildNodes)
                {
                    if (t.Name == "latitude")
                        lat = int.Parse(t.InnerText);
                    else if (t.Name == "longitude") 
                        lng = int.Parse(t.InnerText); 
                    else if (t.Name == "timezone")  
                        timezone = int.Parse(t.InnerText);
                    else if (t.Name == "daylight")  
                        daylight = int.Parse(t.InnerText);
                }
            }

            /// <summary>
            /// Writes the same shape Load reads: a name attribute plus latitude, longitude,
            /// timezone and daylight child elements.
            /// </summary>
            public XmlElement Save(XmlDocument doc)
            {
                XmlElement myNode = doc.CreateElement("city");

                myNode.SetAttribute("name", name);

                XmlElement valueNode = doc.CreateElement("latitude");
                valueNode.InnerText = lat.ToString();
                myNode.AppendChild(valueNode);
                
                valueNode = doc.CreateElement("longitude");
                valueNode.InnerText = lng.ToString();
                myNode.AppendChild(valueNode);

                valueNode = doc.CreateElement("timezone");
                valueNode.InnerText = timezone.ToString();
                myNode.AppendChild(valueNode);

                valueNode = doc.CreateElement("daylight");
                valueNode.InnerText = daylight.ToString();
                myNode.AppendChild(valueNode);
                return myNode;
            }
        }
        //--------------------------------
        public interface IBaseSettingData
        {
            /// <summary>
            /// Element name used by Save and matched by LocalSettings.Load to route a child element
            /// back to Load.
            /// </summary>
            string Name { get; }
            void Load(XmlNode n);
            XmlElement Save(XmlDocument doc);
        }


        // ------------------------------------------------------------------------------
        private string m_homePath;
        
        /// <summary>
        /// File and folder names below m_homePath; the accessors below join them to it.
        /// </summary>
        private readonly string m_settingsFileName = "settings.xml";
        private readonly string m_histFileName     = "callHist.xml";
        private readonly string m_countrFolder     = "countries";
        private readonly string m_logsFolder       = "logs";
        private readonly string m_msgFileName      = "imMsgs.xml";
        private readonly string m_phoneCfgFileName = "phoneCfg.ini";
        private readonly string m_homeFolderName   = "AthanSip" ;

        /// <summary>
        /// One instance per section; PredefTimers, UserdefTimers, VoiceFiles, VoiceGroups and
        /// AutoPagings can be replaced through set.
        /// </summary>
        private SipAccessData        m_sipAccessData    = new SipAccessData();
        private AppWndStateData      m_appWndStateData  = new AppWndStateData();

        private PredefinedTimersData m_predefTimersData = new PredefinedTimersData();
        private UserTimersData       m_userTimersData   = new UserTimersData();
        private VoiceFilesData       m_voiceFilesData   = new VoiceFilesData();
        private VoiceGroupsData      m_voiceGroupsData  = new VoiceGroupsData();
        private AutoPagingData       m_autoPagingData   = new AutoPagingData();
        /// <summary>
        /// Not saved; rebuilt from the paging items by CalcTimeToDial().
        /// </summary>
        private DialContextData      m_dialContextData  = new DialContextData();

        private SettingsData         m_settings         = new SettingsData();

        //-------------------------------------------------------------------
        public LocalSettings()
        {
            // The common application data folder plus the application folder, ending in a
            // backslash so file names can be appended directly. Both it and the logs folder are
            // created if missing.
            m_homePath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\" + m_homeFolderName + @"\";
            Directory.CreateDirectory(m_homePath);
            Directory.CreateDirectory(logsFolder());
        }

        public string phoneCfgFile()
        {
            return m_homePath + m_phoneCfgFileName;
        }

        public string settingsXmlFile()
        {
            return m_homePath + m_settingsFileName;
        }
        public string histXmlFile()
        {
            return m_homePath + m_histFileName;
        }
        public string msgXmlFile()
        {
            return m_homePath + m_msgFileName;
        }
        /// <summary>
        /// No trailing separator, unlike homePath.
        /// </summary>
        public string countriesFolder()
        {
            return m_homePath + m_countrFolder;
        }
        public string logsFolder()
        {
            return m_homePath + m_logsFolder;
        }
        public string homePath()
        {
            return m_homePath;
        }
        //-------------------------------------------------------------------
        public SipAccessData SipAccess
        {
            get {
                    return m_sipAccessData; 
                }
        }
        public AppWndStateData AppWndState
        {
            get { 
                    return m_appWndStateData;
                }
        }
        public PredefinedTimersData PredefTimers
        {
            get {
                    return m_predefTimersData; 
                }
        }
        public UserTimersData UserdefTimers
        {
            get {
                    return m_userTimersData; 
                }
        }
        public VoiceFilesData VoiceFiles
        {
            get { 
                    return m_voiceFilesData; 
                }
        }
        public VoiceGroupsData VoiceGroups
        {
            get { 
                    return m_voiceGroupsData; 
                }
        }
        public AutoPagingData AutoPagings
        {
            get { 
                    return m_autoPagingData; 
                }
        }
        public DialContextData DialContexts
        {
            get { 
                    return m_dialContextData; 
                }
        }
        public SettingsData Settings
        {
            get { 
                    return m_settings; 
                }
        }
        //---------------------------------------
        public void set(PredefinedTimersData t)
        {
            // Replaces a section instance. Objects that kept the old one keep seeing it until they
            // look it up again.
            m_predefTimersData = t;
        }
        public void set(UserTimersData t)
        {
            m_userTimersData = t;
        }
        public void set(VoiceFilesData t)
        {
            m_voiceFilesData = t;
        }
        public void set(VoiceGroupsData t)
        {
            m_voiceGroupsData = t;
        }
        public void set(AutoPagingData t)
        {
            m_autoPagingData = t;
        }

        //-------------------------------------------------------------------
        public bool Load()
        {
            // Built-in messages must be loaded before the file, because voice file and group
            // entries look up their resource link by path in this list while loading. They are
            // loaded even when the file is missing, as on a first start.
            m_voiceFilesData.LoadFromResources();

            // A missing file returns false after the built-in messages, with the defaults kept.
            if (!File.Exists(settingsXmlFile()))
                return false;   // app settings file does not exists

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(settingsXmlFile());
                XmlElement allSettings = doc.DocumentElement;

                // Children are matched by name in any order. An unknown element is ignored, and a
                // missing section keeps its current values.
                foreach (XmlNode s in allSettings.ChildNodes)
                {
                    if (s.Name == m_sipAccessData.Name)
                        m_sipAccessData.Load(s);
                    if (s.Name == m_predefTimersData.Name)
                        m_predefTimersData.Load(s);
                    if (s.Name == m_appWndStateData.Name)
                        m_appWndStateData.Load(s);
                    if (s.Name == m_userTimersData.Name)
                        m_userTimersData.Load(s);
                    if (s.Name == m_voiceFilesData.Name)
                        m_voiceFilesData.Load(s);
                    if (s.Name == m_voiceGroupsData.Name)
                        m_voiceGroupsData.Load(s);
                    if (s.Name == m_autoPagingData.Name)
                        m_autoPagingData.Load(s);

                    if (s.Name == m_settings.Name)
                        m_settings.Load(s);

                }
            }
            catch (Exception ex)
            {
                // Any failure shows the message box and returns false; sections loaded before the
                // failure keep what they read.
                string msg = string.Format("Can't load application settings.{0}{1}", Environment.NewLine, ex.Message);
                MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        //-------------------------------------------------------------------
        public bool Save()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // Root element LocalData, with one child per section.
                XmlElement allSettings = doc.CreateElement("LocalData");

                //------------------ 
                allSettings.AppendChild(m_sipAccessData.Save(doc));
                allSettings.AppendChild(m_predefTimersData.Save(doc));
                allSettings.AppendChild(m_appWndStateData.Save(doc));
                allSettings.AppendChild(m_userTimersData.Save(doc));
                allSettings.AppendChild(m_voiceFilesData.Save(doc));
                allSettings.AppendChild(m_voiceGroupsData.Save(doc));
                allSettings.AppendChild(m_autoPagingData.Save(doc));

                allSettings.AppendChild(m_settings.Save(doc));

                doc.AppendChild(allSettings);

                // Overwrites the file; any failure returns false with no message.
                doc.Save(settingsXmlFile());
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        //------------------------------------------------------------------------------
        static public TimeSpan CalcTimeToDial(string timerName, out AutoPagingItem.TimerType type,
                PredefinedTimersData predefTimers,
                UserTimersData userTimers)
        {
            // Resolution order: predefined names first, then user timer names, then an exact clock
            // text.
            TimeSpan dialTime = TimeSpan.MinValue;
            //----------------------------------------------
            dialTime = predefTimers.GetTime(timerName);
            if (dialTime != TimeSpan.MinValue)
            { 
                type = AutoPagingItem.TimerType.ePredefined;
                return dialTime;
            }
            dialTime = userTimers.GetTime(timerName);
            if (dialTime != TimeSpan.MinValue)
            {
                type = AutoPagingItem.TimerType.eUserDefined;
                return dialTime;
            }
            //----------------------------------------------
            try
            {
                type = AutoPagingItem.TimerType.eExactTime;
                // Exact times must match "hh:mmtt" in the invariant culture: "07:30PM" gives
                // 19:30, while "19:30" throws FormatException and ends as eUnknown.
                DateTime exactTime = DateTime.ParseExact(timerName, "hh:mmtt", CultureInfo.InvariantCulture);
                dialTime = new TimeSpan(exactTime.Hour, exactTime.Minute, 0);
            }
            catch (FormatException)
            {
                type = AutoPagingItem.TimerType.eUnknown;
                dialTime = TimeSpan.MinValue;
            }
            //----------------------------------------------
            return dialTime;
        }

        //--------------------
        // Overbild timer section
        public void CalcTimeToDial()
        {
            // Clearing the contexts also drops every skip mark, so items are eligible again unless
            // their own skipMe is set.
            m_dialContextData.Clear();
            // Calculate all paging items
            //----------------------------
            foreach (AutoPagingItem t in m_autoPagingData.GetCollection())
            {
                // Every item gets a fresh dialTime and type from the current timers.
                t.dialTime = CalcTimeToDial(t.timer, out t.type, m_predefTimersData, m_userTimersData);
                // Add keeps only resolved items not yet passed, in time order.
                m_dialContextData.Add(t);
            }
        }

        //---------------------------
        public void removeHomePath(ref string path)
        {
            // Cuts off as many leading characters as the home path has when the path contains it:
            // the home path plus "voice\a.wav" becomes "voice\a.wav".
            if (path.Contains(m_homePath))
            {
                path = path.Substring(m_homePath.Length);
            }
        }
        public void appendHomePath(ref string path)
        {
            // A path with no drive separator ":\" is treated as relative, so "a.wav" becomes the
            // home path plus "a.wav".
            if (!path.Contains(@":\"))
                path = m_homePath + path;
        }

        //----------------
        public bool ParseCountryCities(string filePath, ComboBox comboCities, string defCity)
        {
            // The list is cleared first, so an unknown country leaves it empty.
            comboCities.Items.Clear();
            try
            {
                // filePath is a manifest resource name; a null stream means that country has no
                // table.
                Stream countryXmlStream = GetType().Assembly.GetManifestResourceStream(filePath);

                if (countryXmlStream == null)
                    return false; //  country not supported

                XmlDocument doc = new XmlDocument();
                using (countryXmlStream)
                    doc.Load(countryXmlStream);

                // Each child of the country element is one city.
                XmlNodeList cityNodes = doc.SelectSingleNode("/prayertimes/country").ChildNodes;

                foreach (XmlNode cityItem in cityNodes)
                {
                    CityItem item = new CityItem();
                    item.Load(cityItem);

                    ComboBoxItem cityCombo = new ComboBoxItem();
                    cityCombo.Content = item.name;
                    // The CityItem is kept in Tag, with the name as the shown text.
                    cityCombo.Tag = item;
                    comboCities.Items.Add(cityCombo);

                    // The city equal to defCity is selected; with duplicate names the last one
                    // wins.
                    if (defCity == item.name)
                        comboCities.SelectedItem = cityCombo;
                }
            }
            catch (Exception ex)
            {
                // Errors go to a trace file in the logs folder, named from the month, day and
                // time. The combo may still hold the cities added before the failure.
                string tmpFileName = string.Format(@"{0}\_trace{1}.txt", App.Current.LSettings.logsFolder(), DateTime.Now.ToString("MMdd_Hmmss"));
                File.WriteAllText(tmpFileName, ex.Message + "\n" + ex.StackTrace);
                return false;
            }
            // With no default match, the first city is selected.
            if (comboCities.SelectedItem == null && comboCities.Items.Count != 0)
            {
                comboCities.SelectedItem = comboCities.Items[0];
            }
            
            return true;
        }
    }
}
