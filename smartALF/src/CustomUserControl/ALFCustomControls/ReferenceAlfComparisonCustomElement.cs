/*
 * Creates a comparison element preset to a "Reference" state, with frequency duration and repeat
 * count taken from application settings.
 */
using smartALF.Helpers;
using smartALF.Properties;
using Settings = smartALF.Properties.Settings;

namespace smartALF.CustomUserControl.ALFCustomControls
{
    public class ReferenceAlfComparisonCustomElement : AlfComparisonCustomElement
    {
        /// <summary>
        /// Settings values are read once, when each instance is constructed.
        /// </summary>
        public ReferenceAlfComparisonCustomElement() : base(new AlfComparisonState("Reference", 25, "Reference",
            Settings.Default.FrequencyDuration, Settings.Default.FrequencyRepeats), null)
        {
        }
    }
}
