/*
 * Builds an analysis report view on top of its template, which it reads as a UiBaseReport, a
 * UiAnalysisReport or an IQuerableReport as needed. Data sets are fetched once from a queryable
 * template and cached until ClearDataSetsCache is called. Parameter filters come from the base
 * report and from every data set. LoadBars adds a check button and a full-row bar that lists those
 * filters with their values, and UpdateParametersBarList rebuilds that list after the filter
 * dialog closes. Filters are saved or removed per data set under the report's name, and SetDataSet
 * must run first so that each filter points at its data set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using Worm.Ui.Core;
using Worm.Ui.Core.Reports;
using Worm.Ui.Wpf.Reports;
using Worm.Ui.Wpf.Views;
using DataSet = Worm.Ui.Core.Reports.DataSet;

namespace Worm.Ui.Wpf.UiControls
{
    public abstract class UiAnalysisReportControl : UiViewUserControl
    {
        private const string ParametersListCaption = "Lista filtrów";
        private const string ParametersListItemName = "bsiParameters";

        /// <summary>
        /// Null means the data sets are not loaded yet, so clearing it makes the next DataSets
        /// access fetch them again.
        /// </summary>
        private DataSet[] _dataSets;

        protected UiAnalysisReportControl()
        {
        }

        protected UiAnalysisReportControl(UiElement uiReport, object dataSource, bool isPreview)
            : base(uiReport, dataSource, isPreview)
        {
        }

        protected internal UiAnalysisReport UiAnalysisReport => ControlTemplate as UiAnalysisReport;

        public IQuerableReport IQuerableReport => ControlTemplate as IQuerableReport;

        protected internal IEnumerable<UiFilter> ParameterFilters
        {
            get
            {
                // Base report parameters are always included, and data set parameters are added
                // only for a queryable template. The same parameter can appear more than once, so
                // callers apply Distinct with UiFilterBindingComparer.
                IEnumerable<UiFilter> filters = UiBaseReport.ParameterFilters;
                if (IQuerableReport != null)
                {
                    filters = filters.Concat(DataSets.SelectMany(ds => ds.ParameterFilters));
                }

                return filters;
            }
        }


        /// <summary>
        /// Each read builds a new template from the current filter values, so assigning it again is
        /// how the bar picks up changed values.
        /// </summary>
        private DataTemplate ParametersList
        {
            get
            {
                var sp = new FrameworkElementFactory(typeof(StackPanel));
                sp.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
                sp.AppendChild(CreateLabelElement("Wartości filtrów", "Lista wartości filtrów o typie Parametr. Zmiana parametrów za pomocą 'Wprowadź filtry'"));
                // Filters that the binding comparer treats as equal are shown once, even when the
                // base report and several data sets share them.
                foreach (var uiParam in ParameterFilters.Distinct(new UiFilterBindingComparer()))
                {
                    var preFilter = uiParam.CreatePreFilter();
                    // A filter without a pre-filter has no field type to decide its editor, so it
                    // is left off the list.
                    if (preFilter == null)
                    {
                        continue;
                    }

                    // label
                    sp.AppendChild(CreateLabelElement(uiParam.Text, uiParam.Description ?? uiParam.Text));

                    // value
                    var isBool = preFilter.FieldType == typeof(bool);
                    var valueElement = new FrameworkElementFactory(isBool ? typeof(CheckEdit) : typeof(Label));
                    if (isBool)
                    {
                        // IsChecked is true only for a DisplayValue of "true" in any case, and
                        // false for any other text. A null DisplayValue gives null, which leaves
                        // the box indeterminate.
                        valueElement.SetValue(CheckEdit.IsCheckedProperty, uiParam.DisplayValue?.Equals("true", System.StringComparison.InvariantCultureIgnoreCase));
                        valueElement.SetValue(BaseEdit.IsReadOnlyProperty, true);
                    }
                    else
                    {
                        valueElement.SetValue(ContentProperty, uiParam.DisplayValue);
                    }

                    valueElement.SetValue(FontWeightProperty, FontWeights.Bold);
                    valueElement.SetValue(ForegroundProperty, System.Windows.Media.Brushes.Green);
                    sp.AppendChild(valueElement);
                }

                return new DataTemplate { VisualTree = sp };
            }
        }

        /// <summary>
        /// The text gets a trailing colon; for example "Amount" is shown as "Amount:".
        /// </summary>
        private static FrameworkElementFactory CreateLabelElement(string content, string tootTip)
        {
            var label = new FrameworkElementFactory(typeof(Label));
            label.SetValue(ContentProperty, content + ":");
            label.SetValue(ToolTipProperty, tootTip);
            return label;
        }

        public override void LoadBars()
        {
            // Toggling this button rebuilds the parameter list, so it reflects the latest values.
            var parameterBarItem = UiBarManager.AddCheckButton(ParametersListCaption, "Operacje użytkownika", UpdateParametersBarList, "collection", "Wyświetla\\ukrywa listę wartości filtrów o typie Parametr.", null, BarItemDisplayMode.ContentAndGlyph, "Operacje użytkownika");
            var barStaticItem = new BarStaticItem
            {
                ContentTemplate = ParametersList,
                ToolTip = ParametersListCaption,
                Name = ParametersListItemName
            };

            var parametersBar = new DevExpress.Xpf.Bars.Bar
            {
                IsMultiLine = true,
                IsMainMenu = true,
                AllowQuickCustomization = DevExpress.Utils.DefaultBoolean.True,
                Caption = ParametersListCaption,
                ShowDragWidget = false,
                UseWholeRow = DevExpress.Utils.DefaultBoolean.True
            };

            // If no button is returned, the bar gets no visibility binding and stays visible.
            if (parameterBarItem != null)
            {
                // The button starts checked only when parameters exist, so reports without
                // parameters open with the bar hidden.
                parameterBarItem.IsChecked = ParameterFilters.Any();
                parametersBar.SetBinding(BarItemLinkHolderBase.VisibleProperty, new Binding("IsChecked") { Source = parameterBarItem });
            }

            parametersBar.ItemLinks.Add(barStaticItem);
            UiBarManager.Bars.Add(parametersBar);
            // The row is set after the bar is added, so Count - 1 puts the bar on its own last
            // row.
            parametersBar.DockInfo = new DevExpress.Xpf.Bars.BarDockInfo(parametersBar) { Row = UiBarManager.Bars.Count - 1 };
        }

        private void UpdateParametersBarList()
        {
            // The bar is looked up by caption and the item by name. If either is missing, nothing
            // changes.
            var parametersBarItemLink = UiBarManager.GetBar(ParametersListCaption)?.ItemLinks
                .FirstOrDefault(i => i is BarStaticItemLink si &&
                                     si.Item.Name == ParametersListItemName);

            if (parametersBarItemLink is BarStaticItemLink item)
            {
                item.Item.ContentTemplate = ParametersList;
            }
        }

        /// <summary>
        /// A template that is not queryable gets an empty array, so UiFilters and the data set
        /// parameters yield nothing.
        /// </summary>
        public DataSet[] DataSets => _dataSets
                                     ?? (_dataSets = IQuerableReport != null
                                         ? DataSet.GetDataSets(IQuerableReport, UiBaseReport.Name).ToArray()
                                         : new DataSet[0]);

        public override string PrintParametersText
        {
            get
            {
                // DisplayValue falls back to the pre-filter's DisplayText. For example, the base
                // text "Period 2020" plus a parameter "Region North" gives "Period 2020, Region
                // North".
                var parametersText = string.Join(", ",
                    ParameterFilters.Distinct(new UiFilterBindingComparer())
                        .Select(pf => pf.Text + " " + (pf.DisplayValue ?? pf.CreatePreFilter()?.DisplayText)));

                return string.Join(", ", base.PrintParametersText, parametersText);
            }
        }

        /// <summary>
        /// Only report filters from the data sets count here; parameter filters are exposed through
        /// ParameterFilters.
        /// </summary>
        public override IEnumerable<UiFilter> UiFilters => DataSets.SelectMany(ds => ds.ReportFilters);

        protected internal UiBaseReport UiBaseReport => ControlTemplate as UiBaseReport;

        public override void SetDataSource(ICollection<UiFilter> uiFilters)
        {
            // Each data set's current filters are saved before listeners are told that the filter
            // changed.
            DataSets.ForEach(ds => ds.SaveFilters(UiBaseReport.Name));

            OnFilterChanged(this);
        }

        public override void SetFilterType(FilterBase preFilter)
        {
            // Only Default becomes Optional; every other filter type is kept.
            if (preFilter.Type == UiFilterType.Default)
            {
                preFilter.Type = UiFilterType.Optional;
            }
        }

        /// <summary>
        /// Returns false when there are no parameters to set. Without a WPF Application it returns
        /// true without showing a dialog.
        /// </summary>
        protected virtual bool SetFilters()
        {
            if (!ParameterFilters.Any())
            {
                return false;
            }

            if (Application.Current == null)
            {
                return true;
            }

            // Filters are linked to their data sets before the dialog can edit them.
            SetDataSet();
            var setParameterFilterWindow = new SetParameterFilterWindow(WindowHost.Instance, this);
            setParameterFilterWindow.ShowDialog();
            var result = setParameterFilterWindow.DialogResult == true;
            // Filters are saved only when the dialog is accepted, but the bar list is refreshed
            // either way.
            if (result)
            {
                DataSets.ForEach(ds => ds.SaveFilters(UiBaseReport.Name));
            }

            if (UiBarManager != null)
            {
                UpdateParametersBarList();
            }

            return result;
        }

        protected void CreatePreFilters()
        {
            // Pre-filters are created only after each filter knows its data set.
            SetDataSet();
            UiPreFilters.CreatePreFilters(this);
        }

        public void ClearDataSetsCache()
        {
            _dataSets = null;
        }

        public virtual void SetDataSource()
        {
        }

        /// <summary>
        /// Returns false once the data set window closes, whatever was done in it.
        /// </summary>
        protected virtual bool EditDataSet()
        {
            var setDataSetWindow = new DataSetsWindow(WindowHost.Instance, this);
            setDataSetWindow.ShowDialog();
            return false;
        }

        public void SaveParams(int? userId = null)
        {
            foreach (var ds in DataSets)
            {
                // WithParameters mode also stores parameter values, for the given user when one is
                // passed.
                ds.SaveFilters(UiBaseReport.Name, SaveParamMode.WithParameters, userId);
            }
        }


        public void RemoveParams(int userId)
        {
            foreach (var ds in DataSets)
            {
                ds.RemoveFilters(UiBaseReport.Name, userId);
            }
        }

        protected void CreateDataSetButton()
        {
            UiBarManager.AddButton("Zestawy danych", CategoryName, () => EditDataSet(), "database",
                "Otwiera okno edycji zestawów danych", (KeyGesture)null, BarItemDisplayMode.ContentAndGlyph, "Operacje administracyjne");
        }

        protected void SetDataSet()
        {
            // Each filter gets the data set whose Name matches its DataSetName, or null when none
            // matches.
            UiFilters.ForEach(f => f.DataSet = DataSets.FirstOrDefault(ds => ds.Name == f.DataSetName));
        }
    }
}
