/*
 * Lets the user browse the stored data sets for an analysis report, edit the selected one's query,
 * mark which ones the report uses, and save or discard edits. Init loads every DataSet ordered by
 * name, wraps each in a DataSetItem and selects the item matching the report's first data set. Row
 * focus changes and window closing send unsaved items through SaveConfirmation, which saves,
 * discards, or puts the selection back. On close, the report's data-set cache is cleared and the
 * report refreshed if a chosen flag changed or a saved set is one the report uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Worm.Ui.Core;
using Worm.Ui.Core.Reports;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.UiControls;
using Worm.Ui.Wpf.Views;
using DataSet = Worm.Ui.Core.Reports.DataSet;

// ReSharper disable once CheckNamespace
namespace Worm.Ui.Wpf.Reports
{
    /// <summary>
    ///   Interaction logic for DataSetsWindow.xaml
    /// </summary>
    public partial class DataSetsWindow : UiBaseWindow
    {
        #region Ctor

        public DataSetsWindow(Window owner, UiAnalysisReportControl analysisReport) : base("DataSetsWindows", owner)
        {
            // The field must be set before Init, which reads the report's name and data sets.
            _analysisReport = analysisReport;
            InitializeComponent();
            Init();
        }

        #endregion

        #region Private methods

        private void Init()
        {
            // ToArray fixes one set of item instances as the grid source, so the IsChanged and
            // WasChanged flags stay on the rows the user sees. Each call to Init builds new
            // instances, which drops any unsaved flags.
            var dataSetItems = DbObject<DataSet>.All().OrderBy(ds => ds.Name).Load().Select(ds =>
            {
                ds.RestoreValues(_analysisReport.UiBaseReport.Name);
                return new DataSetItem(ds, _analysisReport);
            }).ToArray();

            lvDataSets.ItemsSource = dataSetItems;

            var dataSet = _analysisReport.DataSets.FirstOrDefault();

            if (dataSet == null)
                return;

            // Matching is by Name. If no item has that name, CurrentItem becomes null.
            lvDataSets.CurrentItem = dataSetItems.FirstOrDefault(dsi => dsi.DataSet.Name == dataSet.Name);
        }

        private IEnumerable<DataSetItem> ItemsSource
        {
            // This reads the grid's current source on every call, so after Init it returns the new
            // items.
            get { return ((IEnumerable)lvDataSets.ItemsSource).OfType<DataSetItem>(); }
        }

        private void InitQueryEditor(DataSetItem selDataSet)
        {
            uitQueryEditor.DataContext = selDataSet.DataSet;
            // Removing the handler before adding it keeps exactly one subscription, however many
            // times the selection changes.
            uitQueryEditor.TextChanged -= UitQueryEditorOnTextChanged;
            uitQueryEditor.TextChanged += UitQueryEditorOnTextChanged;
        }

        private void UitQueryEditorOnTextChanged(object sender, EventArgs eventArgs)
        {
            if (!(((QueryEditorControl)sender).DataContext is DataSet dataSet))
                return;

            // Items are matched by Id, not by reference, because Init may have replaced the item
            // instances.
            var dsItem = ItemsSource.FirstOrDefault(dsi => dsi.DataSet.Id == dataSet.Id);

            if (dsItem != null)
                dsItem.IsChanged = true;
        }

        #endregion

        #region Private members

        private readonly UiAnalysisReportControl _analysisReport;

        #endregion

        #region Events handlers

        private MessageBoxResult SaveConfirmation(DataSetItem dataSetItem)
        {
            // TrimEnd removes any trailing asterisks from the name shown in the prompt.
            var result = UiMessageBox.Show("Czy chcesz zapisać zmiany w " + dataSetItem.Name.TrimEnd('*') + "?", "Czy zapisać?",
                MessageBoxButton.YesNoCancel, MessageBoxImage.Question, null, true);

            switch (result)
            {
                case MessageBoxResult.Yes:
                    var saveResult = dataSetItem.DataSet.Save();

                    Log.Add(saveResult, loadMessages: false);

                    // IsChanged is cleared only when the save succeeds. After a failed save the
                    // item stays dirty, so OnClosing still blocks the close.
                    if (saveResult.Succeed)
                    {
                        dataSetItem.WasChanged = true;
                        dataSetItem.IsChanged = false;
                    }
                    break;
                case MessageBoxResult.No:
                    dataSetItem.IsChanged = false;
                    break;
                case MessageBoxResult.Cancel:
                    // Cancel puts the focus back on the unsaved item.
                    lvDataSets.CurrentItem = dataSetItem;

                    break;
            }

            return result;
        }

        protected override void OnClosed(EventArgs e)
        {
            // A reload is needed if any choice changed, or if a saved data set is one the report's
            // query uses.
            if (ItemsSource.Any(dsi => dsi.IsChoosedChanged || (dsi.WasChanged && _analysisReport.IQuerableReport.DataSetsNames.Contains(dsi.DataSet.Name))))
            {
                _analysisReport.ClearDataSetsCache();
                _analysisReport.SetDataSource();
                _analysisReport.Refresh();
            }

            base.OnClosed(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Any stops at the first true result, so prompts appear one at a time. For example,
            // with two dirty items, answering Yes and saving the first, then Cancel on the second,
            // cancels the close, but the first stays saved.
            if (ItemsSource.Where(dsi => dsi.IsChanged).Any(dataSetItem => SaveConfirmation(dataSetItem) == MessageBoxResult.Cancel || dataSetItem.IsChanged))
            {
                e.Cancel = true;
            }

            base.OnClosing(e);
        }

        private void BtnAddQueryClick(object sender, ItemClickEventArgs e)
        {
            var view = UiView.CreateFormView(Activator.CreateInstance(typeof(DataSet)));
            view.ShowDialog(this);
            // The list is reloaded after the dialog closes, whether or not anything was saved.
            Init();
        }

        private void BtnDeleteQueryClick(object sender, ItemClickEventArgs e)
        {
            if (!(lvDataSets.CurrentItem is DataSetItem dataSetItem))
                return;

            var dataSet = dataSetItem.DataSet;
            if (UiMessageBox.Show("Czy na pewno usunąć zestaw danych" + Environment.NewLine + "'" + dataSet.Name + "'?",
                    "Usuwanie zestawu danych", MessageBoxButton.YesNo,
                    MessageBoxImage.Warning) != MessageBoxResult.Yes)
                return;

            // The delete result is logged. The list is then reloaded, and the editor is cleared
            // because its data set is gone.
            Log.Add(dataSet.Delete(), loadMessages: false);
            Init();
            uitQueryEditor.Content = null;
        }

        private void BtnShowPropOnClick(object sender, ItemClickEventArgs e)
        {
            if (!(lvDataSets.CurrentItem is DataSetItem dataSetItem))
                return;
            UiView.OpenFormView(dataSetItem.DataSet,null,true,this);
        }

        private void Editor_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
           // PostEditor writes the checkbox value to the row at once. Then every item raises
           // IsChoosed so all rows refresh.
           lvDataSets.View.PostEditor();
            foreach (var dss in ItemsSource)
            {
                dss.OnPropertyChanged("IsChoosed");
            }
        }

        private void DefsView_OnHiddenEditor(object sender, EditorEventArgs e)
        {
            if (e.Editor is CheckEdit editor)
            {
                // The handler is attached only while a check editor is shown, so an editor never
                // carries a stale subscription.
                editor.EditValueChanged -= Editor_EditValueChanged;
            }
        }

        private void DefsView_OnShownEditor(object sender, EditorEventArgs e)
        {
           if (e.Editor is CheckEdit editor)
               editor.EditValueChanged += Editor_EditValueChanged;
        }

        private void DefsView_OnFocusedRowChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if (e.OldItem is DataSetItem dataSetItem && dataSetItem.IsChanged)
            {
                // Cancel returns without touching the editor, because SaveConfirmation has already
                // put the focus back on the old item. Yes falls through and opens the new item.
                var result = SaveConfirmation(dataSetItem);
                if (result == MessageBoxResult.Cancel)
                    return;
                if (result == MessageBoxResult.No)
                {
                    // No reloads the list, which drops the unsaved edits. It then reselects the
                    // target row by Id and rebinds the editor to it.
                    Init();
                    if (e.NewItem is DataSetItem targetItem)
                        lvDataSets.CurrentItem = ItemsSource.FirstOrDefault(dsi => dsi.DataSet.Id == targetItem.DataSet.Id);
                    if (lvDataSets.CurrentItem is DataSetItem currentItem)
                        InitQueryEditor(currentItem);
                    return;
                }
            }

            if (!(e.NewItem is DataSetItem newDataSetItem))
                return;

            InitQueryEditor(newDataSetItem);
        }

        #endregion
    }

    public class FilterComobBox : ComboBoxEdit, IFilterComob
    {
        public bool MultiChoose { get; set; }
        public UiFilter Filter { get; set; }
        /// <summary>
        /// Selected always returns null.
        /// </summary>
        public IEnumerable<object> Selected => null;
    }
}
