/*
 * Shows a modal message dialog that also asks when to remind the user again, offering one day, one
 * week or one month as mutually exclusive checkboxes, and returns the chosen reminder time. The
 * constructor preselects one day and registers the three boxes in _checkBoxes, which
 * Checkbox_Click uses to keep a single box checked. It then localizes the labels and adds the
 * buttons. Show reads the checkbox state after the dialog closes and turns it into a DateTime
 * counted from the current time. It returns only that date, not the pressed button.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using smartALF.Helpers;

namespace smartALF.CustomUiControls
{
    public partial class TouchMessageBoxDoNotShowAgain : Window
    {
        private TouchMessageBoxResult _result = TouchMessageBoxResult.None;
        /// <summary>
        /// The group that Checkbox_Click walks; its order does not matter, since every box other
        /// than the sender is cleared.
        /// </summary>
        private List<CheckBox> _checkBoxes = new List<CheckBox>();

        public TouchMessageBoxDoNotShowAgain(string title, string message, TouchMessageBoxButton buttons)
        {
            this.InitializeComponent();

            this.Title = title;
            this.MessageText.Text = message;
            this.inOneDayCb.IsChecked = true;
            this.inOneWeekCb.IsChecked = false;
            this.inOneMonthCb.IsChecked = false;
            this._checkBoxes.Add(this.inOneWeekCb);
            this._checkBoxes.Add(this.inOneDayCb);
            this._checkBoxes.Add(this.inOneMonthCb);
            this.LocalizeStrings();
            this.CreateButtons(buttons);
        }

        private void LocalizeStrings()
        {
            ReminderText.Text = DoNotSHowAgainLanguage.remind.GetText();
            inOneDayText.Text = CommonLangauge.oneDay.GetText();
            inOneWeekText.Text = CommonLangauge.oneWeek.GetText();
            inOneMonthText.Text = CommonLangauge.oneMonth.GetText();
        }

        private void CreateButtons(TouchMessageBoxButton buttons)
        {
            // Same button factory as in the plain message box, but with a fixed width of 75 and
            // hard-coded captions; YesCancel has no case here, so it yields no buttons.
            void AddButton(string caption, TouchMessageBoxResult result)
            {
                var button = new Button
                {
                    Content = caption,
                    Width = 75,
                    Height = 30,
                    FontSize = 12,
                    FontFamily = (FontFamily)Application.Current.FindResource("OpenSansBold"),
                    Margin = new Thickness(5, 0, 0, 0),
                    Padding = new Thickness(10, 2, 10, 2),
                    Style = (Style)Application.Current.FindResource("PrimaryYellowButton")
                };
                button.Click += (s, e) =>
                {
                    this._result = result;
                    this.DialogResult = true;
                };
                this.ButtonPanel.Children.Add(button);
            }

            switch (buttons)
            {
                case TouchMessageBoxButton.OK:
                    AddButton("OK", TouchMessageBoxResult.OK);
                    break;

                case TouchMessageBoxButton.OKCancel:
                    AddButton("OK", TouchMessageBoxResult.OK);
                    AddButton("Abbrechen", TouchMessageBoxResult.Cancel);
                    break;

                case TouchMessageBoxButton.YesNo:
                    AddButton("Ja", TouchMessageBoxResult.Yes);
                    AddButton("Nein", TouchMessageBoxResult.No);
                    break;
                case TouchMessageBoxButton.YesNoCancel:
                    AddButton("Ja", TouchMessageBoxResult.Yes);
                    AddButton("Nein", TouchMessageBoxResult.No);
                    AddButton("Abbrechen", TouchMessageBoxResult.Cancel);
                    break;
            }
        }

        /// <summary>
        /// Makes the three checkboxes behave like radio buttons. The clicked box is forced to
        /// checked even if the click just unchecked it, and every other box is cleared. For
        /// example, clicking the month box while the day box is checked leaves only month checked.
        /// </summary>
        private void Checkbox_Click(object sender, EventArgs e)
        {
            var checkBox = (CheckBox)sender;
            foreach (var box in this._checkBoxes)
            {
                if (box == checkBox)
                {
                    checkBox.IsChecked = true;
                    continue;
                }
                box.IsChecked = false;
            }
        }

        public static DateTime Show(string message, TouchMessageBoxButton buttons = TouchMessageBoxButton.OK, string title = "smartALF")
        {
            var messageBox = new TouchMessageBoxDoNotShowAgain(title, message, buttons);
            messageBox.ShowDialog();

            // Week is tested before month, and anything else gives one day: with month checked the
            // result is now plus 30 days, and with the untouched default it is now plus one day.
            if (messageBox.inOneWeekCb.IsChecked.GetValueOrDefault(false))
            {
                return DateTime.Now.AddDays(7);
            }
            if (messageBox.inOneMonthCb.IsChecked.GetValueOrDefault(false))
            {
                return DateTime.Now.AddDays(30);
            }
            return DateTime.Now.AddDays(1);
        }
    }
}
