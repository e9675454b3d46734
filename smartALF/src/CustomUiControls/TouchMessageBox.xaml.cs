/*
 * Shows a modal, always-on-top dialog with a message and a row of yellow buttons chosen by a
 * TouchMessageBoxButton value, then reports which button was pressed. Show builds the window, and
 * the constructor fills in the title and text and calls CreateButtons. Each button's click handler
 * writes its result into _result and sets DialogResult. That closes the modal window, and Show
 * then reads _result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using smartALF.Helpers;

namespace smartALF.CustomUiControls
{
    public partial class TouchMessageBox : Window
    {
        /// <summary>
        /// Stays None when the window closes without a button click, so callers of Show have to
        /// treat None as dismissed.
        /// </summary>
        private TouchMessageBoxResult _result = TouchMessageBoxResult.None;

        public TouchMessageBox(string title, string message, TouchMessageBoxButton buttons, string yesText = null, string noText = null, string cancelText = null, string okText = null)
        {
            InitializeComponent();

            Title = title;
            MessageText.Text = message;
            CreateButtons(buttons, yesText, noText, cancelText, okText);
        }

        private void CreateButtons(TouchMessageBoxButton buttons, string yesText = null, string noText = null, string cancelText = null, string okText = null)
        {
            // Local helper that gives every button the same size, font and style. Each call
            // appends to ButtonPanel, so buttons appear left to right in call order, each with a
            // 5-pixel left margin.
            void AddButton(string caption, TouchMessageBoxResult result)
            {
                var button = new Button
                {
                    Content = caption,
                    MinWidth = 75,
                    Height = 30,
                    FontSize = 12,
                    FontFamily = (FontFamily)Application.Current.FindResource("OpenSansBold"),
                    Margin = new Thickness(5, 0, 0, 0),
                    Padding = new Thickness(10, 2, 10, 2),
                    Style = (Style)Application.Current.FindResource("PrimaryYellowButton")
                };
                button.Click += (s, e) =>
                {
                    _result = result;
                    // Setting DialogResult on a window opened with ShowDialog closes it. The value
                    // is always true here, so the actual choice travels only through _result.
                    DialogResult = true;
                };
                ButtonPanel.Children.Add(button);
            }

            // A value not matched by any case adds no buttons, so the dialog can only be closed,
            // and Show returns None.
            switch (buttons)
            {
                case TouchMessageBoxButton.OK:
                    AddButton(okText ?? "OK", TouchMessageBoxResult.OK);
                    break;

                case TouchMessageBoxButton.OKCancel:
                    AddButton(okText ?? "OK", TouchMessageBoxResult.OK);
                    AddButton(CommonLangauge.cancel.GetText(), TouchMessageBoxResult.Cancel);
                    break;

                case TouchMessageBoxButton.YesNo:
                    // A caption passed by the caller wins; a null caption falls back to the
                    // localized default, e.g. yesText null gives CommonLangauge.yes.GetText().
                    AddButton(yesText ?? CommonLangauge.yes.GetText(), TouchMessageBoxResult.Yes);
                    AddButton(noText ?? CommonLangauge.no.GetText(), TouchMessageBoxResult.No);
                    break;

                case TouchMessageBoxButton.YesNoCancel:
                    AddButton(yesText ?? CommonLangauge.yes.GetText(), TouchMessageBoxResult.Yes);
                    AddButton(noText ?? CommonLangauge.no.GetText(), TouchMessageBoxResult.No);
                    AddButton(cancelText ?? CommonLangauge.cancel.GetText(), TouchMessageBoxResult.Cancel);
                    break;
                case TouchMessageBoxButton.YesCancel:
                    AddButton(yesText ?? CommonLangauge.yes.GetText(), TouchMessageBoxResult.Yes);
                    AddButton(cancelText ?? CommonLangauge.cancel.GetText(), TouchMessageBoxResult.Cancel);
                    break;
            }
        }

        public static TouchMessageBoxResult Show(string message, TouchMessageBoxButton buttons = TouchMessageBoxButton.OK, string title = "smartALF", string yesText = null, string noText = null, string cancelText = null, string okText = null)
        {
            // Topmost keeps the dialog above other windows; ShowDialog blocks until a button click
            // or a close.
            var messageBox = new TouchMessageBox(title, message, buttons, yesText, noText, cancelText, okText) { Topmost = true };
            messageBox.ShowDialog();

            return messageBox._result;
        }
    }
}
