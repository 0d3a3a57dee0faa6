/*
 * Shows a Uit template as a modal window for an action, using an object either passed by the
 * caller or taken from a data grid. When a grid is present, UitActionContext decides which of its
 * values is used. InvokeAction reloads the container from the action's type and file and
 * recomputes that object on every call. If the object, or any item in it, is remotely locked, the
 * result of BeginEdit is returned and no window opens.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Worm.Ui.Core;
using UserControl = System.Windows.Controls.UserControl;

namespace Worm.Ui.Wpf.UiControls
{
    public class UitActionControl : UiUserControl
    {
        private readonly UitAction _uitAction;
        private UiDataGridControlBase _dataGrid;
        private object _obj;
        private UitContainer _container;

        public UitActionControl(UitAction uitAction, object obj, UiDataGridControlBase dataGrid = null) : base(uitAction, obj)
        {
            ControlTemplate = uitAction;
            _uitAction = uitAction;
            _dataGrid = dataGrid;
            if (_dataGrid != null)
            {
                // With a grid, the passed obj is ignored and the context comes from the grid.
                SetContext();
            }
            else
            {
                _obj = obj;
            }
            _container = new UitContainer();
        }

        public Result InvokeAction(UiDataGridControlBase grid)
        {
            var result = new Result();
            if (grid != null)
            {
                _dataGrid = grid;
            }
            // The container is reloaded from its file on every call, replacing the empty one made
            // in the constructor.
            _container = UitContainer.Create(_uitAction.UitType, _uitAction.FileName);
            SetContext();
            var uitTemplate = _container.GetTemplate(_uitAction.UitTemplateName);
            if (uitTemplate == null)
            {
                return result.AddError("Nie udało się załadować szablonu Uit");
            }
            var enumerable = _obj as IEnumerable;
            if (enumerable != null)
            {
                // Returns at the first remotely locked item of a collection; later items are not
                // checked.
                foreach (var editable in enumerable.OfType<IEditable>().Where(editable => editable.IsRemotelyLocked))
                {
                    return editable.BeginEdit();
                }
            }
            var editable2 = _obj as IEditable;
            if (editable2 != null && editable2.IsRemotelyLocked)
            {
                return editable2.BeginEdit();
            }
            var control = uitTemplate.Create<FrameworkElement>(_obj, result);
            if (result.Fail)
            {
                return result;
            }
            // A template that builds a Window is shown as it is; any other element is wrapped in a
            // UiBaseWindow titled with the template name.
            var window = control as Window;
            if (window != null)
            {
                window.ShowDialog();
            }
            else
            {
                window = new UiBaseWindow { Content = control, Title = _uitAction.UitTemplateName};
                window.ShowDialog();
            }
            return result;
        }
    
        private void SetContext()
        {
            if (_dataGrid == null)
            {
                return;
            }
            // Grid uses the grid's DataContext, Source its ItemsSource, DataRow its selected rows
            // and None null; without a grid, or with any other value, the previous object is kept.
            switch (_uitAction.UitActionContext)
            {
                case UitActionContext.Grid:
                    _obj = _dataGrid.DataContext;
                    break;
                case UitActionContext.Source:
                    _obj = _dataGrid.ItemsSource;
                    break;
                case UitActionContext.DataRow:
                    _obj = _dataGrid.SelectedRows;
                    break;
                case UitActionContext.None:
                    _obj = null;
                    break;
            }
        }
    }
}
