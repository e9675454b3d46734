/*
 * Asks the user how to handle a pending language change in a modal, always-on-top dialog and
 * returns the chosen button; it also defines a converter that turns a Visibility into a width.
 * Show always builds the window with the YesNoCancel layout, whose three buttons carry captions
 * specific to the language change. As in the plain message box, a click stores its result in
 * _result and closes the dialog through DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using smartALF.Helpers;

namespace smartALF.CustomUiControls
{
    public partial class TouchMessageBoxLanguageChange : Window
    {
        /// <summary>
        /// Remains None when the dialog is closed without a button.
        /// </summary>
        private TouchMessageBoxResult _result = TouchMessageBoxResult.None;

        public TouchMessageBoxLanguageChange(string title, string message, TouchMessageBoxButton buttons)
        {
            this.InitializeComponent();

            this.Title = title;
            this.MessageText.Text = message;
            this.CreateButtons(buttons);
        }

        private void CreateButtons(TouchMessageBoxButton buttons)
        {
            void AddButton(string caption, TouchMessageBoxResult result)
            {
                // Unlike the other message boxes, no width is set and Height is 50, so the button
                // size comes from the caption and the panel layout.
                Button button = new Button()
                {
                    Content = caption,
                    Height = 50,
                    FontSize = 12,
                    FontFamily = (FontFamily)Application.Current.FindResource("OpenSansBold"),
                    Margin = new Thickness(5, 0, 0, 0),
                    Padding = new Thickness(10, 2, 10, 2),
                    Style = (Style)Application.Current.FindResource("PrimaryYellowButton"),
                    HorizontalContentAlignment = HorizontalAlignment.Center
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
                    AddButton(CommonLangauge.cancel.GetText(), TouchMessageBoxResult.Cancel);
                    break;

                case TouchMessageBoxButton.YesNo:
                    AddButton(CommonLangauge.yes.GetText(), TouchMessageBoxResult.Yes);
                    AddButton(CommonLangauge.no.GetText(), TouchMessageBoxResult.No);
                    break;
                // The only layout Show uses. Yes is save and restart, No is save without the
                // language, and Cancel is discard the changes, as the captions' text keys name
                // them.
                case TouchMessageBoxButton.YesNoCancel:
                    AddButton(MessageBoxLanguage.saveAndRestart.GetText(), TouchMessageBoxResult.Yes);
                    AddButton(MessageBoxLanguage.saveWithoutLanguage.GetText(), TouchMessageBoxResult.No);
                    AddButton(MessageBoxLanguage.discardChanges.GetText(), TouchMessageBoxResult.Cancel);
                    break;
                case TouchMessageBoxButton.YesCancel:
                    AddButton(CommonLangauge.yes.GetText(), TouchMessageBoxResult.Yes);
                    AddButton(CommonLangauge.cancel.GetText(), TouchMessageBoxResult.Cancel);
                    break;
            }
        }


        public static TouchMessageBoxResult Show(string message, string title = "smartALF")
        {
            var messageBox = new TouchMessageBoxLanguageChange(title, message, TouchMessageBoxButton.YesNoCancel) { Topmost = true };
            messageBox.ShowDialog();

            return messageBox._result;
        }
    }

    public class VisibilityToWidthConverter : IValueConverter
    {
        /// <summary>
        /// Visible maps to a 50-pixel GridLength; Hidden, Collapsed, null or any non-Visibility
        /// value maps to zero width, so the bound width disappears.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Visibility visibility)
            {
                if (visibility == Visibility.Visible)
                {
                    return new GridLength(50);
                }
            }
            return new GridLength(0);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: converting a width back to a Visibility is not supported and throws.
            throw new NotSupportedException();
        }
    }
}
