/*
 * Combo box edit settings that keep the ComboBoxEdit they are assigned to, so filter code can read
 * and change that editor's selection through IFilterComob.
 */
using System.Collections.Generic;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using System.Linq;

namespace Worm.Ui.Wpf.UiControls
{
    public class FilterComobBoxSettings : ComboBoxEditSettings, IFilterComob
    {
        private ComboBoxEdit _editor;

        public bool MultiChoose { get; set; }

        public Worm.Ui.Core.UiFilter Filter { get; set; }

        /// <summary>
        /// Only selected items that are Tuple&lt;object, string&gt; count, and their first element
        /// is returned.
        /// </summary>
        public IEnumerable<object> Selected => _editor.SelectedItems.OfType<System.Tuple<object, string>>().Select(t => t.Item1);

        protected override void AssignToEditCore(IBaseEdit edit)
        {
            // _editor is null until these settings are assigned to an editor, so Selected,
            // SelectedIndex and SelectAllItems need that assignment first.
            _editor = edit as ComboBoxEdit;
            base.AssignToEditCore(edit);
        }

        public int SelectedIndex
        {
            get { return _editor.SelectedIndex; }
            set { _editor.SelectedIndex = value; }
        }

        public void SelectAllItems()
        {
            _editor.SelectAll();
        }
    }
}
