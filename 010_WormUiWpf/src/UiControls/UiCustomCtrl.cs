/*
 * Hosts a user-supplied control loaded by assembly and control name from a UiCustomControl
 * template. Missing names, a failed type load or a type not implementing ICustomControl produce a
 * TextBlock with the error; a load failure outside design mode is logged instead and yields an
 * empty element. The loaded control is created, optionally connected to the data context, and its
 * Refresh event reloads the owning form or the current view's data grid. Later SetBindings calls
 * forward a new data context to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf.UiControls
{
    public class UiCustomCtrl : UiUserControl
    {
        private ICustomControl _customControl;

        public UiCustomCtrl(UiControl uiCustomControl, object obj)
            : base(uiCustomControl, obj)
        {
            Content = CreateUiCustomControl();
        }

        public UiCustomCtrl()
        {
        }

        public UiCustomControl UiCustomControlTemplate => ControlTemplate as UiCustomControl;

        public UIElement CreateUiCustomControl()
        {
            var tb = new TextBlock() {Background = Brushes.White};
            string errStr = "";
            string assebmly = UiCustomControlTemplate.Assembly;
            string control = UiCustomControlTemplate.Control;
            if (string.IsNullOrEmpty(assebmly))
            {
                // Both missing-name errors are collected before returning, so one message can
                // report both.
                errStr += "Błąd: Brak biblioteki (Właściwość: Assembly)" + Environment.NewLine; 
            }
            if (string.IsNullOrEmpty(control))
            {
                errStr += "Błąd: Brak kontrolki (Właściwość: Control)"; 
            }
            if (!string.IsNullOrEmpty(errStr))
            {
                tb.Text = errStr;
                return tb;
            }

            Result res = new Result();
            Type cType = UiHelper.LoadCustomControlType(assebmly, control, res);
            if (res.Fail)
            {
                if (_isDesignMode)
                {
                    tb.Text = res.ToString();
                    return tb;
                }

                Log.Add(res, true, false, true);
                return new UIElement();
            }

            if (!typeof(ICustomControl).IsAssignableFrom(cType)) 
            {
                tb.Text ="Błąd: Kontrolka musi dziedziczyć po ICustomControl";
                return tb;
            }

            // Activator.CreateInstance needs a public parameterless constructor on the loaded
            // type.
            _customControl = (ICustomControl)Activator.CreateInstance(cType);

            // Controls flagged DontConnectOnStartup are created without being connected to the
            // data context.
            if (!UiCustomControlTemplate.DontConnectOnStartup)
            {
                _customControl.Connect(DataContext, UiCustomControlTemplate);
            }

            // The template takes its caption from the created control.
            UiCustomControlTemplate.Caption = _customControl.Caption;
            _customControl.Refresh += (() => {
                WaitWindow.ResetLongOperations();
                // In a form view the form holding this DataContext is reloaded and left
                // non-editable; otherwise the current view's data grid reloads.
                if (View is UiFormView)
                {
                    IUiForm uiForm = UiView.GetFormByObject(DataContext);
                    if (uiForm == null) { return; }
                    uiForm.ReloadContent(false, false);
                    uiForm.AllowEdit = false;
                }
                else
                {
                    WindowHost.Instance.CurrentView.DataGridControl?.ReloadData();
                }
            });
            
            // Only UserControl types receive the template's visual properties and grid row and
            // column before being shown.
            if (typeof(UserControl).IsAssignableFrom(cType))
            {
                var c = (UserControl)_customControl;
                UiUserControl.SetControlVisualProperties(c, UiCustomControlTemplate);
                Grid.SetColumn(c, UiCustomControlTemplate.Column);
                Grid.SetRow(c, UiCustomControlTemplate.Row);
                
                return c;
            }
            return null;
        }

        protected internal override void SetBindings(object dataContext = null)
        {
            base.SetBindings(dataContext);
            if (dataContext != null)
            {
                // The new data context is applied only when the custom control is a
                // FrameworkElement.
                if (_customControl is FrameworkElement fe)
                {
                    fe.DataContext = dataContext;
                }
            }
        }
    }
}
