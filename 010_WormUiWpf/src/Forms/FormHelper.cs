using System.Windows;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.Forms
{
    public static class FormHelper
    {
        /// <summary>Raises the application's FormLoaded event for the form once its content has loaded.</summary>
        public static void InvokeOnFormLoad(this IUiForm form, UiFormContent content)
        {
            RoutedEventHandler handler = null;
            handler = (s, e) =>
            {
                content.Loaded -= handler;
                UiApplicationEvent.OnFormLoaded(new UiApplicationEventArgs(form));
            };
            content.Loaded += handler;
        }
    }
}
