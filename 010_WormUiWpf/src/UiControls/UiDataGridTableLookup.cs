/*
 * Grid of a choose window whose double-click on a data row or Enter key runs the choose-and-close
 * action, while the toolbar button runs the choose action. Both actions come from SetChooseActions
 * and stay null until then, so before that call the triggers do nothing. This constructor does not
 * call CreateContent itself.
 */
using System;
using System.Collections;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>
    /// The grid of the choose window: a double-click or Enter picks the row and closes the window,
    /// the "Wybierz" button only picks; the owner grid is the one the choice goes to.
    /// </summary>
    public sealed class UiDataGridTableLookup : UiDataGridTableBaseControl
    {
        private Action _choose;
        private Action _chooseAndClose;

        public UiDataGridTableLookup(UiDataGrid uiDataGrid, IEnumerable itemSource, UiDataGridControlBase ownerGrid = null)
            : base(uiDataGrid, itemSource, false, null)
        {
            OwnerGrid = ownerGrid;
        }

        public UiDataGridControlBase OwnerGrid { get; }

        public bool MultiChoose
        {
            get => GridControl.SelectionMode == MultiSelectMode.Row;
            // Row mode allows several selected rows; false sets None, so the getter is true only
            // in Row mode.
            set => GridControl.SelectionMode = value ? MultiSelectMode.Row : MultiSelectMode.None;
        }

        public void SetChooseActions(Action choose, Action chooseAndClose)
        {
            _choose = choose;
            _chooseAndClose = chooseAndClose;
        }

        public override void CreateContent()
        {
            base.CreateContent();
            GridControl.PreviewMouseDoubleClick += (s, e) =>
            {
                // A click outside a data row, such as on a header or an empty area, chooses
                // nothing and is left to the grid.
                if (!IsValidRowHandle(GridView.GetRowHandleByMouseEventArgs(e)))
                    return;
                // Marked handled so the grid does not also process the double-click.
                e.Handled = true;
                _chooseAndClose?.Invoke();
            };
            GridControl.PreviewKeyDown += (s, e) =>
            {
                // Only Enter chooses; any other key passes through to the grid.
                if (e.Key != Key.Return)
                    return;
                e.Handled = true;
                _chooseAndClose?.Invoke();
            };
            // Bars load last, after the handlers are attached.
            LoadBars();
        }

        public override void LoadBars()
        {
            base.LoadBars();
            UiBarManager.AddButton("Wybierz", CategoryName, () => _choose?.Invoke(), "addGridSelected", "Wybiera zaznaczone pozycje");
        }
    }
}
