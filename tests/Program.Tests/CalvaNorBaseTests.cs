/*
 * Checks two kinds of one-shot static behaviour: ConfigHelper.Init refusing an empty card list or
 * a second call, and SCLogger writing again after its writer has been disposed under it. Each
 * scenario is a static method passed to IsolatedDomain.Run, so it gets its own AppDomain and
 * ConfigHelper starts unset every time. Each reports one value under the key "result", and the
 * facts compare that value.
 */
using System;
using System.IO;
using System.Reflection;
using CalvaNor.Base;
using CalvaNor.ConfigData;
using CalvaNor.FaçadeHelper;
using Xunit;

namespace Program.Tests
{
    public class CalvaNorBaseTests
    {
        /// <summary>
        /// Two distinct cards with fresh GUIDs; Card2 appears only in the second Init, which is
        /// expected to be refused.
        /// </summary>
        private static readonly SoundcardData Card1 = new SoundcardData("Speakers", Guid.NewGuid());
        private static readonly SoundcardData Card2 = new SoundcardData("Headset", Guid.NewGuid());

        private static void ConfigureWithoutCards()
        {
            string result;
            try
            {
                ConfigHelper.Init(Enm_Ex.throw_exception, new ConfigHelperData_OneSoundcard { Possible_First_Soundcards = new SoundcardData[0] });
                result = "accepted";
            }
            catch (Exception)
            {
                result = "refused";
            }
            // The outcome crosses the domain boundary as a plain string through AppDomain.SetData,
            // because exceptions and objects stay inside the isolated domain.
            AppDomain.CurrentDomain.SetData("result", result);
        }

        private static void ConfigureTwice()
        {
            ConfigHelper.Init(Enm_Ex.throw_exception, new ConfigHelperData_OneSoundcard { Possible_First_Soundcards = new[] { Card1 } });
            string result;
            try
            {
                ConfigHelper.Init(Enm_Ex.throw_exception, new ConfigHelperData_OneSoundcard { Possible_First_Soundcards = new[] { Card2 } });
                result = "accepted";
            }
            catch (Exception)
            {
                result = "refused";
            }
            // The refusal and the card count are joined into one string, so "refused|1" shows both
            // that the second Init threw and that the first configuration, holding only Card1,
            // stayed in place.
            AppDomain.CurrentDomain.SetData("result", result + "|" + ConfigHelper.Soundcards_1.Length);
        }

        private static void LogAfterAFailedWrite()
        {
            ConfigHelper.Init(Enm_Ex.throw_exception, new ConfigHelperData_OneSoundcard { Possible_First_Soundcards = new[] { Card1 } });
            SCLogger.Log("first line");
            // The writer fails once, as on a disk error: the next line is lost and the writer dropped
            ((IDisposable)typeof(SCLogger).GetField("_writer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Dispose();
            SCLogger.Log("lost line");
            SCLogger.Log("line after the failure");
            // The private log path is read by reflection like the writer. Only the presence of the
            // third line is checked, and the lost line is not asserted either way.
            string path = (string)typeof(SCLogger).GetField("LOGFILE_PATH", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            AppDomain.CurrentDomain.SetData("result", File.ReadAllText(path).Contains("line after the failure"));
        }

        [Fact]
        public void SCLogger_writes_again_after_a_failed_write()
        {
            Assert.Equal(true, IsolatedDomain.Run(LogAfterAFailedWrite));
        }

        [Fact]
        public void ConfigHelper_refuses_data_without_a_card_and_a_second_configuration()
        {
            Assert.Equal("refused", IsolatedDomain.Run(ConfigureWithoutCards));
            Assert.Equal("refused|1", IsolatedDomain.Run(ConfigureTwice));
        }
    }
}
