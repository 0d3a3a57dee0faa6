/*
 * Password editor built on the shared text-box base. The constructor creates a PasswordBoxEdit
 * through the base helper and wraps it with its label as Content. The mask setting supplies the
 * password character.
 */
using DevExpress.Xpf.Editors;
using System;
using System.Windows;

using Worm.Ui.Core;
using System.Windows.Controls;

namespace Worm.Ui.Wpf.UiControls
{
    public class UiPasswordBoxControl : UiTextBoxControlBase
    {
        public UiPasswordBoxControl(UiTextBox uiTextBox, object obj) : base(uiTextBox, obj)
        {
            Content = CreateUiTextBox();
        }

        protected override void SetMask(Type bindingType,string mask)
        {
            // Only the first character of the mask is used. A null or empty mask leaves the
            // editor's own character.
            if(!string.IsNullOrEmpty(mask))
            {
                ((PasswordBoxEdit)_textBox).PasswordChar = mask[0];
            }
        }
        private UIElement CreateUiTextBox()
        {
            this.CreateUiTextBoxBase<PasswordBoxEdit>();

            return GetLabeledElement(_textBox, UiTextBoxTemplate);
        }
    }
}
