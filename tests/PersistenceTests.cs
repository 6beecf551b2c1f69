/*
 * Checks that LocalSettings sections keep their values through XML. Each section writes its
 * element under a LocalData root, the document is turned into text and parsed again, and a fresh
 * section of the same type loads its node back. Field values are then compared, several at once
 * joined by '|'.
 */
using System;
using System.Xml;
using Xunit;

namespace AthanSip.Tests
{
    public class PersistenceTests
    {
        /// <summary>
        /// Parsing OuterXml again tests the saved text rather than the live nodes. The section's
        /// node is looked up by data.Name as a child of the root, so Save must return an element
        /// with that name.
        /// </summary>
        private static T RoundTrip<T>(LocalSettings.IBaseSettingData data, T loaded) where T : LocalSettings.IBaseSettingData
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("LocalData");
            doc.AppendChild(root);
            root.AppendChild(data.Save(doc));
            XmlDocument back = new XmlDocument();
            back.LoadXml(doc.OuterXml);
            loaded.Load(back.DocumentElement.SelectSingleNode(data.Name));
            return loaded;
        }

        // SettingsData is left out: its constructor gives ar-SA a Gregorian calendar, which
        // Mono's culture data refuses.
        [Fact]
        public void SectionsSavedAndLoadedBackKeepTheirValues()
        {
            LocalSettings.SipAccessData sip = new LocalSettings.SipAccessData { Domain = "pbx.local", User = "100", DisplName = "Mosque", AuthId = "a100", Pass = "secret", Proxy = "proxy.local" };
            LocalSettings.SipAccessData sip2 = RoundTrip(sip, new LocalSettings.SipAccessData());
            Assert.Equal(new[] { "pbx.local", "100", "Mosque", "a100", "secret", "proxy.local" },
                         new[] { sip2.Domain, sip2.User, sip2.DisplName, sip2.AuthId, sip2.Pass, sip2.Proxy });

            LocalSettings.PredefinedTimersData pt = new LocalSettings.PredefinedTimersData();
            pt.country = "Egypt"; pt.calcCity = "Cairo"; pt.lat = 30.04; pt.lng = 31.24; pt.timezone = 2; pt.method = 5;
            pt.asrMethod = 1; pt.hijriAddjustDays = -1; pt.manualTZ = true; pt.fajrDegrees1 = 185;
            // Entry 2 is Dhuhr: the 90 set here comes back through GetTime("Dhuhr") after loading.
            pt.GetCollection()[2].deltaT = 90;
            LocalSettings.PredefinedTimersData pt2 = RoundTrip(pt, new LocalSettings.PredefinedTimersData());
            // The doubles are joined using the current culture, so the expected text assumes '.'
            // as the decimal separator.
            Assert.Equal("Egypt|Cairo|30.04|31.24|2|5|1|-1|True|185", string.Join("|", pt2.country, pt2.calcCity, pt2.lat, pt2.lng, pt2.timezone, pt2.method, pt2.asrMethod, pt2.hijriAddjustDays, pt2.manualTZ, pt2.fajrDegrees1));
            Assert.Equal(new TimeSpan(13, 50, 0), pt2.GetTime("Dhuhr"));

            LocalSettings.UserTimersData ut = new LocalSettings.UserTimersData();
            LocalSettings.UserTimerItem u = new LocalSettings.UserTimerItem { name = "10Fajr", deltaMinutes = 10 };
            // Base timer 0 and the before flag are read back through baseTimer() and isBefore().
            u.setBaseTimer(0); u.setIsBefore(true);
            ut.GetCollection().Add(u);
            LocalSettings.UserTimerItem u2 = RoundTrip(ut, new LocalSettings.UserTimersData()).GetCollection()[0];
            Assert.Equal("10Fajr|10|0|True", string.Join("|", u2.name, u2.deltaMinutes, u2.baseTimer(), u2.isBefore()));

            LocalSettings.AutoPagingData ap = new LocalSettings.AutoPagingData();
            ap.GetCollection().Add(new LocalSettings.AutoPagingItem { destNumber = "200", voiceMsg = "Makkah", timer = "Fajr", every = 5, playDelay = 3, skipMe = true, noDial = false });
            LocalSettings.AutoPagingItem a2 = RoundTrip(ap, new LocalSettings.AutoPagingData()).GetCollection()[0];
            // numb is never set here, yet it reads back as 01.
            Assert.Equal("200|Makkah|Fajr|5|3|True|False|01", string.Join("|", a2.destNumber, a2.voiceMsg, a2.timer, a2.every, a2.playDelay, a2.skipMe, a2.noDial, a2.numb));
        }
    }
}
