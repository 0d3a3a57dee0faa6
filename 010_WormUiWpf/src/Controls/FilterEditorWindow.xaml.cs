/*
 * Hosts a filter editor in a modal dialog, and the embedded editor holds both the data set and the
 * filter list. Save runs a duplicate-binding check and closes with a true result only when it
 * passes; otherwise the errors go to the log and the window stays open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Worm.Notification;
using Worm.Ui.Core;
using Worm.Ui.Core.Reports;

// ReSharper disable once CheckNamespace
namespace Worm.Ui.Wpf.Controls
{
    public sealed partial class FilterEditorWindow : UiBaseWindow
    {
        public FilterEditorWindow(Window owner)
            : base("FilterEditWindow", owner)
        {
            InitializeComponent();
        }
        public FilterEditorWindow(Window owner, DataSet dataSet)
            : this(owner)
        {
            DataSet = dataSet;
            // ToList puts the data set's report filters into a new list, so adding or removing
            // entries in the editor leaves the set's own collection unchanged, though the filter
            // objects are shared.
            Filters = dataSet.ReportFilters.ToList();
        }

        public FilterEditorWindow(WindowHost owner, List<UiFilter> filters)
            : this(owner)
        {
            Filters = filters;
        }

        public DataSet DataSet { get => filterEditor.DataSet; set => filterEditor.DataSet = value; }
        public List<UiFilter> Filters { get => filterEditor.Filters; set => filterEditor.Filters = value; }

        private void BtnSaveClick(object sender, RoutedEventArgs e)
        {
            var result = Validate();
            if (result.Fail)
            {
                Log.Add(result, true, false, true);
                return;
            }

            DialogResult = true;
            Close();
        }

        private Result Validate()
        {
            var result = new Result();
            // Filters with a null or empty Binding are skipped, so any number of unbound filters
            // pass; two filters bound to "Name" form one group of count 2 and yield one error line
            // listing both texts.
            var v = Filters.Where(f => !string.IsNullOrEmpty(f.Binding)).GroupBy(f => f.Binding).ToArray()
                .Where(fg => fg.Count() > 1).ToArray();
            if (v.Any())
            {
                result.AddError("Nieunikalna wartość dla właściowści 'Pole' dla filtrów:");
                foreach (var item in v)
                {
                    result.AddError("Wartość:" + item.Key + " Filtry:" + string.Join(", ", item.Select(f => f.Text)));
                }
            }
            return result;
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
