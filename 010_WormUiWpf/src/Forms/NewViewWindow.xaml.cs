/*
 * Modal dialog for creating a new view of a given container type, exposing the name, category,
 * category list and data sets for binding. The category normally comes from the current category,
 * but reports get a fixed report category when business objects are in use. OK checks that the
 * name is not empty and that menu-item view types have a category. For reports it also stops when
 * the report-existence check fails, and otherwise it closes with DialogResult true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Worm.Ui.Core;
using Worm.Ui.Core.Reports;

namespace Worm.Ui.Wpf.Forms
{
    /// <summary>
    /// Interaction logic for NewViewWindow.xaml
    /// </summary>
    public partial class NewViewWindow
    {
        private readonly UiContainerType _viewType;
        private static readonly UiContainerType[] _menuViewTypes;

        public NewViewWindow(UiContainerType viewType)
        {
            _viewType = viewType;
            InitializeComponent();
        }

        public string ViewName { get; set; }

        private string _currentCategory;

        public string CurrentCategory
        {
            get => _currentCategory;
            set
            {
                _currentCategory = value;
                OnPropertyChanged(nameof(Category));
            }
        }

        private string _category;

        public string Category
        {
            // Computed by GetCategory on first read and cached in _category, so later reads return
            // the cached value until Category is set explicitly.
            get => _category ?? (_category = GetCategory());
            set => _category = value;
        }

        /// <summary>
        /// Names of all navigation groups except the one named "Ulubione".
        /// </summary>
        public IEnumerable<string> Categories => NavigationGroup.All().GetVector<string>(nameof(NavigationGroup.Name)).Where(c => c != "Ulubione");

        private DbSet<DataSet> _dataSets;

        /// <summary>
        /// Data sets are loaded on first access and reused afterwards.
        /// </summary>
        public DbSet<DataSet> DataSets => _dataSets ?? (_dataSets = DataSet.All().Load());

        public string DataSetName { get; set; }
        public bool IsReport => _viewType == UiContainerType.WormReport;
        public bool IsMenuItem => _menuViewTypes.Contains(_viewType);

        private string GetCategory()
        {
            // Non-report views, and every view when business objects are off, take the current
            // category unchanged.
            if (!IsReport || !WindowHost.UseBusinessObjects) return CurrentCategory;
            return "Raporty Analityczne";
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            var viewName = ViewName;
            if (string.IsNullOrEmpty(viewName))
            {
                UiMessageBox.Show(@"Nazwa wyswietlana dla widoku nie może być pusta.", @"Pusta nazwa", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // A category is required only when the view type is one of the menu view types.
            if (IsMenuItem && string.IsNullOrEmpty(Category))
            {
                UiMessageBox.Show(@"Kategoria nie może być pusta.", @"Pusta kategoria", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (IsReport)
            {
                // For reports the name is checked against existing reports; a failed result is
                // logged and the dialog stays open.
                var result = UiHelper.ReportExists(viewName);
                if (result.Fail)
                {
                    Log.Add(result,true);
                    return;
                }
            }

            DialogResult = true;
            Close();
        }
    }
}
