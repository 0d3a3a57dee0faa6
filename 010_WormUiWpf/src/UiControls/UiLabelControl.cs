/*
 * Shows a template-defined label as a TextBlock. Font size, colour, weight, static text and name
 * are taken from the UiLabel template, and a data binding on Text is added if the template gives
 * one. SetBindings can be called again with a new data context to rebind the text.
 */
namespace Worm.Ui.Wpf.UiControls
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Worm.Ui.Core;

    public class UiLabelControl : UiUserControl
    {
        protected TextBlock _textBlock;

        protected Worm.Ui.Core.UiLabel _uiLabel;

        public UiLabelControl(Core.UiControl uiLabel, object context)
            : base(uiLabel, context)
        {
            Content = CreateLabel();
        }

        protected virtual TextBlock CreateLabel()
        {
            // The control template must be a UiLabel; any other type throws an
            // InvalidCastException here.
            _uiLabel = (Core.UiLabel)this.ControlTemplate;
            _textBlock = UiControlCore.CreateUiControl<TextBlock>(_uiLabel, this.DataContext);
            if (!string.IsNullOrEmpty(_uiLabel.FontSize))
                _textBlock.FontSize = Convert.ToDouble(_uiLabel.FontSize);
            if (!string.IsNullOrEmpty(_uiLabel.FontColor))
                _textBlock.Foreground = UiControlCore.UiColor(_uiLabel.FontColor);

            _textBlock.FontWeight = UiControlCore.UiFontWeight(_uiLabel.IsBold);
            _textBlock.Text = _uiLabel.Text;

            if (!string.IsNullOrEmpty(_uiLabel.Name))
                _textBlock.Name = _uiLabel.Name;

            // Runs after Text is assigned, so a binding takes over from the static text.
            SetBindings();

            if (_isDesignMode)
                _textBlock.Background = System.Windows.Media.Brushes.White;

            return _textBlock;
        }

        protected internal override void SetBindings(object dataContext = null)
        {
            base.SetBindings(dataContext);
            // A new context goes to the TextBlock itself, which the binding below then resolves
            // against.
            if (dataContext != null)
                _textBlock.DataContext = dataContext;
            if (!string.IsNullOrEmpty(_uiLabel.Binding))
                CheckSetterAndSetBinding(_textBlock, _uiLabel.Binding, TextBlock.TextProperty);
        }
    }
}
