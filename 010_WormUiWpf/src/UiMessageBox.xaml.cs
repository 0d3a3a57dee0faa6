using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;

namespace Worm.Ui.Wpf
{
    /// <summary>
    /// Interaction logic for UiMessageBox.xaml
    /// </summary>
    public partial class UiMessageBox
    {
        private bool? _dialogResult;
        private MessageBoxButton _buttons;

        public UiMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Displays a message box with the specified text, caption, buttons and icon image.
        /// </summary>
        /// <param name="message">The messages text.</param>
        public static void Show(ResultMessage message)
        {
            var icon = message.Type == ResultMessageType.Error ? MessageBoxImage.Hand :
                       message.Type == ResultMessageType.Warn ? MessageBoxImage.Exclamation :
                       MessageBoxImage.Asterisk;
            // The icon is picked from the message type so the glyph and default title match it.
            // Logging is turned off here because the message already comes as a result message.
            Show(message.Text, icon: icon, addToLog: false);
        }

        /// <summary>
        /// Displays a message box with the specified text, caption, buttons and icon image.
        /// </summary>
        /// <param name="closeAfter">Closes the window that was active when the box opened, once the box is closed.</param>
        public static MessageBoxResult Show(string message,
                                     string title = null,
                                     MessageBoxButton buttons = MessageBoxButton.OK,
                                     MessageBoxImage icon = MessageBoxImage.None,
                                     IEnumerable<UIElement> additionalElements = null,
                                     bool addToLog = true,
                                     bool closeAfter = false)
        {
            var active = closeAfter ? Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) : null;
            if (addToLog)
                AddToLog(message, icon); //add this message to the LOG window, only if LOG is available

            var mb = new UiMessageBox
                {
                    Title = string.IsNullOrEmpty(title) ? GetDefaultTitle(icon) : title,
                    txtMessage = {Text = message},
                    _buttons = buttons
                };
            var glyph = GetGlyph(icon);
            if (glyph != null) mb.iconContainer.Children.Add(glyph);
            mb.SetupButtons(buttons);
            mb.SetupAdditionalElements(additionalElements);
            // The wait window is told an interaction is running for as long as the modal dialog is
            // open; EndInteraction runs only after ShowDialog returns.
            WaitWindow.BeginInteraction();
            mb.ShowDialog();
            WaitWindow.EndInteraction();
            active?.Close();
            // A null result means the dialog closed with no true/false choice: the Cancel button,
            // Escape, or any other close. True maps to OK for OK and OKCancel (enum values 0 and
            // 1, hence the <= test) and to Yes for YesNo and YesNoCancel; false can only come from
            // the No button.
            return mb._dialogResult == null ? MessageBoxResult.Cancel :
                   mb._dialogResult == true ? (buttons <= MessageBoxButton.OKCancel ? MessageBoxResult.OK : MessageBoxResult.Yes) :
                   MessageBoxResult.No;
        }

        private static void AddToLog(string message, MessageBoxImage icon)
        {
            switch (icon)
            {
                case MessageBoxImage.Hand:
                    // Only errors and warnings are logged, and only when a provider exists and its
                    // connection check succeeds. Otherwise the message is just shown.
                    if (Factory.Provider != null && Factory.Provider.CheckConnection().Succeed)
                        Log.Add(message, ResultMessageType.Error, true);
                    break;
                case MessageBoxImage.Exclamation:
                    if (Factory.Provider != null && Factory.Provider.CheckConnection().Succeed)
                        Log.Add(message, ResultMessageType.Warn, true);
                    break;
            }
        }

        /// <summary>
        /// Get title when it is not set. Default title represent message box icon.
        /// </summary>
        /// <param name="icon"></param>
        private static string GetDefaultTitle(MessageBoxImage icon)
        {
            switch (icon)
            {
                case MessageBoxImage.Asterisk:
                    return "Informacja";
                case MessageBoxImage.Question:
                    return "Pytanie";
                case MessageBoxImage.Exclamation:
                    return "Ostrzeżenie";
                case MessageBoxImage.Hand:
                    return "Błąd";
                default:
                    // None and any other icon give an empty title.
                    return "";
            }
        }

        /// <summary>
        /// <para>Sets the project-specific elements that are to be added to the bottom of the message box.</para>
        /// </summary>
        private void SetupAdditionalElements(IEnumerable<UIElement> elements)
        {
            if (elements == null) return;
            foreach (var uiElement in elements)
            {
                // Null entries are skipped so one missing control does not stop the rest from
                // being added.
                if (uiElement != null)
                    pnlCbxes.Children.Add(uiElement);
            }
        }

        /// <summary>
        /// <para>Manages the buttons displaying on the MessageBox.</para>
        /// </summary>
        private void SetupButtons(MessageBoxButton buttons)
        {
            // Buttons are collapsed, not removed, so their Tag and the XAML IsDefault and IsCancel
            // settings stay in place. YesNoCancel falls through and keeps all three buttons with
            // their XAML content.
            switch (buttons)
            {
                case MessageBoxButton.OK:
                    btnTrue.Content = "_OK";
                    btnFalse.Visibility = btnNull.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    btnTrue.Content = "_OK";
                    btnFalse.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNo:
                    btnNull.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Get <see cref="MessageBoxImage"/> icon in the form of a control.
        /// </summary>
        /// <param name="icon"></param>
        private static UserControl GetGlyph(MessageBoxImage icon)
        {
            switch (icon)
            {
                case MessageBoxImage.Hand:
                    return new Controls.ErrorGlyph();
                case MessageBoxImage.Question:
                    return new Controls.QuestionGlyph();
                case MessageBoxImage.Exclamation:
                    return new Controls.WarnGlyph();
                case MessageBoxImage.Asterisk:
                    return new Controls.InfoGlyph();
                default:
                    return null;
            }
        }

        //common 'get result' for Yes, No and Cancel buttons 
        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            // The Tag values come from the XAML. "Null" and any unknown tag leave the result at
            // null, which Show reports as Cancel.
            switch ((string)((Button)sender).Tag)
            {
                case "True":
                    _dialogResult = true;
                    break;
                case "False":
                    _dialogResult = false;
                    break;
            }
            Close();
        }

        //support for ESC and ENTER key
        private void UiBaseWindowKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes with a null result, which Show turns into Cancel. It is ignored for OK
            // and YesNo so those dialogs cannot end on a result their buttons do not offer.
            if (e.Key == Key.Escape && (_buttons == MessageBoxButton.OKCancel || _buttons == MessageBoxButton.YesNoCancel))
                Close();
            // Enter confirms only for OK and OKCancel, where the true button reads OK. For YesNo
            // and YesNoCancel a bare Enter is left to the default button, so Yes is never chosen
            // just because no handler stopped it.
            if (e.Key == Key.Return && _buttons <= MessageBoxButton.OKCancel)
            {
                _dialogResult = true;
                Close();
            }
        }
    }
}
