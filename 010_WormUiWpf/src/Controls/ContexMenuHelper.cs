using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>Context menus of the query editors that insert variables into the text.</summary>
    public static class ContexMenuHelper
    {
        /// <summary>The global variables a report query may use (replaced when the query runs).</summary>
        public static readonly IDictionary<string, string> GlobalVariables = new Dictionary<string, string>
        {
            { "@@User.Id", "Id zalogowanego użytkownika" },
            { "@@User.Name", "Nazwa zalogowanego użytkownika" },
            { "@@Today", "Dzisiejsza data" },
            { "@@Now", "Bieżąca data i czas" }
        };

        /// <summary>The "Globalne" menu: clicking a variable inserts it at the editor's caret.</summary>
        public static MenuItem CreateGlobalMenuItem(CodeEditor editor) =>
            new MenuItem
            {
                Header = "Globalne",
                ItemsSource = GlobalVariables.Select(gv =>
                {
                    var item = new MenuItemExt { Header = CreateItemHeader(gv.Value, "=", gv.Key), Value = gv.Key };
                    item.Click += (s, e) => InsertText(editor, (MenuItemExt)s);
                    return item;
                }).ToList()
            };

        /// <summary>e.g. "Dzisiejsza data = @@Today".</summary>
        public static string CreateItemHeader(string description, string separator, string key) => $"{description} {separator} {key}";

        public static void InsertText(CodeEditor editor, MenuItemExt item)
        {
            if (string.IsNullOrEmpty(item.Value) || editor.IsReadOnly)
                return;
            var offset = editor.CaretOffset;
            editor.Document.Insert(offset, item.Value);
            editor.CaretOffset = offset + item.Value.Length;
            editor.Focus();
        }
    }
}
