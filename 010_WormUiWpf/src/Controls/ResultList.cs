using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>The messages of the Result in its DataContext (or of the Log's result) with their kind.</summary>
    public class ResultList : UserControl
    {
        private readonly ListView _list = new ListView();

        public ResultList()
        {
            var view = new GridView();
            view.Columns.Add(new GridViewColumn { Header = "Rodzaj", DisplayMemberBinding = new Binding("Type"), Width = 80 });
            view.Columns.Add(new GridViewColumn { Header = "Komunikat", DisplayMemberBinding = new Binding("Text"), Width = 600 });
            _list.View = view;
            Content = _list;
            DataContextChanged += (s, e) =>
                _list.ItemsSource = (DataContext as Result ?? (DataContext as Log)?.Result)?.Messages;
        }

        /// <summary>Scrolls to the newest message.</summary>
        public void MoveLastRow()
        {
            if (_list.Items.Count > 0)
                _list.ScrollIntoView(_list.Items[_list.Items.Count - 1]);
        }
    }
}
