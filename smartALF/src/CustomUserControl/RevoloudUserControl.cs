/*
 * Code-behind of a WPF control that labels a Revoloud grid: rows by frequency band, columns by
 * level, plus a progress caption and a loudness legend, all localized at construction. The
 * ButtonsContent dependency property lets a host set arbitrary content through a bindable
 * property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using smartALF.Helpers;
using System.Windows.Media.Animation;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaktionslogik für RevoloudUserControl.xaml
    /// </summary>
    public partial class RevoloudUserControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so its default is null and changes trigger no callback.
        /// </summary>
        public static readonly DependencyProperty ButtonsContentProperty = DependencyProperty.Register("ButtonsContent", typeof(Object), typeof(RevoloudUserControl), null);
        public Object ButtonsContent
        {
            get { return GetValue(ButtonsContentProperty); }
            set { SetValue(ButtonsContentProperty, value); }
        }

        public RevoloudUserControl()
        {
            InitializeComponent();
            LocalizeStrings();
        }

        private void LocalizeStrings()
        {
            //Row Headers
            MiddleFreqText.Text = RevoloudUserControlLanguage.middleFreq.GetText() + "\n920 - 2300 Hz";
            // Band limits are appended verbatim after a line break and are not localized; the
            // bands 200-920, 920-2300 and 2300-6400 Hz are contiguous, and the wide band spans all
            // three.
            LowText.Text = RevoloudUserControlLanguage.lowFreq.GetText() + "\n200 - 920 Hz";
            HighText.Text = RevoloudUserControlLanguage.highFreq.GetText() + "\n2300 - 6400 Hz";
            WideBandText.Text = RevoloudUserControlLanguage.wideBand.GetText() + "\n200 - 6400 Hz";

            //Column Headers
            LoudText.Text = CommonLangauge.loud.GetText() + "\nG80";
            // The G labels are appended unchanged under each localized level name.
            MiddleText.Text = CommonLangauge.medium.GetText() + "\nG65";
            QuietText.Text = CommonLangauge.quiet.GetText() + "\nG50";

            //Progress
            ProgressText.Text = RevoloudUserControlLanguage.progress.GetText();

            //Legend
            extremeLoudText.Text = CommonLangauge.extremelyLoud.GetText();
            littleLoudText.Text = RevoloudUserControlLanguage.slightlyLouder.GetText();
            veryLoudText.Text = RevoloudUserControlLanguage.muchLouder.GetText();
            normalText.Text = RevoloudUserControlLanguage.normal.GetText();
            littleQuietText.Text = RevoloudUserControlLanguage.slightlySofter.GetText();
            veryQuietText.Text = RevoloudUserControlLanguage.muchSofter.GetText();

        }
    }
}
