/*
 * Backs a modal dialog that edits one grid column's settings, with the column object as its data
 * context. It also offers the string-valued property paths of the grid's item type and reports
 * whether the column's data type is string. Save and cancel set the dialog result and close.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for ColumnAdvancedSettingsWindow.xaml
    /// </summary>
    public sealed partial class ColumnAdvancedSettingsWindow : UiBaseWindow
    {
        private readonly UiGridControl _grid;
        private readonly Type _dataType;
        public ColumnAdvancedSettingsWindow(Window owner, UiGridControl grid, UiColumnBase column, Type dataType)
            : base("ColumnAdvancedSettingsWindow", owner)
        {
            _grid = grid;
            _dataType = dataType;
            InitializeComponent();
            DataContext = column;
        }

        /// <summary>
        /// Filled on the first read of StringProperties, so the reflection and DbObject query run
        /// once per window.
        /// </summary>
        private string[] stringProperties;
        public string[] StringProperties => stringProperties ?? (stringProperties = LoadStringProperties().ToArray());

        public bool IsString => typeof(string) == _dataType;

        private IEnumerable<string> LoadStringProperties()
        {
            var props = _grid.ItemType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            // Takes the first public instance property whose type is FeatureSet or derives from
            // it; if there is none, no feature paths are produced.
            var featuresSetProp = props.FirstOrDefault(p => typeof(Worm.Features.FeatureSet).IsAssignableFrom(p.PropertyType));
            var features =
                DbObject.Where<Worm.Features.FeatureDef>(fd => fd.ObjectType == _grid.ItemType && fd.ValueType == typeof(string))
                    .GetVector<string>(fd => fd.Shortcut);
            // Each string-valued feature definition for the item type becomes an indexer path,
            // e.g. a FeatureSet property named Features and a shortcut Color give
            // "Features[Color].Value".
            var fset = featuresSetProp != null
                ? features.Select(fs => featuresSetProp.Name + "[" + fs + "].Value")
                : Enumerable.Empty<string>();
            // Feature paths come first in query order, followed by the names of string and enum
            // properties, sorted alphabetically.
            return
                fset.Concat(
                    props.Where(pr => typeof(string) == pr.PropertyType || pr.PropertyType.IsEnum)
                        .Select(propertyInfo => propertyInfo.Name)
                        .OrderBy(name => name));
        }

        private void BtnSaveClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
