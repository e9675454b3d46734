using System;
using System.Collections.Generic;
using CalvaNor.Base;
using CalvaNor.ConfigData;
using CalvaNor.FaçadeHelper;
using CalvaNor.Hardware;
using Xunit;

namespace Program.Tests
{
    public class CalvaNorBaseTests
    {
        private static readonly SoundcardData Card1 = new SoundcardData("Speakers", Guid.NewGuid());
        private static readonly SoundcardData Card2 = new SoundcardData("Headset", Guid.NewGuid());

        private static void ConfigureOneCard()
        {
            var data = new ConfigHelperData_OneSoundcard { Possible_First_Soundcards = new[] { Card1 }, DebugLogLevel = 2 };
            bool ok = ConfigHelper.Init(Enm_Ex.throw_exception, data);
            AppDomain.CurrentDomain.SetData("result", ok + "|" + ConfigHelper.Number_of_Soundcards + "|" + ConfigHelper.With_2_Cards
                + "|" + ConfigHelper.Soundcards_1[0].Name + "|" + ConfigHelper.Using_CalvaNors + "|" + ConfigHelper.DebugLevel);
        }

        private static void ConfigureTwoCards()
        {
            var data = new ConfigHelperData_TwoSoundcards { Possible_First_Soundcards = new[] { Card1 }, Possible_Second_Soundcards = new[] { Card2 } };
            ConfigHelper.Init(Enm_Ex.throw_exception, data);
            AppDomain.CurrentDomain.SetData("result", ConfigHelper.Number_of_Soundcards + "|" + ConfigHelper.With_2_Cards + "|" + ConfigHelper.Soundcards_2[0].Name);
        }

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
            AppDomain.CurrentDomain.SetData("result", result + "|" + ConfigHelper.Soundcards_1.Length);
        }

        [Fact]
        public void ConfigHelper_keeps_the_configuration_of_one_and_of_two_soundcards()
        {
            Assert.Equal("True|1|False|Speakers|False|2", IsolatedDomain.Run(ConfigureOneCard));
            Assert.Equal("2|True|Headset", IsolatedDomain.Run(ConfigureTwoCards));
        }

        [Fact]
        public void ConfigHelper_refuses_data_without_a_card_and_a_second_configuration()
        {
            Assert.Equal("refused", IsolatedDomain.Run(ConfigureWithoutCards));
            Assert.Equal("refused|1", IsolatedDomain.Run(ConfigureTwice));
        }

        [Fact]
        public void ChangeHelper_orders_types_of_change_and_maps_partial_errors()
        {
            Assert.True(Enm_TypeOfChange.MasterMute.IsMoreImportantThan_or_AsImportantAs(Enm_TypeOfChange.SessionVolume));
            Assert.False(Enm_TypeOfChange.SessionVolume.IsMoreImportantThan_or_AsImportantAs(Enm_TypeOfChange.MasterMute));
            Assert.Throws<Exception>(() => ((Enm_TypeOfChange)12345).IsMoreImportantThan_or_AsImportantAs(Enm_TypeOfChange.MasterMute));
            Assert.Equal(Enm_SC_Result.Error_setting_volume_failed_partially__up_to_master_volume, Enm_TypeOfChange.MasterVolume.GetSCResult());
            Assert.Equal(Enm_TypeOfChange.MasterMute,
                new List<Enm_TypeOfChange> { Enm_TypeOfChange.MasterMute, Enm_TypeOfChange.SessionVolume, Enm_TypeOfChange.MasterVolume }.GetMostImportant());
        }

        [Fact]
        public void RENRELIAWeakDictionary_finds_stored_keys_and_overwrites_through_the_indexer()
        {
            var dict = new RENRELIAWeakDictionary<string, string>();
            string key = new string('k', 3);
            dict.Add(key, "one");
            dict[key] = "two";
            Assert.True(dict.ContainsKey("kkk"));
            Assert.Equal("two", dict["kkk"]);
            Assert.Throws<KeyNotFoundException>(() => dict["missing"]);
            Assert.True(dict.Remove("kkk"));
            Assert.Equal(0, dict.Count);
        }
    }
}
