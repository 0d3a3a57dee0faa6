/*
 * Configures a DevExpress lookup editor for a grid column whose binding names a related object and
 * one of its members. The column is bound to the object and the popup shows the member. The
 * chooser sources for the current row are loaded at most once and keyed by type. When the binding
 * does not match the pattern, loading waits until an editor's popup first opens. The first source
 * becomes ItemsSource, and a popup template built from all the keys lets the user switch sources
 * through ChangeItemsSource.
 */
namespace Worm.Ui.Wpf.UiControls {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    using DevExpress.Xpf.Editors;
    using DevExpress.Xpf.Grid;
    using DevExpress.Xpf.Grid.LookUp;

    using Worm.Ui.Core;

    public class GridLookUpEditSettings : LookUpEditSettings {
        /// <summary>
        /// Because \w excludes the dot, "Customer.Address.City" gives prop "Customer" and
        /// dispMember "Address.City"; the pattern is not anchored, so it matches from the first
        /// word run that is followed by a dot.
        /// </summary>
        private static readonly Regex propMemRegex = new Regex( @"(?<prop>\w+)\.(?<dispMember>.*)", RegexOptions.Compiled | RegexOptions.Singleline );

        /// <summary>
        /// Set by SetItemsSource on its first run; afterwards later loads are skipped and
        /// CreateEditor stops hooking new editors.
        /// </summary>
        private bool _popupInitialized;

        private readonly UiDataGridControlBase gridControl;
        public readonly GridColumnEx GridColumn;

        private Dictionary<Type, IEnumerable> multiItemsSource;

        public GridLookUpEditSettings( GridColumnEx gridColumn, UiDataGridControlBase gridControl ) {
            GridColumn = gridColumn;
            var column = GridColumn.UiColumn;
            this.ImmediatePopup = this.AllowNullInput = true;
            this.AutoComplete = true;
            this.IncrementalFiltering = true;
            this.IsPopupAutoWidth = this.AutoPopulateColumns = false;
            this.PopupMaxWidth = column.PopupMaxWidth;
            this.PopupMaxHeight = column.PopupMaxHeight;
            this.gridControl = gridControl;

            // The binding text written out here is what the pattern is matched against.
            UiHelper.GetCastTypeName( column.Binding, out var binding );
            var match = propMemRegex.Match( binding );
            if ( match.Success ) {
                // The grid column is rebound to the related object itself, so the cell edits that
                // object while the popup lists it by DisplayMember.
                gridColumn.FieldName = match.Groups[ "prop" ].Value;
                this.DisplayMember = match.Groups[ "dispMember" ].Value;
                SetItemsSource();
            }

            if ( column.HasMask ) {
                this.Mask = column.Mask;
            }
        }

        public override IBaseEdit CreateEditor( bool assignEditorSettings, DevExpress.Xpf.Editors.Settings.IDefaultEditorViewInfo defaultViewInfo, DevExpress.Xpf.Editors.Helpers.EditorOptimizationMode optimizationMode ) {
            var edit = base.CreateEditor( assignEditorSettings, defaultViewInfo, optimizationMode );
            // While sources are unloaded, each created LookUpEdit gets a PopupOpening handler that
            // triggers the load.
            if ( !_popupInitialized ) {
                if ( edit is LookUpEdit lookUpEdit ) {
                    lookUpEdit.PopupOpening += LookupEditOnPopupOpened;
                }
            }

            return edit;
        }

        private void LookupEditOnPopupOpened( object sender, OpenPopupEventArgs args ) {
            (( LookUpEdit )sender).PopupOpening -= LookupEditOnPopupOpened;
            SetItemsSource();
        }

        /// <summary>
        /// The setter makes the first entry in enumeration order the visible source, and it builds
        /// the popup template only once. That template gets the initial type, every key, and the
        /// switch callback, with "This" as the binding when there is no DisplayMember.
        /// </summary>
        public Dictionary<Type, IEnumerable> MultiItemsSource {
            get => this.multiItemsSource;
            set {
                this.multiItemsSource = value;
                var match = this.multiItemsSource.FirstOrDefault();
                this.ItemsSource = match.Value;
                if ( this.PopupContentTemplate is null ) {
                    this.PopupContentTemplate = LookUpEditGridTemplate.CreateLookUpEditTemplate( match.Key, this.multiItemsSource.Keys, this.ChangeItemsSource,
                        new UiObject { Binding = string.IsNullOrEmpty( this.DisplayMember ) ? "This" : this.DisplayMember, Text = GridColumn.UiColumn.Text } );
                }
            }
        }

        private void ChangeItemsSource( Type type ) {
            // A type that is not among the keys throws KeyNotFoundException.
            this.ItemsSource = this.MultiItemsSource[ type ];
        }

        public void SetItemsSource() {
            if ( this._popupInitialized ) {
                return;
            }
            // The flag is set before loading, so calls made during or after the load return at
            // once.
            this._popupInitialized = true;
            var array = GetChooserItemSource();
            // Load runs each command's results once, so the popup does not enumerate the source
            // again on every access.
            this.MultiItemsSource = array.ToDictionary( pair => pair.Key, pair => (IEnumerable)pair.Value.Load() );
        }

        private Dictionary<Type, IDbObjectCommand> GetChooserItemSource() {
            var uiDataGrid = gridControl.UiGridTemplate;
            // The chooser queries take the current row as context; with no current row, a new
            // object of the grid's ItemType is built with its add defaults to stand in.
            var currentItem = this.gridControl.GridControl.CurrentItem ?? UiControlCore.CreateObject( this.gridControl.ItemType, uiDataGrid.OnAddDefaultValues, uiDataGrid.OnAdd, this.gridControl.DataContext, false );
            return UiDataGridControlBase.GetChooserItemSource( this.GridColumn.UiColumn, currentItem );
        }
    }
}
