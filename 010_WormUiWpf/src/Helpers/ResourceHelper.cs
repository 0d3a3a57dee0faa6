/*
 * Loads one shared resource dictionary from a XAML file in the assembly and exposes named styles
 * and templates from it as typed properties. The dictionary is created once, when the class is
 * first used, by setting its Source. Each property looks up its key on every call and casts with
 * 'as'. A missing key, or a resource of another type, therefore returns null instead of throwing.
 */
using System;
using System.Windows;

namespace Worm.Ui.Wpf.Helpers
{
    public static class ResourceHelper
    {
        /// <summary>
        /// Setting Source loads the XAML at type initialization, so a load failure surfaces as a
        /// TypeInitializationException on first use of any member.
        /// </summary>
        public static readonly ResourceDictionary ResourceDictionary = new ResourceDictionary
                                                                       {
                                                                           Source =
                                                                               new Uri("/Worm.Ui.Wpf;component/UiControls/ControlsResources.xaml",
                                                                            UriKind.RelativeOrAbsolute)
                                                                       };

        public static Style FlatButtonStyle
        {
            get
            {
                return ResourceDictionary["FlatButtonStyle"] as Style;
            }
        }

        public static System.Windows.Controls.ControlTemplate ImageEditMenuTemplate
        {
            get
            {
                return ResourceDictionary["ImageEditMenuTemplate"] as System.Windows.Controls.ControlTemplate;
            }
        }

        public static DataTemplate ColorComboBoxTemplate
        {
            get
            {
                // The key differs from the property name.
                return ResourceDictionary["ColorComboBox"] as DataTemplate;
            }
        }

        public static DataTemplate PivotGridCellTemplate
        {
            get
            {
                return ResourceDictionary["PivotGridCellTemplate"] as DataTemplate;
            }
        }

        public static DataTemplate PivotGridCellImageTemplate
        {
            get
            {
                return ResourceDictionary["PivotGridCellImageTemplate"] as DataTemplate;
            }
        }

        public static DataTemplate PrintGroupRowTemplate
        {
            get
            {
                // The key carries a Custom prefix that the property name lacks.
                return ResourceDictionary["CustomPrintGroupRowTemplate"] as DataTemplate;
            }
        }

        public static DataTemplate GridColumnHeaderToolTip
        {
            get
            {
                return ResourceDictionary["GridColumnHeaderToolTip"] as DataTemplate;
            }
        }

        public static DataTemplate ReportHeaderTemplate
        {
            get
            {
                return ResourceDictionary["ReportHeaderTemplate"] as DataTemplate;
            }
        }
    }
}
