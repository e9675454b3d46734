using System;
using CalvaNor.Base;
using CalvaNor.ConfigData;
using CalvaNor.FaçadeHelper;
using Xunit;

namespace Program.Tests
{
    public class CalvaNorBaseTests
    {
        /// <summary>
        /// New Guids per run are enough here, since these cards only need to be told apart, never
        /// matched against a device.
        /// </summary>
        private static readonly SoundcardData Card1 = new SoundcardData("Speakers", Guid.NewGuid());
        private static readonly SoundcardData Card2 = new SoundcardData("Headset", Guid.NewGuid());

        /// <summary>
        /// Runs inside IsolatedDomain.Run, so ConfigHelper's static state starts empty. The outcome
        /// goes back through the domain's "result" slot, which the test compares with Run's return
        /// value.
        /// </summary>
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
                // A second Init must throw. "accepted" would mean a one-shot configuration could
                // be overwritten.
                ConfigHelper.Init(Enm_Ex.throw_exception, new ConfigHelperData_OneSoundcard { Possible_First_Soundcards = new[] { Card2 } });
                result = "accepted";
            }
            catch (Exception)
            {
                result = "refused";
            }
            // "refused|1" means the second Init threw and Soundcards_1 still holds the single card
            // from the first call.
            AppDomain.CurrentDomain.SetData("result", result + "|" + ConfigHelper.Soundcards_1.Length);
        }

        [Fact]
        public void ConfigHelper_refuses_data_without_a_card_and_a_second_configuration()
        {
            // Each scenario gets its own domain: after ConfigureTwice, ConfigHelper is already
            // set, so sharing a domain would make the results depend on order.
            Assert.Equal("refused", IsolatedDomain.Run(ConfigureWithoutCards));
            Assert.Equal("refused|1", IsolatedDomain.Run(ConfigureTwice));
        }
    }
}
