/*
 * Wraps a report data set as a bindable list item whose IsChoosed flag reads and edits the
 * report's list of chosen data set names. Choosing a set clears the other names unless the report
 * control is a query report, which allows several choices. Each change to IsChoosed clears the
 * control's data set cache, notifies the view and sets IsChoosedChanged. Setting IsChanged raises
 * a change for Name so that the asterisk updates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Worm.Ui.Core.Reports;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Reports
{
    public class DataSetItem : INotifyPropertyChanged
    {
        public readonly DataSet DataSet;
        private readonly UiAnalysisReportControl _analysisReport;
        public DataSetItem(DataSet dataSet, UiAnalysisReportControl analysisReport)
        {
            DataSet = dataSet;
            _analysisReport = analysisReport;
        }

        /// <summary>
        /// True only for a query report control; other controls keep at most one chosen name.
        /// </summary>
        private bool MultiChooseMode
        {
            get { return _analysisReport is UiQueryReportControl; }
        }

        public string Name
        {
            // For example, a set named "Sales" with IsChanged true shows as "Sales*".
            get { return DataSet.Name + (IsChanged ? "*" : ""); }
        }

        public string Description
        {
            get { return DataSet.Description; }
        }

        public bool IsChoosed
        {
            get { return _analysisReport.IQuerableReport.DataSetsNames.Any(ds => ds == DataSet.Name); }
            set
            {
                var dss = _analysisReport.IQuerableReport.DataSetsNames;
                if (value)
                {
                    if (!MultiChooseMode)
                    {
                        // In single-choice mode the list is emptied first, so choosing one set
                        // replaces the earlier choice.
                        dss.Clear();
                    }
                    // This check keeps a name from being added twice when its set is already
                    // chosen.
                    if (!dss.Contains(DataSet.Name))
                    {
                        dss.Add(DataSet.Name);
                    }
                }
                else
                {
                    dss.Remove(DataSet.Name);
                }
                // The cache is cleared before the view is notified, because the chosen names have
                // just changed.
                _analysisReport.ClearDataSetsCache();
                _analysisReport.OnViewHasChanged();
                IsChoosedChanged = true;
            }
        }

        private bool _isChanged;
        public bool IsChanged
        {
            get { return _isChanged; }
            set
            {
                _isChanged = value;
                // Only Name is raised, since the flag is shown through Name's asterisk.
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Set on every IsChoosed write, even one that leaves the list unchanged, and never reset
        /// in this class.
        /// </summary>
        public bool IsChoosedChanged { get; set; }
        public bool WasChanged { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
