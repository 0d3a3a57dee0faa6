using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using System.Linq;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>
    /// Odpowiednik samej kontrolki z tą różnicą, że wyświetla zmodyfikowany tekst po zmianie ustawień na widoku, jednocześnie kolorując na czerwono
    /// </summary>
    public sealed class SaveViewBarButtonItem : BarButtonItem
    {
        Brush _fontColor;
        bool isChanged;
        // indicates changes to the current layout
        public bool IsChanged
        {
            get { return isChanged; }
            set
            {
                // Notifications fire only on an actual change.
                if (isChanged != value)
                {
                    isChanged = value;
                    SaveFontColor();
                    // Hint, text and colour all derive from IsChanged, so each is notified.
                    RaisePropertyChange(nameof(HintText));
                    RaisePropertyChange(nameof(Text));
                    RaisePropertyChange(nameof(TextForeground));
                }
            }
        }
        private void SaveFontColor()
        {
        }
        // tooltip is modified as the content 
        public string HintText => IsChanged ? "Niezapisane ustawienia w widoku" : "Zapisuje ustawienia aktualnego widoku";
        // text is modified if IsChanged
        public string Text => IsChanged ? "Zapisz widok*" : "Zapisz widok ";
        // if layout has not been changed, the text is still displayed in its original colors
        // if the layout has been changed, its color changes to red.
        public Brush TextForeground => IsChanged ? Brushes.DarkRed : _fontColor;

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            SetContentTemplate();
        }

        /// <summary>
        /// Two passes: the first Loaded sets a template without a colour binding. A later Loaded,
        /// once the label exists, captures its default foreground and rebuilds the template with
        /// TextForeground bound, so unchanged text keeps the original colour.
        /// </summary>
        private void SetContentTemplate()
        {
            if (ContentTemplate == null)
            {
                SetBinding(HintProperty, new Binding(nameof(HintText) ) { Source = this });
                ContentTemplate = CreateContentTemplate(false);
            }
            else if(_fontColor == null)
            {
                // Only the first link is used; its control hosts the label.
                DependencyObject saveViewButton = (DependencyObject)Links[0].LinkControl;
                if (saveViewButton != null)
                {
                    Label label = WpfProvider.FindVisualChildren<Label>(saveViewButton).FirstOrDefault();
                    // If no label is found, _fontColor stays null and this branch runs again on
                    // the next Loaded.
                    _fontColor = label?.Foreground;
                    ContentTemplate = CreateContentTemplate(true);
                }
            }
        }

        private DataTemplate CreateContentTemplate(bool withForeground)
        {
            var template = new DataTemplate();
            var fac = new FrameworkElementFactory(typeof(Label));
            // The source is this item rather than the DataContext, so the content follows
            // IsChanged.
            fac.SetBinding(ContentControl.ContentProperty, new Binding(nameof(Text)) { Source = this });
            if (withForeground)
                fac.SetBinding(Control.ForegroundProperty, new Binding(nameof(TextForeground)) { Source = this });
            template.VisualTree = fac;
            return template;
        }
    }
}
