/*
 * Drives the façade through paired Start and Wait calls in a fixed order: configuring comes first,
 * and each Start is followed by its Wait before anything depends on its result. Print reads the
 * same in-memory device after each stage, so the printed master volume shows what each stage did.
 */
using System;
using CalvaNor.Façade;
using CalvaNor.FaçadeHelper;
using EarTrumpet.DataModel.Audio;
using EarTrumpet.DataModel.WindowsAudio.Internal;

namespace CalvaNorExample
{
    /// <summary>
    /// Plays the host's part for the sound card façade on the in-memory audio devices of the
    /// EarTrumpet stand-in: configure one card, init at minimum volume, set 50 %, take and release
    /// the audio lock, finish (the original volume comes back), then unplug the card.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            var devices = AudioDeviceManager.Of(AudioDeviceKind.Playback);
            devices.AddDevice("Speakers (Onboard Audio)", Guid.NewGuid(), volumeDb: -10f);
            var card = devices.AddDevice("Lautsprecher (RENRELIA USB Audio)", Guid.NewGuid(), volumeDb: -20f);
            // The GUID is taken from the Id after its first closing brace and the character after
            // it; the rest must parse as a Guid or the constructor throws FormatException.
            Guid cardId = new Guid(card.Id.Substring(card.Id.IndexOf('}') + 2));
            Print("before", card);

            // The result is only printed, so the run goes on even when configuring fails.
            bool configured = SoundcardFaçade_DotNet.SetConfigurationManually_1_Soundcard(
                new[] { new SoundcardData(card.DisplayName, cardId) }, false, 0);
            Console.WriteLine($"configured: {configured}");
            SoundcardFaçade_DotNet.Register_ForDeviceNotification(true, "example", (wasAdded, name, id, type) =>
                Console.WriteLine($"notification: \"{name}\" ({type}) {(wasAdded ? "added" : "removed")}"));

            Console.WriteLine($"StartInit(Minimum): {SoundcardFaçade_DotNet.StartInit(Enm_InitVolume.Minimum)}");
            // Blocks until the init started above has ended; the selected card and its volume are
            // read only after this.
            SoundcardFaçade_DotNet.WaitForInit();
            SoundcardFaçade_DotNet.GetSelectedSoundcards(out string name1, out Guid id1, out _, out _);
            Console.WriteLine($"soundcard 1: \"{name1}\" ({id1})");
            Print("after init", card);

            Console.WriteLine($"StartSettingVolume(1, 50): {SoundcardFaçade_DotNet.StartSettingVolume(1, 50f)}");
            // The percentage is read back from the device after the job, so it can differ from the
            // 50 requested.
            SoundcardFaçade_DotNet.WaitForVolumeSetting(1, out float percent);
            Console.WriteLine($"volume read back: {percent} %");
            Print("during", card);

            ExternalOpLock_Result audioLock = SoundcardFaçade_DotNet.StartAudioLock();
            Console.WriteLine($"StartAudioLock: {audioLock.Result}, lock no. {audioLock.LockNumber}");
            // EndAudioLock needs the lock number that StartAudioLock returned.
            Console.WriteLine($"EndAudioLock: {SoundcardFaçade_DotNet.EndAudioLock(audioLock.LockNumber)}");

            Console.WriteLine($"StartFinishing: {SoundcardFaçade_DotNet.StartFinishing()}");
            SoundcardFaçade_DotNet.WaitForFinish();
            Print("after finishing", card);

            // Removed only after WaitForFinish, once the façade no longer works on the card.
            devices.RemoveDevice(card);
            return 0;
        }

        /// <summary>
        /// Reads the device's current values on each call, so successive lines show each step's
        /// effect.
        /// </summary>
        private static void Print(string when, AudioDevice card)
        {
            Console.WriteLine($"{when}: \"{card.DisplayName}\" master volume {card.VolumeDb} dB, muted {card.IsMuted}");
        }
    }
}
