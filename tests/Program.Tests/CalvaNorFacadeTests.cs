/*
 * Runs each façade job against in-memory playback devices and checks what it did to them. Every
 * scenario is a private static method that IsolatedDomain.Run executes inside its own AppDomain.
 * The scenario builds its devices with AudioDeviceManager.Of, calls the façade through the alias
 * F, and stores what it found with Result under the key "result". Run reads that array back, and
 * the matching [Fact] compares it with an expected array. Devices and Initialized give most
 * scenarios the same start: a configured card at -20 dB, then, after Initialized, that card at
 * minimum volume.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using CalvaNor.Façade;
using CalvaNor.FaçadeHelper;
using EarTrumpet.DataModel.Audio;
using EarTrumpet.DataModel.WindowsAudio;
using EarTrumpet.DataModel.WindowsAudio.Internal;
using Xunit;
using F = CalvaNor.Façade.SoundcardFaçade_DotNet;

namespace Program.Tests
{
    /// <summary>
    /// The jobs of SoundcardFaçade_DotNet as smartALF calls them, on the in-memory audio devices
    /// of the EarTrumpet stand-in. The façade keeps one-shot static state, so each scenario runs
    /// in a fresh AppDomain and hands its findings back as an object array.
    /// </summary>
    [Collection("CalvaNor")] // CalvaNor saves its cards in one file per process: its users run one after the other
    public class CalvaNorFacadeTests
    {
        /// <summary>
        /// The expected card levels rest on this value. After init at minimum the card sits at
        /// MinDb. At 50 % it sits at MinDb / 2 (-32.625 dB). At maximum it sits at 0 dB.
        /// </summary>
        private const float MinDb = -65.25f;
        /// <summary>
        /// These ids are fixed, so scenarios can compare the ids and names the façade reports.
        /// OtherId is the device that is never configured as a managed card.
        /// </summary>
        private static readonly Guid OtherId = new Guid("6b08d3ea-897f-4b8b-8098-4a8e800ce210");
        private static readonly Guid CardId = new Guid("096bef9f-9aac-4502-8044-b4b5616a99de");
        private static readonly Guid Card2Id = new Guid("5c2f1a3e-0d4b-4e8a-9b7c-2f6e1d3a4b5c");

        /// <summary>
        /// The scenario runs on a pool thread so that a hung façade wait fails the test after 60 s
        /// instead of blocking it. If the scenario never called Result, GetData gives null and the
        /// cast returns null.
        /// </summary>
        private static object[] Run(CrossAppDomainDelegate scenario)
        {
            var run = Task.Run(() => IsolatedDomain.Run(scenario));
            Assert.True(run.Wait(TimeSpan.FromSeconds(60)), "scenario did not finish within 60 s");
            return (object[])run.Result;
        }

        /// <summary>
        /// The values cross the AppDomain boundary, so they have to be serializable. The enums,
        /// floats, strings, bools and Guids used here all are. The key matches IsolatedDomain.Run's
        /// default resultKey.
        /// </summary>
        private static void Result(params object[] values) => AppDomain.CurrentDomain.SetData("result", values);

        /// <summary>Two playback devices (the other one is the Windows default), the second configured as sound card 1.</summary>
        private static AudioDevice[] Devices(bool configure = true)
        {
            // Devices are added in this order, and the array keeps it: d[0] is the unmanaged
            // device at -10 dB and d[1] the card at -20 dB. Scenarios index the array that way.
            var manager = AudioDeviceManager.Of(AudioDeviceKind.Playback);
            var other = manager.AddDevice("Speakers (Onboard Audio)", OtherId, volumeDb: -10f);
            var card = manager.AddDevice("Lautsprecher (RENRELIA USB Audio)", CardId, volumeDb: -20f);
            // Pass configure: false when the scenario has to test the configuration call itself.
            if (configure)
            { F.SetConfigurationManually_1_Soundcard(new[] { new SoundcardData(card.DisplayName, CardId) }, false, 0); }
            return new[] { other, card };
        }

        /// <summary>
        /// NaN means "leave the volume at the init level", because every real percent compares as a
        /// number. With a percent given, the method waits until the volume is set, so 50 leaves the
        /// card at MinDb / 2 before the scenario goes on.
        /// </summary>
        private static AudioDevice[] Initialized(float percent = float.NaN)
        {
            var devices = Devices();
            // StartInit only begins the job. WaitForInit must return before status or volume calls
            // see an initialized card.
            F.StartInit(Enm_InitVolume.Minimum);
            F.WaitForInit();
            if (!float.IsNaN(percent))
            {
                F.StartSettingVolume(1, percent);
                F.WaitForVolumeSetting(1, out _);
            }
            return devices;
        }

        private static void InitAtMinimum()
        {
            var d = Devices();
            var start = F.StartInit(Enm_InitVolume.Minimum);
            F.WaitForInit();
            F.InitStatus(out var status, out var error, out _);
            // The order here sets the indexes the assertions use. r[2] is the init error,
            // r[3]/r[4] are the card's dB and mute, and r[5]/r[6] are the other device's.
            Result(start, status, error, d[1].VolumeDb, d[1].IsMuted, d[0].VolumeDb, d[0].IsMuted);
        }

        [Fact]
        public void InitAtMinimum_MutesOnlyTheConfiguredCard()
        {
            var r = Run(InitAtMinimum);
            Assert.Equal(Enm_SC_Result.OK, r[0]);
            Assert.Equal(Enm_InitStatus.Initialized, r[1]);
            // The second device must keep its -10 dB and stay unmuted. Only the configured card
            // may be muted at MinDb.
            Assert.Equal(new object[] { Enm_SC_Result.OK, MinDb, true, -10f, false }, new[] { r[2], r[3], r[4], r[5], r[6] });
        }

        /// <summary>
        /// The first card starts at -20 dB and the second at -30 dB. Init at maximum should raise
        /// both to 0 dB, and GetSelectedSoundcards should name them in configuration order.
        /// </summary>
        private static void TwoCardsAtMaximum()
        {
            var manager = AudioDeviceManager.Of(AudioDeviceKind.Playback);
            var a = manager.AddDevice("Headset (USB Audio A)", CardId, volumeDb: -20f);
            var b = manager.AddDevice("Speakers (USB Audio B)", Card2Id, volumeDb: -30f);
            bool configured = F.SetConfigurationManually_2_Soundcards(new[] { new SoundcardData(a.DisplayName, CardId) },
                new[] { new SoundcardData(b.DisplayName, Card2Id) }, false, 0);
            F.StartInit(Enm_InitVolume.Maximum);
            F.WaitForInit();
            F.GetSelectedSoundcards(out string name1, out Guid id1, out string name2, out Guid id2);
            Result(configured, name1, id1, name2, id2, a.VolumeDb, b.VolumeDb);
        }

        [Fact]
        public void TwoCards_InitAtMaximum_SelectsAndRaisesBoth()
        {
            var r = Run(TwoCardsAtMaximum);
            Assert.Equal(new object[] { true, "Headset (USB Audio A)", CardId, "Speakers (USB Audio B)", Card2Id, 0f, 0f }, r);
        }

        /// <summary>
        /// Only the unmanaged device exists, so init cannot find the configured card. WaitForInit
        /// may throw in that case. The exception is swallowed so that InitStatus can still be read.
        /// </summary>
        private static void ConfiguredCardAbsent()
        {
            var other = AudioDeviceManager.Of(AudioDeviceKind.Playback).AddDevice("Speakers (Onboard Audio)", OtherId, volumeDb: -10f);
            F.SetConfigurationManually_1_Soundcard(new[] { new SoundcardData("Lautsprecher (RENRELIA USB Audio)", CardId) }, false, 0);
            F.StartInit(Enm_InitVolume.Minimum);
            try { F.WaitForInit(); }
            catch (Exception) { }
            F.InitStatus(out var status, out _, out _);
            Result(status, other.VolumeDb, other.IsMuted);
        }

        [Fact]
        public void InitWithTheConfiguredCardAbsent_FailsAndLeavesTheOtherDevices()
        {
            Assert.Equal(new object[] { Enm_InitStatus.Initialization_failed, -10f, false }, Run(ConfiguredCardAbsent));
        }

        /// <summary>
        /// An empty card array is refused with false and leaves nothing configured. The later call
        /// that names the card is accepted, and init then mutes that card.
        /// </summary>
        private static void ConfigurationWithoutACard()
        {
            var d = Devices(configure: false);
            bool withoutCard = F.SetConfigurationManually_1_Soundcard(new SoundcardData[0], false, 0);
            bool withCard = F.SetConfigurationManually_1_Soundcard(new[] { new SoundcardData(d[1].DisplayName, CardId) }, false, 0);
            F.StartInit(Enm_InitVolume.Minimum);
            F.WaitForInit();
            F.InitStatus(out var status, out _, out _);
            Result(withoutCard, withCard, status, d[1].IsMuted);
        }

        [Fact]
        public void AConfigurationWithoutACard_IsRefused_AndALaterOneWithTheCardIsTaken()
        {
            Assert.Equal(new object[] { false, true, Enm_InitStatus.Initialized, true }, Run(ConfigurationWithoutACard));
        }

        /// <summary>
        /// The out value of WaitForVolumeSetting is expected to give back the 50 % that was
        /// requested. The status call must report Volume_set with the same percent.
        /// </summary>
        private static void SetVolume()
        {
            var d = Initialized();
            var start = F.StartSettingVolume(1, 50f);
            F.WaitForVolumeSetting(1, out float waited);
            F.GetStatus_SettingVolume(1, out var status, out var error, out float percent, out _);
            Result(start, waited, status, error, percent, d[1].VolumeDb, d[1].IsMuted);
        }

        [Fact]
        public void SettingVolume_SetsTheCardAndWaitReturnsOnceSet()
        {
            var r = Run(SetVolume);
            Assert.Equal(new object[] { Enm_SC_Result.OK, 50f, Enm_VolumeSettingStatus.Volume_set, Enm_SC_Result.OK, 50f, MinDb / 2, false }, r);
        }

        /// <summary>
        /// The card is at 50 % (MinDb / 2) before finishing. Finishing has to bring back the -20 dB
        /// and unmuted state that Devices gave it before init.
        /// </summary>
        private static void Finish()
        {
            var d = Initialized(50f);
            var start = F.StartFinishing();
            F.WaitForFinish();
            F.FinishingStatus(out var status, out var error, out _);
            Result(start, status, error, d[1].VolumeDb, d[1].IsMuted);
        }

        [Fact]
        public void Finishing_RestoresTheOriginalVolume()
        {
            var r = Run(Finish);
            Assert.Equal(new object[] { Enm_SC_Result.OK, Enm_FinishingStatus.Finished, Enm_SC_Result.OK, -20f, false }, r);
        }

        /// <summary>
        /// Number 1 makes the managed card the Windows default. Number 0 makes the other device the
        /// default, which is the only one besides the card here. r[0]/r[2] and r[1]/r[3] compare
        /// the names.
        /// </summary>
        private static void PrimarySoundcard()
        {
            var d = Initialized();
            var manager = AudioDeviceManager.Of(AudioDeviceKind.Playback);
            F.SetPrimarySoundcard(1);
            var afterOne = manager.Default.DisplayName;
            F.SetPrimarySoundcard(0);
            Result(afterOne, manager.Default.DisplayName, d[1].DisplayName, d[0].DisplayName);
        }

        [Fact]
        public void SetPrimarySoundcard_MakesTheCardOrAnotherOneTheWindowsDefault()
        {
            var r = Run(PrimarySoundcard);
            Assert.Equal(r[2], r[0]);
            Assert.Equal(r[3], r[1]);
        }

        /// <summary>
        /// The default is switched to the card behind the façade's back. The loop polls every 50 ms
        /// for up to 10 s until the façade switches it away again. If that never happens, the
        /// card's name is returned and the assertion fails.
        /// </summary>
        private static void UserChangesTheDefault()
        {
            var d = Initialized();
            var manager = AudioDeviceManager.Of(AudioDeviceKind.Playback);
            manager.SetDefaultDevice(d[1], Enm_SetDefaultDevice_Origin.Unknown);
            var waited = Stopwatch.StartNew();
            while (manager.Default == d[1] && waited.Elapsed < TimeSpan.FromSeconds(10))
            { Thread.Sleep(50); }
            Result(manager.Default.DisplayName);
        }

        [Fact]
        public void UsersChangeOfTheDefaultDevice_IsResetToTheWantedOne()
        {
            Assert.Equal("Speakers (Onboard Audio)", Run(UserChangesTheDefault)[0]);
        }

        /// <summary>
        /// While the lock is held, the volume request may only reach Setting_volume. The card must
        /// stay at MinDb until that point. The poll ends as soon as the status leaves
        /// Volume_not_set, or after 10 s.
        /// </summary>
        private static void AudioLock()
        {
            var d = Initialized();
            var audioLock = F.StartAudioLock();
            F.StartSettingVolume(1, 50f);
            Enm_VolumeSettingStatus whileLocked;
            var waited = Stopwatch.StartNew();
            do
            {
                Thread.Sleep(100);
                F.GetStatus_SettingVolume(1, out whileLocked, out _, out _, out _);
            } while (whileLocked == Enm_VolumeSettingStatus.Volume_not_set && waited.Elapsed < TimeSpan.FromSeconds(10));
            float dbWhileLocked = d[1].VolumeDb;
            // Once the lock is released, the held-back request goes through. WaitForVolumeSetting
            // then sees MinDb / 2.
            var end = F.EndAudioLock(audioLock.LockNumber);
            F.WaitForVolumeSetting(1, out _);
            Result(audioLock.Result, whileLocked, dbWhileLocked, end, d[1].VolumeDb);
        }

        [Fact]
        public void AudioLock_HoldsBackVolumeSettingUntilReleased()
        {
            var r = Run(AudioLock);
            Assert.Equal(new object[] { Enm_ExternalOpLock_Result.OK, Enm_VolumeSettingStatus.Setting_volume, MinDb, Enm_ExternalOpLock_Result.OK, MinDb / 2 }, r);
        }

        private static void SessionNotification()
        {
            var d = Initialized(50f);
            string told = null;
            // The callback appends each notification, so told keeps the added and removed events
            // in the order they arrived. The id argument is left out of the text.
            F.Register_ForSessionNotification(true, "test", (added, card, id, type, process) => told += $"{added} {card} {type} {process};");
            var session = d[1].AddSession("player.exe");
            d[1].RemoveSession(session);
            // The session's volume is read after it was removed. It still holds the 0.5 the façade
            // gave it when it appeared on a card set to 50 %.
            Result(told, session.Volume);
        }

        [Fact]
        public void Sessions_AreNotifiedAndANewOneGetsTheCardsVolume()
        {
            var r = Run(SessionNotification);
            Assert.Equal("True Lautsprecher (RENRELIA USB Audio) First_Managed_Soundcard player.exe;"
                + "False Lautsprecher (RENRELIA USB Audio) First_Managed_Soundcard player.exe;", r[0]);
            Assert.Equal(0.5f, r[1]);
        }

        /// <summary>
        /// Init saves the cards under the current process name, and reading them back gives the one
        /// configured card. A process name that cannot exist gives null, not an empty array.
        /// </summary>
        private static void SavedSoundcards()
        {
            Initialized();
            var saved = F.GetSoundcards_ForProcess(Process.GetCurrentProcess().ProcessName);
            Result(saved.Length, saved[0].Name, saved[0].Id, F.GetSoundcards_ForProcess("no-such-process-" + Guid.NewGuid()) == null);
        }

        [Fact]
        public void GetSoundcardsForProcess_ReadsTheCardsSavedByInit()
        {
            var r = Run(SavedSoundcards);
            Assert.Equal(new object[] { 1, "Lautsprecher (RENRELIA USB Audio)", CardId, true }, r);
        }

        /// <summary>
        /// Number 3 is neither card. The start call is refused, the status reports
        /// Error_soundcard_number_invalid, SetPrimarySoundcard throws, and the card keeps its init
        /// level MinDb.
        /// </summary>
        private static void WrongSoundcardNumber()
        {
            var d = Initialized();
            var start = F.StartSettingVolume(3, 50f);
            F.GetStatus_SettingVolume(3, out _, out var error, out _, out _);
            bool primaryRefused = false;
            try { F.SetPrimarySoundcard(3); }
            catch (Exception) { primaryRefused = true; }
            Result(start, error, primaryRefused, d[1].VolumeDb);
        }

        [Fact]
        public void SoundcardNumberOtherThan1Or2_IsRefused()
        {
            var r = Run(WrongSoundcardNumber);
            Assert.NotEqual(Enm_SC_Result.OK, r[0]);
            Assert.Equal(new object[] { Enm_SC_Result.Error_soundcard_number_invalid, true, MinDb }, new[] { r[1], r[2], r[3] });
        }

        /// <summary>
        /// 100.5 is just above the top of the percent range. It is refused without changing the
        /// card's MinDb.
        /// </summary>
        private static void VolumeOutOfRange()
        {
            var d = Initialized();
            Result(F.StartSettingVolume(1, 100.5f), d[1].VolumeDb);
        }

        [Fact]
        public void VolumeOutOfRange_IsRefused()
        {
            var r = Run(VolumeOutOfRange);
            Assert.Equal(new object[] { Enm_SC_Result.Error_volume_invalid, MinDb }, r);
        }

        /// <summary>
        /// Finishing before any init fails: WaitForFinish throws and the status is Finishing_failed
        /// with Error_invalid_operation. After that the façade counts as finished, so init is
        /// refused and the card keeps -20 dB, unmuted.
        /// </summary>
        private static void FinishBeforeInit()
        {
            var d = Devices();
            F.StartFinishing();
            bool waitThrew = false;
            try { F.WaitForFinish(); }
            catch (Exception) { waitThrew = true; }
            F.FinishingStatus(out var finishing, out var finishError, out _);
            var init = F.StartInit(Enm_InitVolume.Minimum);
            F.InitStatus(out var status, out _, out _);
            Result(waitThrew, finishing, finishError, init, status, d[1].VolumeDb, d[1].IsMuted);
        }

        [Fact]
        public void FinishingBeforeInit_FailsLeavesTheCardAndRefusesInit()
        {
            var r = Run(FinishBeforeInit);
            Assert.Equal(new object[] { true, Enm_FinishingStatus.Finishing_failed, Enm_SC_Result.Error_invalid_operation,
                Enm_SC_Result.Error_initialization_failed_already_finished, Enm_InitStatus.Initialization_failed, -20f, false }, r);
        }

        /// <summary>
        /// The first EndAudioLock releases the lock. The same number then no longer exists, and the
        /// second call is refused.
        /// </summary>
        private static void AlreadyEndedLockNumber()
        {
            Initialized();
            var audioLock = F.StartAudioLock();
            F.EndAudioLock(audioLock.LockNumber);
            Result(F.EndAudioLock(audioLock.LockNumber));
        }

        [Fact]
        public void AnAlreadyEndedLockNumber_IsRefused()
        {
            Assert.Equal(Enm_ExternalOpLock_Result.Error_Lock_With_This_Number_Does_Not_Exist, Run(AlreadyEndedLockNumber)[0]);
        }

        /// <summary>
        /// The callback overwrites told, so only the last device notification is kept. Here that is
        /// the card's removal. The card object keeps the MinDb / 2 it had before removal, because
        /// neither the refused volume call nor finishing touches it.
        /// </summary>
        private static void DeviceRemoved()
        {
            var d = Initialized(50f);
            string told = null;
            F.Register_ForDeviceNotification(true, "test", (added, name, id, type) => told = $"{added} {name} {id} {type}");
            AudioDeviceManager.Of(AudioDeviceKind.Playback).RemoveDevice(d[1]);
            var start = F.StartSettingVolume(1, 60f);
            F.GetStatus_SettingVolume(1, out _, out var error, out _, out _);
            F.StartFinishing();
            F.WaitForFinish();
            Result(told, start, error, d[1].VolumeDb);
        }

        [Fact]
        public void DeviceRemovedDuringUse_IsNotifiedAndNoLongerSet()
        {
            var r = Run(DeviceRemoved);
            Assert.Equal($"False Lautsprecher (RENRELIA USB Audio) {CardId} First_Managed_Soundcard", r[0]);
            Assert.NotEqual(Enm_SC_Result.OK, r[1]);
            Assert.Equal(new object[] { Enm_SC_Result.Error_first_soundcard_lost, MinDb / 2 }, new[] { r[2], r[3] });
        }
    }
}
