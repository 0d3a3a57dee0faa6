/*
 * Hosts a grid of UserRoleItem rows in which each role the user holds has a priority, kept as a
 * run from the count of held roles down to 1. Loading a source sorts held roles first by
 * descending priority and renumbers them, the up and down buttons swap the current row's priority
 * with its neighbour, and toggling the role check box renumbers again. Check box edits are
 * cancelled with a message when the row is read-only. After a priority or role change the
 * OnRefresh callback is invoked, and priority moves and focus changes raise CanUp/CanDown change
 * notices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Wpf;
using Worm.Ui.Wpf.Annotations;

namespace Worm.Ui.Usability
{
    public partial class UserRoleUnit : UserControl,  INotifyPropertyChanged
    {
        /// <summary>
        /// Set after the first Loaded, because WPF can raise Loaded again when the control is
        /// re-added to the tree and the bindings need to be made once.
        /// </summary>
        private bool _loaded;
        public UserRoleUnit()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        public ILorvirixUser User => DataContext as ILorvirixUser;

        public Action OnRefresh { get; set; }

        public IEnumerable ItemsSource
        {
            get => grcRoles.ItemsSource as IEnumerable;
            set => SetItemsSource(value);
        }

        private IEnumerable<UserRoleItem> UserRoleItems => ((IEnumerable)grcRoles.ItemsSource).OfType<UserRoleItem>();
     

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (this._loaded)
                return;

            // Both buttons bind to CanUp and CanDown of the nearest UserRoles ancestor, not to the
            // properties of this control.
            btnUp.SetBinding(IsEnabledProperty, new Binding("CanUp")
            {
                RelativeSource = new RelativeSource { AncestorType = typeof(UserRoles) }
            });

            btnDown.SetBinding(IsEnabledProperty, new Binding("CanDown")
            {
                RelativeSource = new RelativeSource { AncestorType = typeof(UserRoles) }
            });
            this._loaded = true;
        }

        public bool CanUp
        {
            get
            {
                var ur = grcRoles.CurrentItem as UserRoleItem;
                if (ur == null || !ur.HasRole)
                    return false;

                // The maximum is taken over all rows, including those without the role; a held
                // role at that maximum cannot move up.
                return ur.Priority != this.UserRoleItems.Max(ur1 => ur1.Priority);
            }
        }

        public bool CanDown
        {
            get
            {
                var ur = grcRoles.CurrentItem as UserRoleItem;
                // After RePriority the lowest held role has priority 1, so that row cannot move
                // down.
                return ur != null && ur.HasRole && ur.Priority > 1;
            }
        }

        private void SetItemsSource(IEnumerable source)
        {
            // Clearing first makes the grid rebind even when the same collection is passed again.
            grcRoles.ItemsSource = null;
            grcRoles.ItemsSource = source;
            // Held roles sort before the rest, then highest priority first; both sort entries are
            // added on every call.
            grcRoles.SortInfo.Add(new GridSortInfo("HasRole", System.ComponentModel.ListSortDirection.Descending));
            grcRoles.SortInfo.Add(new GridSortInfo("Priority", System.ComponentModel.ListSortDirection.Descending));
            this.RePriority();
        }

        private void RePriority()
        {
            // Renumbers held roles in their current order to count down to 1; e.g. held priorities
            // 7, 3 and 2 become 3, 2 and 1. Rows without the role keep their values.
            var ur = this.UserRoleItems.Where(usr => usr.HasRole).OrderByDescending(ur1 => ur1.Priority).ToArray();
            var count = ur.Count();
            // Batching the writes lets the grid apply them at EndDataUpdate rather than after each
            // priority.
            grcRoles.BeginDataUpdate();
            for (int i = 0; i < count; i++)
            {
                ur[i].Priority = count - i;
            }
            grcRoles.EndDataUpdate();
            grcRoles.UpdateLayout();
        }

        private void BtnRolePriorityUp_OnItemClick(object sender, ItemClickEventArgs e)
        {
            ChangePriority(true);
        }

        private void BtnRolePriorityDown_OnItemClick(object sender, ItemClickEventArgs e)
        {
            this.ChangePriority(false);
        }

        private void ChangePriority(bool up)
        {
            // Rows without the role have no place in the order and are left unchanged.
            if (!(grcRoles.CurrentItem is UserRoleItem ur) || !ur.HasRole)
                return;

            if (up)
                SetPriorityUp(ur);
            else
                SetProrityDown(ur);

            grcRoles.RefreshData();
            UpDownOnChange();
            // OnRefresh is invoked without a null check, so the owner must assign it before
            // priorities or roles can change.
            OnRefresh();
        }
        
        private void SetPriorityUp(UserRoleItem roleItem)
        {
            var val = roleItem.Priority + 1;
            // A swap, not a shift: e.g. with priorities 3, 2 and 1, raising the row at 2 gives it
            // 3 and moves the row that had 3 down to 2; at the top nothing changes.
            if (val > this.UserRoleItems.Max(ur => ur.Priority))
                return;

            var ur = this.UserRoleItems.FirstOrDefault(ur1 => ur1.Priority == val);
            roleItem.Priority =  val;
            if(ur != null)
                ur.Priority = val - 1;
        }

        private void SetProrityDown(UserRoleItem roleItem)
        {
            var val = roleItem.Priority - 1;
            // Priority 1 is the floor; otherwise the row holding the lower value takes this row's
            // old value.
            if (val == 0)
                return;

            var ur = this.UserRoleItems.FirstOrDefault(ur1 => ur1.Priority == val);
            roleItem.Priority = val;
            if (ur != null)
                ur.Priority = val + 1;
        }

        private void BaseEdit_OnEditValueChanging(object sender, EditValueChangingEventArgs e)
        {
            // The sender is the check box inside a grid cell; its data context leads to the row's
            // UserRoleItem, and any other sender is ignored.
            var item = ((sender as CheckEdit)?.DataContext as EditGridCellData)?.RowData.Row as UserRoleItem;
            if (item == null || !item.IsReadOnly)
                return;

                UiMessageBox.Show("Nie posiadasz prawa do modyfikacji użytkowników.", "Brak uprawnienia", MessageBoxButton.OK,MessageBoxImage.Hand);
                // Cancelling keeps the check box at its old value.
                e.IsCancel = true;
                e.Handled = true;

        }

        private void HasRole_OnEditValueChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            this.RefreshByMove();
            this.RePriority();
            OnRefresh();
        }

        private void RefreshByMove()
        {
            // Moves focus off the row and back so the same row ends focused; the last visible row
            // has no next row, so it steps up first.
            if (tvRoles.FocusedRowHandle == grcRoles.VisibleRowCount - 1)
            {
                tvRoles.MovePrevRow(); tvRoles.MoveNextRow();
            }
            else
            {
                tvRoles.MoveNextRow(); tvRoles.MovePrevRow();
            }
        }

        private void TvRoles_OnShownEditor(object sender, EditorEventArgs e)
        {
            // Handlers are attached only to check box editors while shown and removed in
            // TvRoles_OnHiddenEditor, so a reused editor does not collect duplicate handlers.
            if (e.Editor is CheckEdit editor)
            {
                editor.EditValueChanging += BaseEdit_OnEditValueChanging;
                editor.EditValueChanged += HasRole_OnEditValueChanged;
            }
        }

        private void TvRoles_OnHiddenEditor(object sender, EditorEventArgs e)
        {
            if (e.Editor is CheckEdit editor)
            {
                editor.EditValueChanging -= BaseEdit_OnEditValueChanging;
                editor.EditValueChanged -= HasRole_OnEditValueChanged;
            }
        }

        private void TvRoles_OnFocusedRowChanged(object sender, CurrentItemChangedEventArgs currentItemChangedEventArgs)
        {
            // A new current row changes CanUp and CanDown, so their change notices are raised.
            UpDownOnChange();
        }

        private void UpDownOnChange()
        {
            OnPropertyChanged("CanUp");
            OnPropertyChanged("CanDown");
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
       

    }
}
