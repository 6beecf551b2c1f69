/*
 * Unit tests for the LocalSettings data classes, each building fresh objects so no state is shared
 * between tests. They check that a prayer name resolves to a dial time, that the Contains
 * duplicate checks for user timers and auto-dial items accept or reject candidates, and that lists
 * renumber after removals. The last test loads the built-in messages and checks their count,
 * durations and resource names.
 */
using System;
using System.Linq;
using Xunit;

namespace AthanSip.Tests
{
    public class SettingsDataTests
    {
        // Only a prayer's name resolves here: exact times and unknown words go on to
        // UserTimersData.GetTime, which Mono can't compile (it reaches the WPF App).
        [Fact]
        public void DialTimeResolvesAPrayersNameToItsTime()
        {
            LocalSettings.PredefinedTimersData predef = new LocalSettings.PredefinedTimersData();
            // The expected 20:11 for Isha below depends on this offset of 10 on the item at index
            // 5.
            predef.GetCollection()[5].deltaT = 10;
            LocalSettings.AutoPagingItem.TimerType type;

            // The out parameter records which kind of timer matched, checked next.
            Assert.Equal(new TimeSpan(20, 11, 0), LocalSettings.CalcTimeToDial("Isha", out type, predef, new LocalSettings.UserTimersData()));
            Assert.Equal(LocalSettings.AutoPagingItem.TimerType.ePredefined, type);
        }

        [Fact]
        public void UserTimerNamesMustDifferFromOtherTimersAndEveryPrayer()
        {
            LocalSettings.UserTimersData timers = new LocalSettings.UserTimersData();
            LocalSettings.UserTimerItem stored = new LocalSettings.UserTimerItem { name = "10Fajr" };
            timers.GetCollection().Add(stored);

            // The stored instance is not its own duplicate, but a new item with the same name is.
            Assert.False(timers.Contains(stored));
            Assert.True(timers.Contains(new LocalSettings.UserTimerItem { name = "10Fajr" }));
            // Prayer names clash even though no stored timer carries them, while a name that only
            // contains one, such as "Isha10", is free.
            Assert.True(timers.Contains(new LocalSettings.UserTimerItem { name = "Fajr" }));
            Assert.True(timers.Contains(new LocalSettings.UserTimerItem { name = "Isha" }));
            Assert.False(timers.Contains(new LocalSettings.UserTimerItem { name = "Isha10" }));
        }

        [Fact]
        public void AutoDialDuplicatesShareNumberTimerAndDialModeAndRemovalsRenumber()
        {
            LocalSettings.AutoPagingData pagings = new LocalSettings.AutoPagingData();
            string[] msgs = { "Makkah", "Madina", "Makkah", "Tone" };
            for (int i = 0; i < msgs.Length; i++)
            {
                // All four items dial "200". Timers are Fajr0, Fajr1 and Fajr2, and Asr for index
                // 3. Makkah is used twice so one removal drops two items.
                pagings.GetCollection().Add(new LocalSettings.AutoPagingItem { destNumber = "200", timer = i == 3 ? "Asr" : "Fajr" + i, voiceMsg = msgs[i] });
            }
            LocalSettings.AutoPagingItem first = pagings.GetCollection()[0];

            Assert.False(pagings.Contains(first));
            // Number and timer match the Asr item, so a different voiceMsg does not avoid the
            // clash.
            Assert.True(pagings.Contains(new LocalSettings.AutoPagingItem { destNumber = "200", timer = "Asr", voiceMsg = "Madina" }));
            // A differing noDial flag makes the item distinct.
            Assert.False(pagings.Contains(new LocalSettings.AutoPagingItem { destNumber = "200", timer = "Asr", noDial = true }));
            Assert.False(pagings.Contains(new LocalSettings.AutoPagingItem { destNumber = "201", timer = "Asr" }));
            // An edit that keeps the number, timer and dial mode of the item it replaces.
            Assert.False(pagings.Contains(new LocalSettings.AutoPagingItem { destNumber = "200", timer = "Asr", voiceMsg = "Madina" }, 3));
            // Index 2 excludes the Fajr2 item instead, so the Asr item at index 3 still clashes.
            Assert.True(pagings.Contains(new LocalSettings.AutoPagingItem { destNumber = "200", timer = "Asr" }, 2));

            // Both Makkah items go, and the two left are renumbered 01 and 02.
            pagings.VoiceMsgRemoved("Makkah");
            Assert.Equal(new[] { "Madina|01", "Tone|02" }, pagings.GetCollection().Select(p => p.voiceMsg + "|" + p.numb));
            pagings.VoiceGroupRemoved("Madina");
            Assert.Equal(new[] { "Tone|01" }, pagings.GetCollection().Select(p => p.voiceMsg + "|" + p.numb));
        }

        [Fact]
        public void VoiceListIsRenumberedAfterRemoveItem()
        {
            LocalSettings.VoiceFilesData files = new LocalSettings.VoiceFilesData();
            foreach (string path in new[] { "a.wav", "b.wav", "c.wav", "d.wav" })
            {
                files.AddItem(path, null, "", TimeSpan.Zero);
            }
            // The index is zero-based, so b.wav is removed and the others are renumbered with
            // two-digit prefixes.
            files.RemoveItem(1);
            Assert.Equal(new[] { "01 a.wav", "02 c.wav", "03 d.wav" }, files.GetCollection().Select(f => f.pathNumb));
        }

        [Fact]
        public void BuiltInMessagesAreListedOnceWithTheirDurations()
        {
            LocalSettings.VoiceFilesData files = new LocalSettings.VoiceFilesData();
            files.LoadFromResources();
            var items = files.GetCollection();

            Assert.Equal(20, items.Count);
            Assert.Equal(items.Count, items.Select(i => i.path).Distinct().Count());
            Assert.All(items, i => Assert.True(i.duration > TimeSpan.Zero, i.path));
            Assert.Equal(new TimeSpan(0, 3, 22), files.GetItemDuration("Makkah"));
            // A display name maps to its embedded resource name, with spaces turned into
            // underscores and the extension added.
            Assert.Equal("AthanSip.Sounds.Entrance_of_Dhuhr_-Arb.mp3", files.GetResourceByPath("Entrance of Dhuhr -Arb"));
        }
    }
}
