/*
 * Binds a script editor to the events of the BusinessObject found in DataContext, doing its setup
 * once, on the first Loaded. LoadObjectEvent must run first. It attaches or reuses the object's
 * ObjectEvents and builds a DbObjectActionEvents whose WorkScript stays in step with the editor
 * text. Each ribbon button inserts the code of one event type through a shared list of
 * DbObjectEventItem and then moves the caret into the new method. Every text change copies the
 * script back into ObjectEvents, notifies the business object and raises Refresh. Validate
 * compiles the full script and logs the result.
 */
namespace Worm.Ui.Usability.CustomControls
{
    using DevExpress.Xpf.Bars;
    using ICSharpCode.AvalonEdit;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using Worm.Ui.Core;
    using Worm.Ui.Wpf;
    using Worm.Ui.Wpf.Controls;
    using TextEditor = ICSharpCode.AvalonEdit.TextEditor;

    /// <summary>
    /// Interaction logic for DbEventControl.xaml
    /// </summary>
    public partial class DbEventControl :  ICustomControl
    {
        /// <summary>
        /// Created in LoadObjectEvent from the table adapter. It holds the working script that
        /// mirrors the editor text, and every DbObjectEventItem shares it.
        /// </summary>
        private DbObjectActionEvents _currentDbObjectActionEvents;
        /// <summary>
        /// The business object's Events instance, which receives the source, usings and product on
        /// each text change.
        /// </summary>
        private ObjectEvents _currentObjectEvents;
        IEnumerable<DbObjectEventItem> _dbObjectEventItems;
        /// <summary>
        /// Stops FormLoaded from wiring handlers twice if Loaded is raised again.
        /// </summary>
        bool _isFirstLoaded = true;
        BusinessObject _businessObject;

        public DbEventControl()
        {
            InitializeComponent();

            // Setup waits for Loaded because it reads DataContext; see FormLoaded.
            Loaded += (se, a) => FormLoaded();
        }

        private void FormLoaded()
        {
            if (DataContext == null)
                return;

            _businessObject = DataContext as BusinessObject;
            if (_businessObject == null)
                return;

            // The flag is checked only after a BusinessObject is found, so a load without one
            // leaves the flag set and lets a later load do the setup.
            if (!_isFirstLoaded)
                return;

            _isFirstLoaded = false;
            _businessObject.Clear();

            LoadObjectEvent();
            sourceCode.EnableCompletion = true;

            // The handler is attached after LoadObjectEvent has set the text, so showing the
            // stored script does not write back or notify.
            sourceCode.TextChanged += SourceCodeTextChanged;

            // Must follow LoadObjectEvent, because each item captures _currentDbObjectActionEvents
            // as it is at this point.
            _dbObjectEventItems = CreateDbObjectEventItemSource();

            _currentObjectEvents.Product = ObjectEvents.CurrentProduct;

            if (_currentDbObjectActionEvents != null)
            {
                _currentObjectEvents.Usings = _currentDbObjectActionEvents.GetUsings();
            }

            // Each button maps to one event type, and AddCode looks up the matching item in
            // _dbObjectEventItems.
            btnOnUpdated.ItemClick += (se, a) => AddCode(DbObjectActionEvents.DbObjectActionEventType.OnDbObjectUpdated);
            btnOnUpdating.ItemClick += (se, a) => AddCode(DbObjectActionEvents.DbObjectActionEventType.OnDbObjectUpdating);

            btnOnInserted.ItemClick += (se, a) => AddCode(DbObjectActionEvents.DbObjectActionEventType.OnDbObjectInserted);
            btnOnInserting.ItemClick += (se, a) => AddCode(DbObjectActionEvents.DbObjectActionEventType.OnDbObjectInserting);

            btnOnDeleted.ItemClick += (se, a) => AddCode(DbObjectActionEvents.DbObjectActionEventType.OnDbObjectDeleted);
            btnOnDeleting.ItemClick += (se, a) => AddCode(DbObjectActionEvents.DbObjectActionEventType.OnDbObjectDeleting);

            btnOnBeforeEdit.ItemClick += (se, a) => AddCode(DbObjectActionEvents.DbObjectActionEventType.OnDbObjectBeforeEditMode);
            btnOnBeforeCancel.ItemClick += (se, a) => AddCode(DbObjectActionEvents.DbObjectActionEventType.OnDbObjectBeforeCancelEditMode);

            btnValidate.ItemClick += (se, a) => Validate();
        }

        public bool IsReadOnly
        {
            get { return sourceCode.IsReadOnly; }
            set { sourceCode.IsReadOnly = value; }
        }

        /// <summary>
        /// Eight items, one per event type, each with a display caption. They all share one
        /// DbObjectActionEvents, so code added through any of them lands in the same WorkScript.
        /// </summary>
        private IEnumerable<DbObjectEventItem> CreateDbObjectEventItemSource()
        {
            return new List<DbObjectEventItem> {
                new DbObjectEventItem(_currentDbObjectActionEvents, "Po usunięciu obiektu", DbObjectActionEvents.DbObjectActionEventType.OnDbObjectDeleted),
                new DbObjectEventItem(_currentDbObjectActionEvents, "Przed usunięciem obiektu", DbObjectActionEvents.DbObjectActionEventType.OnDbObjectDeleting),
                new DbObjectEventItem(_currentDbObjectActionEvents, "Po dodaniu obiektu", DbObjectActionEvents.DbObjectActionEventType.OnDbObjectInserted),
                new DbObjectEventItem(_currentDbObjectActionEvents, "Przed dodaniem obiektu", DbObjectActionEvents.DbObjectActionEventType.OnDbObjectInserting),
                new DbObjectEventItem(_currentDbObjectActionEvents, "Po aktualizacji obiektu", DbObjectActionEvents.DbObjectActionEventType.OnDbObjectUpdated),
                new DbObjectEventItem(_currentDbObjectActionEvents, "Przed aktualizacją obiektu", DbObjectActionEvents.DbObjectActionEventType.OnDbObjectUpdating),
                new DbObjectEventItem(_currentDbObjectActionEvents, "Przed przejściem w tryb edycji", DbObjectActionEvents.DbObjectActionEventType.OnDbObjectBeforeEditMode),
                new DbObjectEventItem(_currentDbObjectActionEvents, "Przed anulowaniem trybu edycji", DbObjectActionEvents.DbObjectActionEventType.OnDbObjectBeforeCancelEditMode)
            };
        }

        private void AddCode(DbObjectActionEvents.DbObjectActionEventType eventType)
        {
            // A type with no matching item is ignored.
            var f = _dbObjectEventItems.FirstOrDefault(i => i.Type == eventType);
            if (f == null)
                return;

            AddCode(f);
        }

        /// <summary>
        /// The editor text becomes WorkScript. ObjectEvents then gets that script split into a body
        /// without usings and the usings themselves, plus the current product. This also runs when
        /// AddCode replaces the whole text.
        /// </summary>
        private void SourceCodeTextChanged(object sender, System.EventArgs e)
        {
            if (_currentDbObjectActionEvents != null)
            {
                _currentDbObjectActionEvents.WorkScript = sourceCode.Text;

                _currentObjectEvents.Source = _currentDbObjectActionEvents.GetScriptWithoutUsings();
                _currentObjectEvents.Usings = _currentDbObjectActionEvents.GetUsings();
                _currentObjectEvents.Product = ObjectEvents.CurrentProduct;
                _businessObject.OnEventChanged();
                OnRefresh();
            }
        }

        private void LoadObjectEvent()
        {
            BusinessObject businessObject = DataContext as BusinessObject;

            if (businessObject == null)
                return;

            ObjectEvents objectEvents = businessObject.Events;

            //Dodaj nowy

            if (objectEvents == null)
            {
                businessObject.Events = new ObjectEvents();
                objectEvents = businessObject.Events;
                objectEvents.Type = businessObject.TypeName;
            }

            // The type name is resolved to a type in order to obtain the table adapter behind
            // DbObjectActionEvents.
            var tableAdapter = Factory.GetTableAdapter(UiHelper.ResolveType(businessObject.TypeName));
            _currentDbObjectActionEvents = new DbObjectActionEvents(tableAdapter);

            // New events start from the WorkScript generated by DbObjectActionEvents. Stored
            // events load their Script and copy it into WorkScript, so both agree before editing
            // begins.
            if (objectEvents.IsNew)
            {
                sourceCode.Text = _currentDbObjectActionEvents.WorkScript;
            }
            else
            {
                sourceCode.Text = objectEvents.Script;

                _currentDbObjectActionEvents.WorkScript = sourceCode.Text;
            }

            _currentObjectEvents = objectEvents;
        }

        public void SetCursor(string methodName, TextEditor avalonEdit)
        {
            var index = avalonEdit.Text.IndexOf(methodName, StringComparison.Ordinal);
            if (index < 0)
                return;

            var line = avalonEdit.Document.GetLineByOffset(index).NextLine;

            avalonEdit.ScrollToLine(line.LineNumber);
            avalonEdit.SelectionStart = line.Offset + 1;
            avalonEdit.Focus();
        }

        private void AddCode(DbObjectEventItem item)
        {
            // AddEventCode changes WorkScript. Replacing the editor text with it fires
            // SourceCodeTextChanged, and SetCursor then searches the new text.
            item.AddEventCode();
            sourceCode.Text = _currentDbObjectActionEvents.WorkScript;

            SetCursor(item.GetMethodName(), sourceCode);
        }

        private void Validate()
        {
            if (_currentDbObjectActionEvents == null)
                return;

            // FullScript is compiled, not the editor text alone.
            var compilerResult = Worm.Scripting.ScriptExecuter.Validate(_currentDbObjectActionEvents.FullScript);

            Log.Add(compilerResult, true, false, true);
        }

        public void Connect(object obj, UiCustomControl uiCustomControl)
        {

        }

        public event UiCustomControlEventArgs Refresh;

        /// <summary>
        /// Raised after each text sync so the host can refresh.
        /// </summary>
        public void OnRefresh()
        {
            Refresh?.Invoke();
        }

        public string Caption
        {
            get
            {
                return null;
            }
        }
    }
}
