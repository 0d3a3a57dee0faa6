/*
 * Builds a WPF DataTemplate for a detail grid by assembling XAML as text and parsing it at run
 * time. Generate joins the column definitions and table view settings into a GridControl element,
 * wraps it in a DataTemplate that declares every namespace prefix used, then hands the string to
 * XamlReader. CreateTag and CreateAttr are the only string builders: attribute values are
 * XML-escaped, while element content is inserted raw so nested tags stay markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    public class DetailGridDataTemplate
    {
        public static System.Windows.DataTemplate Generate(UiDataGrid detailGrid)
        {
            var columnsTag = CreateColumnsTag(detailGrid);
            var viewTag = CreateViewTag(detailGrid);
            // Columns come before the view inside the grid element; both are property elements of
            // GridControl.
            var gridContent = columnsTag + viewTag;
            var gridTag = CreateGridTag(detailGrid, gridContent);
            var content = CreateTag("DataTemplate", gridTag, "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"", "xmlns:dxe=\"http://schemas.devexpress.com/winfx/2008/xaml/editors\"", 
                "xmlns:wuc=\"clr-namespace:Worm.Ui.Wpf.UiControls\"", "xmlns:dxg=\"http://schemas.devexpress.com/winfx/2008/xaml/grid\"");
            // XamlReader.Parse throws on malformed XAML, and the cast yields null if the root is
            // not a DataTemplate.
            return System.Windows.Markup.XamlReader.Parse(content) as System.Windows.DataTemplate;
        }

        private static string CreateColumnsTag(UiDataGrid detailGrid)
        {
            return CreateTag("dxg:GridControl.Columns", string.Join(Environment.NewLine, CreateColumns(detailGrid.Columns)));
        }

        private static IEnumerable<string> CreateColumns(IEnumerable<Column> columns)
        {
            // A column with a null or empty Mask gets no child content, so only its attributes are
            // emitted.
            return columns.Select(c => CreateTag("dxg:GridColumn", string.IsNullOrEmpty(c.Mask) ? "" : CreateMaskTag(c), CreateAttr("FieldName", c.Binding), 
                CreateAttr("GroupIndex", c.GroupIndex), CreateAttr("ReadOnly", c.IsReadonly), CreateAttr("Header", c.Text), CreateAttr("Width", c.Width)));
        }

        private static string CreateMaskTag(Column column)
        {
            return CreateTag("dxg:GridColumn.EditSettings", CreateTag("dxe:TextEditSettings", "", CreateAttr("Mask", column.Mask), CreateAttr("MaskUseAsDisplayFormat", true)));
        }

        /// <summary>
        /// With no attrs the opening tag keeps a trailing space, e.g. "&lt;a &gt;x&lt;/a&gt;",
        /// which is still valid XML.
        /// </summary>
        private static string CreateTag(string name, string content, params string[] attrs)
        {
            return string.Format("<{0} {1}>{2}</{0}>", name, string.Join(" ", attrs), content);
        }

        private static string CreateGridTag(UiDataGrid detailGrid, string content)
        {
            // Escaping leaves braces and commas untouched, so the Binding markup extension reaches
            // the parser intact; rows bind through the templated parent's DataContext.Row.
            return CreateTag("dxg:GridControl", content, CreateAttr("ShowBorder", false),
                CreateAttr("MaxHeight", 150.0), CreateAttr("FilterString", detailGrid.GridFilter), CreateAttr("ItemsSource", "{Binding Path=DataContext.Row." + detailGrid.Binding + ", RelativeSource={RelativeSource TemplatedParent}}"));
        }

        private static string CreateViewTag(UiDataGrid detailGrid)
        {
            return CreateTag("dxg:GridControl.View", CreateTag("dxg:TableView", "", CreateAttr("ShowHorizontalLines", detailGrid.ShowHorizontalLines), CreateAttr("Name", "tableView"), CreateAttr("ShowIndicator", detailGrid.ShowIndicator), CreateAttr("UseEvenRowBackground", detailGrid.UseEvenRowBackground),
                CreateAttr("ShowTotalSummary", detailGrid.ShowTotalSummary), CreateAttr("ShowVerticalLines", detailGrid.ShowVerticalLines), CreateAttr("ShowAutoFilterRow", detailGrid.ShowAutoFilterRow), CreateAttr("ShowGroupedColumns", detailGrid.ShowGroupedColumns),
                CreateAttr("ShowGroupPanel", detailGrid.ShowGroupPanel), CreateAttr("AutoWidth", detailGrid.AutoWidth), CreateAttr("MultiSelectMode", "Row"), CreateAttr("NavigationStyle", "Row"), CreateAttr("AllowEditing", detailGrid.AllowEdit)));
        }

        private static string CreateAttr(string propName, object value)
        {
            // Escape replaces quotes, ampersands and angle brackets, so a value such as a<b
            // becomes a&lt;b and cannot end the quoted attribute early.
            return string.Format("{0}=\"{1}\"", propName, SecurityElement.Escape(Convert.ToString(value)));
        }
    }
}
