using System;
using System.Windows.Data;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>
    /// Edits the SQL query of the data set in its DataContext (its Query text) with SQL
    /// highlighting; TextChanged tells of every edit.
    /// </summary>
    public class QueryEditorControl : System.Windows.Controls.UserControl
    {
        private readonly CodeEditor _editor = new CodeEditor { ShowLineNumbers = true };

        public QueryEditorControl()
        {
            _editor.SetSyntax("SQL");
            _editor.SetBinding(CodeEditor.TextProperty, new Binding("Query") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            _editor.TextChanged += (s, e) => TextChanged?.Invoke(this, e);
            Content = _editor;
            DataContextChanged += (s, e) => Content = _editor;
        }

        public event EventHandler TextChanged;
    }
}
