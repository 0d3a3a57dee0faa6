/*
 * Hosts a UserControl built from a named template in a Uit container file and shows it as this
 * control's content. A missing file name or template name produces a white TextBlock listing the
 * errors instead. The creation result is logged, and a template absent from the container or a
 * failed creation leaves the content null.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    public class UitControl : UiUserControl
    {
        private UserControl _control;

        public UitControl()
        {
            
        }

        public UitControl(UitControlTemplate uitControlTemplate, object obj) : base(uitControlTemplate, obj)
        {
            FileName = uitControlTemplate.File;
            TemplateName = uitControlTemplate.Template;
            UitType = uitControlTemplate.UitType;
            Initialize();
        }

        public string TemplateName { get; set; }
        public string FileName { get; set; }

        public UitType UitType { get; set; }

        public void Initialize()
        {
            Content = CreateUitControl();
        }

        private object CreateUitControl()
        {
            var errorMessage = "";
            var ctr = new TextBlock() { Background = Brushes.White };
            if (String.IsNullOrEmpty(FileName))
            {
                errorMessage += "Błąd: Brak kontenrea (Właściwość: File)" + Environment.NewLine;
            }
            if (String.IsNullOrEmpty(TemplateName))
            {
                errorMessage += "Błąd: Brak szablonu (Właściwość: Template)";
            }
            // Both checks run before returning, so the text reports every missing setting at once.
            if (!String.IsNullOrEmpty(errorMessage))
            {
                ctr.Text = errorMessage;
                return ctr;
            }

            var container = UitContainer.Create(UitType, FileName);
            var template = container.GetTemplate(TemplateName);
            if (template == null)
            {
                return null;
            }
            var result = new Result();
            _control = template.Create<UserControl>(DataContext, result);
            // In design mode a successfully built control gets a white background, matching the
            // error TextBlock.
            if (result.Succeed && _isDesignMode)
            {
                _control.Background = Brushes.White;
            }
            Log.Add(result, false, true);
            return result.Fail ? null : _control;
        }

        public UitControlTemplate UitControlTemplate => ControlTemplate as UitControlTemplate;
        public override bool IsReadOnly
        {
            set
            {
                // Read-only is forwarded only when the built control implements ICustomControl;
                // otherwise the value is dropped.
                var control = _control as ICustomControl;
                if (control != null)
                {
                    control.IsReadOnly = value;
                }
            }
        }

        protected internal override void SetBindings(object dataContext = null)
        {
            // Only the built control receives the new context, null included; this control's own
            // DataContext is not changed here.
            if (_control != null)
            {
                _control.DataContext = dataContext;
            }
        }
    }
}
