/*
 * Hosts a record-editing form inside a bar manager. It shows the current object through a
 * UiFormView and lets the user switch between viewing and editing, save, cancel, step through the
 * rows of the grid it was opened from, and swap in a template designer. OnLoaded wires everything
 * once: data contexts, command requery updates, the attachment tab, the object-change subscription
 * and the navigation buttons. For a top-level form, entering edit mode opens a ScopeUnitOfWork
 * that records the object's original state; saving commits it, cancelling rolls it back, and both
 * end the object's edit. Remote change notifications fill _notifiedObject, which blocks saving a
 * stale copy until the form reloads, and remote locks switch the edit glyph. Closing asks about
 * pending edits or template changes and sets the parent form's Cancel flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.LayoutControl;
using Result = Worm.Result;
using Worm.Authentication;
using Worm.Ui.Core;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using Worm.Ui.Wpf.Attachments;
using Worm.Ui.Wpf.Designer;
using Worm.Ui.Wpf.Reports;
using Worm.Attachments;
using Worm.Ui.Wpf.UiControls;
using Worm.Ui.Wpf.Views;
using Worm.Features;
using DocumentPanel = DevExpress.Xpf.Docking.DocumentPanel;
using Worm.Notification;
using Worm.Revisions;

namespace Worm.Ui.Wpf.Forms
{
	/// <summary>
	/// Interaction logic for UiFormContent.xaml
	/// </summary>
	public sealed partial class UiFormContent : System.ComponentModel.INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Set by SetButtonsVisiblity when the object, IsReadOnly or the grid container forbids
        /// updates; once set, Save returns a new Result without saving anything.
        /// </summary>
        private bool _isReadOnly;
        /// <summary>
        /// Becomes true after any successful save in this form and is never reset here, so it tells
        /// whether at least one save happened.
        /// </summary>
        public bool IsObjectSaved = false;
        /// <summary>
        /// Read only by SetButtonsVisiblity during OnLoaded, so it must be set before the form
        /// loads to hide the toolbar.
        /// </summary>
        public bool IsReadOnly;

		/// <summary>
		/// List of current object to paginate
		/// </summary>
		private IList _objectList;
		/// <summary>
		/// Number of currently shown item
		/// </summary>
		private int _currentObjectIndex;

        /// <summary>
        /// Prevents asking for changes when saved by button
        /// </summary>
        private bool _saveByButtonClick;

        /// <summary>
        /// Object captured on load; its adapter's ObjectChanged event is subscribed and its Id
        /// filters incoming notifications. Navigation and Save and New change the shown object but
        /// do not update this field.
        /// </summary>
        private IDbObject _dbObject;
	    /// <summary>
	    /// Guards OnLoaded so its setup runs only on the first Loaded event, even if the control is
	    /// loaded again later.
	    /// </summary>
	    private bool _firstLoaded;
	    /// <summary>
	    /// Set by SetPreviewMode; hides the save, edit and confirm buttons and makes back/next
	    /// navigation skip the reload.
	    /// </summary>
	    private bool _isPreviewMode;

        /// <summary>
        /// Is Loading object info displayed
        /// </summary>
        private bool _isInfoVisible;

        /// <summary>
        /// Holds the bar manager's child view while the designer replaces it, so CloseDesigner can
        /// put it back.
        /// </summary>
        private UIElement _tabs;
        private DesignPreview _designPreview;
        private AttachmentTab _attachmentTab;
        private BarCheckItem _attachmentButton;
        /// <summary>
        /// Open only while a top-level form edits with the notifier enabled; SaveChanges commits
        /// it, CancelChanges rolls it back, and both set it to null.
        /// </summary>
        private ScopeUnitOfWork _uow;
        /// <summary>
        /// Copy of the object fetched after a remote update notification. While it is set and
        /// differs from the shown object, Save refuses and RefreshGlyph shows the refresh-needed
        /// image; ReloadContent clears it at once and ClearNotifiedObject after a delay.
        /// </summary>
        private IDbObject _notifiedObject;

        #endregion

		/// <summary>
		/// UiFormContent constructor
		/// </summary>
		public UiFormContent()
		{
			InitializeComponent();

            // Setup waits for Loaded, when Parent and the hosted view in barManager.Child can be
            // reached.
            Loaded += OnLoaded;
            SizeChanged += UiFormSizeChanged;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~UiFormContent()
        {
            // Detaches the handler that OnLoaded adds to the static CommandManager event.
            CommandManager.RequerySuggested -= CommandManagerOnRequerySuggested;
        }


        #region Properties
        /// <summary>
        /// When false, OnLoaded closes the parent form after its first setup steps; the rest of
        /// OnLoaded still runs.
        /// </summary>
        internal bool _canLoad = true;
        private System.Guid? _sessionId;
        /// <summary>
        /// An assigned value wins; otherwise the first session id set on a form up the owner chain
        /// is cached. If none is found, null is returned and the lookup repeats on the next read.
        /// Update notifications carrying this id are skipped as this session's own.
        /// </summary>
        public System.Guid? SessionId
        {
            get { return _sessionId ??= GetSessionId(); }
            set { _sessionId = value; }
        }

        public ScopeUnitOfWork UnitOfWork => _uow;

        private bool? _allowChildEdit;
        private bool _allowEdit;

        /// <summary>
        /// For a child form the value is _allowChildEdit when OnLoaded set it, else the owning
        /// UiForm's content AllowEdit, else false. The setter writes only _allowEdit, which only a
        /// top-level form reads.
        /// </summary>
        public bool AllowEdit
        {
            get
            {
                return IsChildFrom ? _allowChildEdit ?? (FormOwner as UiForm)?.ufContent.AllowEdit ?? false : _allowEdit;
            }
            set
            {
                if (value == _allowEdit) return;

                _allowEdit = value;

                OnPropertyChanged(nameof(AllowEdit));
            }
        }
        
        private bool? _isChildFrom;
        /// <summary>
        /// Defaults to whether the parent window has an IUiForm owner; assigning a value overrides
        /// that check.
        /// </summary>
        internal bool IsChildFrom
        {
            get { return _isChildFrom ?? FormOwner != null; }
            set { _isChildFrom = value; }
        }

        /// <summary>
        /// Save shows for an editing top-level form, Edit for a top-level form not editing, Confirm
        /// for an editing child form; preview mode hides all three.
        /// </summary>
        public bool IsVisibleSaveButton => !_isPreviewMode && !IsChildFrom && AllowEdit;
        public bool IsVisibleEditButton => !_isPreviewMode && !IsChildFrom && !AllowEdit;
	    public bool IsVisibleConfirmButton => !_isPreviewMode && IsChildFrom && AllowEdit;

        /// <summary>
        /// Navigation shows only when not editing, when the grid has at least two visible rows, no
        /// double-click action and form navigation allowed, and when the object is not new.
        /// </summary>
        public bool IsVisibleMoveButton => !AllowEdit && DataGrid != null && DataGrid.VisibleRowCount >= 2 &&
                                           DataGrid.UiGridTemplate.DoubleClickAction == null &&
                                           !DataGrid.UiGridTemplate.DisableFormNavigation &&
                                           !(_dbObject?.IsNew ?? false);
        

	    /// <summary>
	    /// With no hosted view this reports true, so load-time code treats a missing view as design
	    /// mode.
	    /// </summary>
	    public bool DesignMode => UiViewContent?.DesignMode ?? true;

        /// <summary>
        /// With no view a fresh empty list is returned, so ForEach and Clear calls on it change
        /// nothing.
        /// </summary>
        public List<UiDataGridControlBase> Grids => UiViewContent?.Grids ?? new List<UiDataGridControlBase>();

	    public UiFormView UiViewContent
	    {
            get { return barManager.Child as UiFormView; }
            set { barManager.Child = value; }
        }

        /// <summary>
        /// ParentForm is the window directly hosting this content; FormOwner is that window's owner
        /// and exists only for forms opened from another form.
        /// </summary>
        private IUiForm ParentForm => Parent as IUiForm;
        private IUiForm FormOwner => (Parent as Window)?.Owner as IUiForm;

        /// <summary>
        /// Grid the form was opened from; it supplies the row list for back/next and is refreshed
        /// after saves. Null for forms not tied to a grid.
        /// </summary>
        internal UiDataGridControlBase DataGrid { get; set; }

        private bool? _isRemotelyLocked;
        /// <summary>
        /// Read once from the shown object's IEditable and cached; ReloadContent and unlock
        /// notifications reset the cache so the next read asks again.
        /// </summary>
        public bool IsRemotelyLocked
        {
            get
            {
                if (!_isRemotelyLocked.HasValue)
                {
                    var editable = UiViewContent?.Object as IEditable;
                    _isRemotelyLocked = editable != null && editable.IsRemotelyLocked;
                }

                return _isRemotelyLocked.Value;
            }
        }

        /// <summary>
        /// The blocked image shows only outside design mode when another session holds the lock.
        /// </summary>
        public ImageSource EditGlyph => WpfProvider.GetResImage(DesignMode == false && IsRemotelyLocked ? "editPositionBlock" : "editPosition");
        /// <summary>
        /// Needs-refresh image when a notified copy exists and CompareDbObjects finds it differs
        /// from the shown object.
        /// </summary>
        public ImageSource RefreshGlyph => WpfProvider.GetResImage(_notifiedObject != null && !CompareDbObjects(UiViewContent.Object as IDbObject, _notifiedObject) ? "refreshNeeded" : "refresh");

        #endregion

        /// <summary>
        /// Runs on the dispatcher because it reads window ownership. It walks Owner links upward
        /// from FormOwner and stops at the first form whose backing field holds an id; reading the
        /// field, not the property, keeps owners from starting lookups of their own.
        /// </summary>
        private System.Guid? GetSessionId()
	    {
            return Dispatcher.Invoke(() =>
            {
                System.Guid? sessionId = null;
                for (var form = FormOwner as UiForm; form != null && sessionId == null; form = form.Owner as UiForm)
                {
                    sessionId = form.ufContent._sessionId;
                }

                return sessionId;
            });
        }

        /// <summary>
        /// Handles event of updating availability of commands
        /// </summary>
        private void CommandManagerOnRequerySuggested(object sender, EventArgs e)
        {
            // Only a visible parent window refreshes. The computed button and glyph properties
            // raise no change of their own, so these notifications make bindings read them again
            // each time commands are requeried.
            if ((ParentForm as Window)?.IsVisible != true) return;

            OnPropertyChanged(nameof(IsVisibleSaveButton));
            OnPropertyChanged(nameof(IsVisibleMoveButton));
            OnPropertyChanged(nameof(IsVisibleEditButton));
            OnPropertyChanged(nameof(IsVisibleConfirmButton));
            OnPropertyChanged(nameof(EditGlyph));
            OnPropertyChanged(nameof(RefreshGlyph));
        }
		
        /// <summary>
        /// Handles the OnLoaded event of the UiFormContent.
        /// </summary>
        /// <param name="se">Source of the event.</param>
        /// <param name="a">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
		private void OnLoaded(object se, RoutedEventArgs a)
		{
		    // Later Loaded events return here, so handlers are not added twice.
		    if (_firstLoaded) return;

            _firstLoaded = true;

            // Bar links bind to this instance before the visibility properties are first raised.
            SetDataContext();

		    // Stretches the view's root grid and gives it a star-sized first column;
		    // ShowAttachmentTab adds its splitter and tab columns after it.
		    UiViewContent.LayoutRootContent.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            UiViewContent.LayoutRootContent.ColumnDefinitions.Add(new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)});
            
		    // No requery subscription in design mode, so button states are not refreshed there.
		    if (!DesignMode)
		    {
		        CommandManager.RequerySuggested += CommandManagerOnRequerySuggested;
		    }

		    if (!_canLoad)
		    {
                ParentForm.Close();
		    }

            // Only DbObject instances are kept; any other object leaves _dbObject null, which
            // turns off notifications, the read-only check, attachments and the revisions button.
            _dbObject = UiViewContent.Object as DbObject;

		    CreateAttachmentTab();
            SubscribeObjectChangeEvent();
            SetNavigationButtons();

            // The first input of the selected tab gets focus now and again whenever the tab
            // changes.
            UiViewContent.TabControl.SelectionChanged += TabControlSelectionChanged;
            FocusTabControlChild(UiViewContent.TabControl.SelectedItem as DXTabItem);

            SetButtonsVisiblity();

            // A top-level form opened already editable starts a unit of work that records the
            // object as an insert.
            if (!IsChildFrom && AllowEdit == true)
            {
                CreateUnitOfWork(true);
            }

            // A child form opened in edit mode runs the before-edit event; a veto sets
            // _allowChildEdit to false, so the child stays read-only though its owner edits.
            if (IsChildFrom && AllowEdit == true)
            {
                _allowChildEdit = !InvokeBeforeEditEvent();
            }

            // Raised last so bindings see the final AllowEdit after a possible child veto.
            OnPropertyChanged(nameof(AllowEdit));
        }

	    /// <summary>
	    /// Read-only applies only when a DbObject is shown, and it hides and disables the whole
	    /// toolbar. The design button appears for users with design rights on a non-internal
	    /// container, print hides without print rights, and revisions shows only for revisable
	    /// objects.
	    /// </summary>
	    private void SetButtonsVisiblity()
	    {
	        if (_dbObject != null && (_dbObject.IsReadOnly || IsReadOnly || (DataGrid != null && DataGrid.UiGridTemplate.Container.CanUpdate == false)))
	        {
	            _isReadOnly = true;
	            toolBar.IsEnabled = false;
	            toolBar.Visible = false;
	        }

	        var user = Session.LoggedUser;
	        if (user != null)
	        {
	            if (user.HasAccess(SystemPermission.DesignForms, AccessRights.Retrieve))
	            {
	                var container = UiViewContent.Container;
	                if (container != null)
	                {
	                    if (container.IsInternal == false)
	                    {
	                        btnDesignMode.IsVisible = true;
	                    }
	                }
	            }

                if (!user.HasAccess(SystemPermission.Reports, AccessRights.Print))
                {
                    btnPrint.IsVisible = false;
                }
            }

            btnRevisions.IsVisible = _dbObject is IRevisable;
        }

	    /// <summary>
	    /// Attachable objects get a hidden attachment tab preloaded with their attachments, plus a
	    /// toggle button that calls ShowAttachmentTab.
	    /// </summary>
	    private void CreateAttachmentTab()
	    {
	        if (_dbObject is IAttachable atacheble)
	        {
	            _attachmentTab = new AttachmentTab(false);
	            _attachmentTab.SetGridContent(atacheble);
	            _attachmentButton = barManager.AddAttachmentButton(ShowAttachmentTab);
	        }
        }

        /// <summary>
        /// Sets DataContext for Bar manager links
        /// </summary>
	    private void SetDataContext()
	    {
	        // Links on both bars bind to this instance, as does the edit button.
	        foreach (BarItemLinkBase link in toolBar.ItemLinks.Concat(navigationBar.ItemLinks))
	        {
	            link.DataContext = this;
	        }

	        btnEdit.DataContext = this;
	    }

        #region HostForms

        /// <summary>
        /// Adds a column to the GridLayout and places the element in it.
        /// </summary>
        private void AddColumn(Grid grid, ColumnDefinition columnDefinition, UIElement element)
        {
            // The new element takes the last column index, so a child's position in Children
            // matches its column only when every child was added this way.
            grid.ColumnDefinitions.Add(columnDefinition);
            grid.Children.Add(element);
            Grid.SetColumn(element, grid.ColumnDefinitions.Count - 1);
        }

        /// <summary>
        /// Creates the splitter.
        /// </summary>
        private static GridSplitter CreateSplitter()
        {
            // A 4-pixel stretched splitter used as the resizable border before the attachment tab.
            var splitter = new GridSplitter();
            splitter.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            splitter.SetValue(WidthProperty, 4.0);
            return splitter;
        }

        #endregion

        /// <summary>
        /// Shows attachment tab
        /// </summary>
        private void ShowAttachmentTab()
        {
            // The toggle state decides whether the tab is added or removed.
            var show = _attachmentButton.IsChecked.GetValueOrDefault();
            var tabCollection = UiViewContent.LayoutRootContent.Children;
            var indexOfTab = tabCollection.IndexOf(_attachmentTab);
            if (show)
            {
                // Adds an auto-width splitter column and then a 400-pixel column for the tab, to
                // the right of the form content.
                AddColumn(UiViewContent.LayoutRootContent, new ColumnDefinition() { Width = GridLength.Auto }, CreateSplitter());
                AddColumn(UiViewContent.LayoutRootContent, new ColumnDefinition() { Width = new GridLength(400) }, _attachmentTab);
            }
            else
            {
                // Removal assumes the tab's child index equals its column index and the splitter
                // sits just before it, as AddColumn placed them.
                tabCollection.RemoveAt(indexOfTab);
                UiViewContent.LayoutRootContent.ColumnDefinitions.RemoveAt(indexOfTab);

                tabCollection.RemoveAt(indexOfTab - 1);
                UiViewContent.LayoutRootContent.ColumnDefinitions.RemoveAt(indexOfTab - 1);
            }
        }

	    /// <summary>
	    /// Queued on the grid's dispatcher and skipped for new objects. A returned row list becomes
	    /// _objectList; if the focused row is in it, back and next are enabled except at the ends,
	    /// so with 5 rows and focus at index 4 next is disabled and back enabled. With no list both
	    /// buttons hide.
	    /// </summary>
	    private void SetNavigationButtons()
	    {
	        DataGrid?.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
	        {
	            if (DataGrid == null || UiViewContent.Object is IDbObject obj && obj.IsNew) return;

	            var list = DataGrid.GetAllFilteredAndSortedRows();
	            if (list != null)
	            {
	                object selectedObj = DataGrid.FocusedRow;
	                _objectList = list;
	                if (_objectList.Contains(selectedObj))
	                {
	                    // Button states change on the form's own dispatcher.
	                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
	                    {
	                        btnNext.IsEnabled = btnBack.IsEnabled = true;
	                        _currentObjectIndex = _objectList.IndexOf(selectedObj);
	                        if (_currentObjectIndex == _objectList.Count - 1) btnNext.IsEnabled = false;
	                        if (_currentObjectIndex == 0) btnBack.IsEnabled = false;
	                    }));
	                }
	            }
	            else
	            {
	                btnNext.IsVisible = btnBack.IsVisible = false; // to not show if there are no items
	            }
	        }));
	    }

        #region Event handling

	    /// <summary>
	    /// Reloads the object from storage and refreshes bindings without rebuilding controls.
	    /// </summary>
	    private void BtnRefreshItemClick(object sender, ItemClickEventArgs e)
	    {
			ReloadContent(true, false);
		}

		/// <summary>
		/// Handles the ItemClick event of the btnEdit control.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">The <see cref="ItemClickEventArgs" /> instance containing the event data.</param>
		private void BtnEditItemClick(object sender, ItemClickEventArgs e)
		{
            // Before-edit handlers can veto. On success the save flag is cleared so closing asks
            // about unsaved changes, and a unit of work records the object as an update.
            if (InvokeBeforeEditEvent())
            {
                return;
            }
            _saveByButtonClick = false;
            AllowEdit = true;
            CreateUnitOfWork(false);
        }

		/// <summary>
		/// Handles the ItemClick event of the BtnSaveAndCloseItemClick control.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">The <see cref="ItemClickEventArgs" /> instance containing the event data.</param>
		private void BtnSaveAndCloseItemClick(object sender, ItemClickEventArgs e)
		{
			// Acts only while editing; the form closes only after a successful save and stays open
			// to show errors otherwise.
			if (!AllowEdit) return;
			_saveByButtonClick = Save().Succeed;
			if (_saveByButtonClick)
			{
				ParentForm.CloseForm(true);
			}
		}

        /// <summary>
        /// Confirm button of a child form; same flow as save and close.
        /// </summary>
        private void BtnOk_OnItemClick(object sender, ItemClickEventArgs e)
		{
			if (!AllowEdit) return;

            _saveByButtonClick = Save().Succeed;
			if (_saveByButtonClick)
			{
				ParentForm.CloseForm(true);
			}
		}

        /// <summary>
        /// Handles the ItemClick event of the BtnSaveItemClick control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="ItemClickEventArgs" /> instance containing the event data.</param>
		private void BtnSaveItemClick(object sender, ItemClickEventArgs e)
		{
			if (!AllowEdit) return;

            // Storing the outcome lets OnClosing skip the save prompt after a successful save.
            _saveByButtonClick = Save().Succeed;
		}
		
        /// <summary>
        /// Shows the previous row of _objectList and updates the buttons; at index 1 it moves to 0
        /// and disables back.
        /// </summary>
        private void BtnBackItemClick(object sender, ItemClickEventArgs e)
		{
			if (DataGrid == null) return;
			if (_currentObjectIndex == 0) return;

			UiViewContent.Object = _objectList[--_currentObjectIndex];
			
			if (_currentObjectIndex < _objectList.Count - 1) btnNext.IsEnabled = true;
			if (_currentObjectIndex == 0)
			{
				btnBack.IsEnabled = false;
			}

			// Focus moves to commit pending editor input, the matching grid row is selected, and
			// the object reloads unless in preview mode.
			MoveFocus();
			SetRowSelected();
			if (!_isPreviewMode)
			{
				ReloadContent(false, false);
			}
		}

		/// <summary>
		/// Queued on the grid's dispatcher so the grid row follows _currentObjectIndex.
		/// </summary>
		private void SetRowSelected()
		{
			DataGrid.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
				new Action(() => { DataGrid.SetRowSelected(_currentObjectIndex); }));
		}

		/// <summary>
		/// Shows the next row of _objectList; with 3 rows at index 1 it moves to 2, enables back
		/// and disables next.
		/// </summary>
		private void BtnNextItemClick(object sender, ItemClickEventArgs e)
		{
			if (DataGrid == null) return;
			if (_currentObjectIndex == _objectList.Count) return;

			if (btnNext.IsEnabled == false)
			{
				btnNext.IsEnabled = true;
			}
			UiViewContent.Object = _objectList[++_currentObjectIndex];
			
			if (_currentObjectIndex > 0) btnBack.IsEnabled = true;
			if (_currentObjectIndex == _objectList.Count - 1)
			{
				btnNext.IsEnabled = false;
			}

			MoveFocus();
			SetRowSelected();

			if (!_isPreviewMode)
			{
				ReloadContent(false, false);
			}
		}

		/// <summary>
		/// Handles the ItemClick event of the BtnSaveAndNewItemClick control.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">The <see cref="ItemClickEventArgs" /> instance containing the event data.</param>
		private void BtnSaveAndNewItemClick(object sender, ItemClickEventArgs e)
		{
            // After a successful save, replaces the hosted view with a form for a new instance of
            // the same type. An Attachment gets a new Attachment tied to the same owning object;
            // other types are created through their resolved type's parameterless constructor.
            if (!AllowEdit) return;
			
            _saveByButtonClick = Save().Succeed;
			if (!_saveByButtonClick) return;

		    // Not awaited; the notified copy clears after the notifier interval.
		    ClearNotifiedObject();

			// Stops here when the hosted object is not a DbObject, leaving the saved view in
			// place.
			if (!(((UiView) barManager.Child).Object is DbObject obj)) return;

			var instance = obj is Attachment att ? new Attachment(att.DbObject, "") : Activator.CreateInstance(UiHelper.ResolveTypeOrCast(obj.GetType().FullName));

            var onAddExpression = SetOnAddExpression(instance);
		    
			// The on-add expression moves to the new view so a later Save and New can apply it
			// again.
			UiFormView form = UiView.WpfProvider.CreateFormView(instance, barManager, false);
			form.OnAddExpression = onAddExpression;
			barManager.Child = form;
		}

	    /// <summary>
	    /// Returns the view's on-add expression, empty when there is no view. When it is non-empty
	    /// and a grid exists, it is passed with the new instance and the grid's data context to
	    /// TryCopyObjectPropertyValue.
	    /// </summary>
	    private string SetOnAddExpression(object instance)
	    {
	        var expression = "";

	        var uiFormView = UiViewContent;
	        if (uiFormView == null) return expression;

            expression = uiFormView.OnAddExpression;
			if (!string.IsNullOrEmpty(expression))
			{
			    if (DataGrid != null)
			    {
			        UiControlCore.TryCopyObjectPropertyValue(expression, instance, DataGrid.DataContext);
			    }
			}

	        return expression;
	    }

	    private void BtnResetWindowStateItemClick(object sender, ItemClickEventArgs e)
	    {
	        ParentForm.State.Reset();
        }
		
		/// <summary>
		/// True only for ITemporary objects still flagged as temporary; OnClosing deletes these
		/// when the close proceeds.
		/// </summary>
		private bool IsObjectTemp()
		{
			return UiViewContent.Object is ITemporary temp && temp.IsTemp;
		}

        #region Print

	    /// <summary>
	    /// Opens the print window modally for the shown object.
	    /// </summary>
	    private void BtnPrintItemClick(object sender, ItemClickEventArgs e)
	    {
	        new UiPrintsWindow(UiViewContent.Object).ShowDialog();
        }

        #endregion

        #region Designer

        /// <summary>
        /// Hides both bars and the attachment button; a top-level form also disables the other
        /// document panels, passing its own Name.
        /// </summary>
        private void DisableContent()
        {
            toolBar.Visible = false;
            navigationBar.Visible = false;

            if (_attachmentButton != null)
            {
                _attachmentButton.IsVisible = false;
            }

            if (IsChildFrom == false)
            {
                WindowHost.Instance.SetDocumentPanelsEnabled(false, Name);
            }
        }

        /// <summary>
        /// Reverses DisableContent; a top-level form re-enables every document panel.
        /// </summary>
        private void EnableContent()
        {
            toolBar.Visible = true;
            navigationBar.Visible = true;

            if (_attachmentButton != null)
            {
                _attachmentButton.IsVisible = true;
            }

            if (IsChildFrom == false)
            {
                WindowHost.Instance.SetDocumentPanelsEnabled(true);
            }
        }

        /// <summary>
        /// Handles the ItemClick event of the BtnDesignModeItemClick control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="ItemClickEventArgs" /> instance containing the event data.</param>
        private void BtnDesignModeItemClick(object sender, ItemClickEventArgs e)
        {
            // An editing form must leave edit mode first. AskForSave returns false on cancel, a
            // failed save or a vetoed cancel, and that aborts; otherwise edit mode ends.
            if (AllowEdit)
            {
                if (!AskForSave("Przed rozpoczęciem projektowania formularza trzeba zakończyć edycję." + Environment.NewLine))
                {
                    return;
                }
	            AllowEdit = false;
            }

            WaitWindow.BeginLongOperation("Trwa przełączanie w tryb projektanta");
            // The current view is kept in _tabs and the cached template cleared before the
            // designer loads the object and container.
            _tabs = barManager.Child;
            var objectName = ParentForm.ObjectType.Name;
            TemplateProvider.CurrentProvider.ClearTemplateCache(objectName);
            _designPreview = new DesignPreview { Owner = ParentForm as UiForm };
            // When the preview unloads it re-enables the document panels and disposes itself.
            _designPreview.Unloaded += (se, a) =>
            {
                WindowHost.Instance.SetDocumentPanelsEnabled(true);
                ((DesignPreview)se).Dispose();
            };
            // Cancelling the design restores the old view; saving the template also adopts the new
            // container.
            _designPreview.DesignCanceled += se => CloseDesigner(false);
            _designPreview.TemplateSaved += se => CloseDesigner(true);
            _designPreview.SetUserRole(objectName, UiViewContent.Container);
            _designPreview.LoadPreview(UiViewContent.Object, UiViewContent.Container);

            WaitWindow.EndLongOperation();
            _designPreview.ShowToolBar(false);
            // The hosted view is replaced by the preview without its own toolbar, and the form's
            // bars are hidden.
            barManager.Child = null;
            barManager.Child = _designPreview;
            DisableContent();

            // Internal templates cannot be edited: a message shows and the designer closes without
            // saving.
            if (_designPreview.IsInternal)
            {
                UiMessageBox.Show("Nie można edytować szablonu wewnętrznego.", "Brak możliwości edycji", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                CloseDesigner(false);
            }
        }

        /// <summary>
        /// Restores the stored view and clears the template cache. Only after a save is the
        /// designer's container adopted and the controls rebuilt from it after reloading the
        /// object.
        /// </summary>
        private void CloseDesigner(bool isSaved)
        {
            barManager.Child = _tabs;
            if (isSaved) UiViewContent.Container = _designPreview.FormContainer;

            TemplateProvider.CurrentProvider.ClearTemplateCache(ParentForm.ObjectType.Name);
            _designPreview = null;
            EnableContent();

            if (isSaved) ReloadContent(reloadObject: true, createControls: true);
        }

        #endregion

		#endregion

		/// <summary>
		/// Clears the notified copy and the lock cache, optionally reloads the object, and resets
		/// the view's context. It then rebuilds all controls from the container or only refreshes
		/// bindings, and updates the title, navigation, panel visibility and attachment grid.
		/// </summary>
		internal void ReloadContent(bool reloadObject, bool createControls)
		{
		    _notifiedObject = null;
		    _isRemotelyLocked = null;
            if (reloadObject && !DesignMode && UiViewContent.Object is IDbObject obj)
			{
				// Reload errors are ignored, so the form refreshes with the data it has.
				try
				{
					obj.Reload(true);
				}
                catch (Exception)
                {
                }
            }
            UiViewContent.SetContext(UiViewContent.Object);
			if (createControls)
			{
				// Cleanup first detaches grid, object and bar events and removes generated bar
				// items, then the children and tabs are refilled; it does nothing in design mode.
				Cleanup();
				UiViewContent.LayoutRootContent.Children.Clear();
				UiViewContent.TabControl.Items.Clear();
				UiViewContent.FillForm(UiViewContent.Object, false, UiViewContent.Container);
			}
			else
			{
				UiViewContent.Refresh();
			}
			if (ParentForm != null) ParentForm.Title = TypeHelper.Format(UiViewContent.Object, UiViewContent.Container?.Text);
			SetNavigationButtons();
			UiViewContent.SetPanelVisibleBinding();
			_attachmentTab?.SetGridContent(UiViewContent.DataContext as IAttachable);
		}

		#region Buttons methods

		/// <summary>
		/// Saves the current object.
		/// </summary>
		/// <returns>The result of saving the current object.</returns>
		private Result Save()
		{
			// Read-only forms return a new Result without saving.
			if (_isReadOnly) return new Result();
			// Moving focus and posting grid editors pushes pending input into bindings before
			// values are checked.
			MoveFocus();

			var result = new Result();
            var sourceObject = UiViewContent.Object;

            // Required fields are checked first; any error stops the save.
            result.Append(CheckRequiredProperties());
            if (result.Fail) return result;

            if (sourceObject is DbObject current)
			{
			    // Refuses to save while a remote update fetched a copy whose revisable fields
			    // differ, and asks the user to refresh; no pending notification always passes.
			    if (!CompareDbObjects(current, _notifiedObject))
			    {
			        result.AddError("Nie można zapisać obiektu." + Environment.NewLine + "Dane zostały zmienione z innego miejsca lub na innym stanowisku roboczym. Odśwież dane.");
			        Log.Add(result, true, true, false);
			        return result;
			    }
			    

                WaitWindow.BeginLongOperation("Trwa zapisywanie.");
				result = current.Save();
                WaitWindow.EndLongOperation();

				if (result.Succeed)
				{
                    IsObjectSaved = true;
					// Featured objects save each feature after the object, and their results are
					// merged into the save result.
					if (sourceObject.IsFeaturedObject())
                    {
                        var resultFeature = new Result();
                        resultFeature = ((IFeaturable)sourceObject).Features.Aggregate(resultFeature,
                            (current1, feature) => current1 + feature.Save());

                        result += resultFeature;
                    }
                    
                    // With no grid, or a grid whose container has no ItemsSource, the form's
                    // SourceObject reloads from storage here; otherwise the grid reloads its data
                    // on its own dispatcher after RefreshOnAdd.
                    var reloadSourceObject = string.IsNullOrEmpty(DataGrid?.UiGridTemplate.Container.ItemsSource) ? ((DbObject)UiViewContent.SourceObject).Reload(true) : new Result();

                    DataGrid?.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        DataGrid.RefreshOnAdd();
                        if (string.IsNullOrEmpty(DataGrid.UiGridTemplate.Container.ItemsSource) == false)
                        {
                            DataGrid.ReloadData();
                        }
                    }));

                    if (reloadSourceObject.Succeed)
                    {
                        // After the source reloads, it takes the saved object's temporary flags
                        // where they differ.
                        if (current is ITemporary temp && UiViewContent.SourceObject is ITemporary srcTemp)
                        {
                            if (temp.IsTemp != srcTemp.IsTemp)
                            {
                                srcTemp.IsTemp = temp.IsTemp;
                            }
                            if (temp.IsTempNew != srcTemp.IsTempNew)
                            {
                                srcTemp.IsTempNew = temp.IsTempNew;
                            }
                        }
                    }

                }
				else
				{
				    // Errors tied to a property name go to every field control so each can mark
				    // its own field.
				    var propertyErrors = result.Errors.Where(message => message.PropertyName != "");
                    if (propertyErrors.Any())
                    {
                        foreach (var u in WpfProvider.GetChildren(UiViewContent).OfType<UiUserControl>())
                        {
                            u.SetErrorMessage(propertyErrors);
                        }
                    }
                }

			    // For a grid in a window host, the enabled standard filters are built into
			    // pre-filters and passed with the saved object to TryFilterHiddenWarning, and the
			    // result is merged in.
			    if (DataGrid != null && DataGrid.IsWindowHost)
			    {
			        var preFilters = DataGrid.UiGridTemplate.Container.Filters.Where(f => f.IsEnabled && f.Type == UiFilterType.Standard).Select(PreFilterParser.CreateFilter);
			        result += preFilters.TryFilterHiddenWarning(current);
			    }
			}
			else
			{
				// Other objects are saved through a public Save method found by reflection; only a
				// Result return counts, and a missing method is an error.
				var save = sourceObject.GetType().GetMethod("Save");
				if (save != null)
				{
				    if (save.Invoke(sourceObject, null) is Result res)
				    {
				        result += res;
				        if (result.Succeed) IsObjectSaved = true;
                    }
				}
				else
				{
					result.AddError("Save", "Brak metody 'Save' w obiekcie, który nie jest DbObject'em.");
				}
			}
			
			// Success commits the unit of work and ends the object's edit, then reloads the object
			// and leaves edit mode.
			if (result.Succeed)
			{
			    SaveChanges();
				ReloadContent(true, false);
				AllowEdit = false;
			}

			Log.Add(result, result.Fail, true, false);
			return result;
		}

		/// <summary>
		/// Adds an error for each bindable required field that is empty and sets the message on
		/// that field's control.
		/// </summary>
		private Result CheckRequiredProperties()
		{
			var result = new Result();
			foreach (var templateProperty in UiViewContent.UiControls.Where(ct => ct.IsBindable))
			{
			    // Only fields marked ReadWrite (All) are required; writable (Write, also with no
			    // rights entry), read-only or hidden fields never block a save.
			    if (PropertyPermission.Get(templateProperty.ContextType, templateProperty.BindingPropertyName) != PropertyRights.ReadWrite)
			    {
			        continue;
			    }

                var template = templateProperty.ControlTemplate as UiControl;
			    var type = UiControlCore.GetNestedPropertyType(templateProperty.BindingPropertyName, templateProperty.ContextType);
                // Collection properties fail only when a value is present but has no items; a null
                // collection passes.
                if (typeof(IEnumerable).IsAssignableFrom(type))
				{
					if (templateProperty.Value != null && ((IEnumerable)templateProperty.Value).Cast<object>().Any() == false)
						result.AddError(templateProperty.BindingPropertyName, "Lista '" + template.Text + "(" + templateProperty.BindingPropertyName + ")' nie może być pusta");
					continue;
				}

				var defaultValue = TypeHelper.DefaultValue(type);
			    var nullableType = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
			    var isNull = templateProperty.Value == null;

                // Nullable types count as empty when null, other value types when they equal
                // TypeHelper.DefaultValue for their type, and reference types only when null.
                if (type.IsValueType ? nullableType ? isNull : Equals(defaultValue, templateProperty.Value) : isNull)
				{
					var res = new Result().AddError(templateProperty.BindingPropertyName, "Pole '" + template.Text + "(" + templateProperty.BindingPropertyName + ")' jest wymagane");
                    templateProperty.SetErrorMessage(res.Errors);
					result.Append(res);
				}
			}
            Log.Add(result, true, true, false);
            return result;
		}

		/// <summary>
		/// Moving focus forward and then back makes the focused editor lose focus, so input bound
		/// on lost focus reaches the object, and focus returns to the user; PostEditor commits grid
		/// cell edits.
		/// </summary>
		private void MoveFocus()
		{
			WpfProvider.GetChildren(UiViewContent).FirstOrDefault(element => element.IsFocused)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            WpfProvider.GetChildren(UiViewContent).FirstOrDefault(element => element.IsFocused)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            Grids.ForEach(g => g.PostEditor());
		}

		#endregion

	    public void SetResetViewButtonEnabled(bool isEnabled)
        {
            const_Reset.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Grid and object handlers detach at once; the bar manager's detach is queued at Render
        /// priority.
        /// </summary>
        private void UnsubscribeEvents()
        {
            Grids.ForEach(g => g.UnsubscribeEvents());
            UnsubscribeObjectChangeEvent();
            Dispatcher.BeginInvoke(DispatcherPriority.Render,
	            new Action(() =>
	            {
		            barManager.UnsubscribeEvents();
		        }));
        }

        /// <summary>
        /// Clears grids, the navigation list and the control list. On the bar manager's thread it
        /// removes items whose category is set but is not const, the bar captioned Operacje with
        /// its links, and every action link except the design mode button.
        /// </summary>
        private void Cleanup()
        {
            if (DesignMode) return;
            if (UiViewContent == null) return;

            UnsubscribeEvents();
			Grids.Clear();
			_objectList = null;
			UiViewContent.UiControls.Clear();

            if (barManager == null) return;
            barManager.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
				var items = barManager.Items.Where(b => b.CategoryName != null && b.CategoryName != "const").ToArray();
                foreach (var item in items)
                {
					barManager.Items.Remove(item);
				}

				var operations = barManager.Bars.FirstOrDefault(b => b.Caption == "Operacje");
                if (operations != null)
                {
					var links = operations.ItemLinks.ToArray();
					foreach (var link in links)
					{
						operations.ItemLinks.Remove(link);
					}
					barManager.Bars.Remove(operations);
				}

				if (const_Actions.ItemLinks != null)
				{
					var actionsLinks = const_Actions.ItemLinks.ToArray();
					foreach (var link in actionsLinks)
					{
						if (link is BarButtonItemLink barLink && barLink.BarItemName == "btnDesignMode") continue;
						const_Actions.ItemLinks.Remove(link);
					}
				}
			}));
		}

        #region Preview

        /// <summary>
        /// Hides actions, print and reset; afterwards navigation skips reloading.
        /// </summary>
        public void SetPreviewMode()
		{
			btnActions.IsVisible = btnPrint.IsVisible = btnResetWindowState.IsVisible = false;
            _isPreviewMode = true;
        }

		/// <summary>
		/// Fixes the maximum width of the form fields to match the width of the form.
		/// </summary>
		private void UiFormSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (UiViewContent == null) return;
			var tabs = UiViewContent.TabControl.Items.Cast<DXTabItem>().Select(tabItem => tabItem?.Content as ScrollViewer);

			foreach (var scrollType in tabs)
			{
				var grid = scrollType?.Content as Grid;
				// The return ends the whole handler at the first tab without a grid, leaving later
				// tabs unchanged.
				if (grid == null) return;
				var columns = grid.ColumnDefinitions.Count;

				for (var row = 0; row < grid.RowDefinitions.Count; row++)
				{
					foreach (var uiUserControl in grid.Children.OfType<UiUserControl>().Where(uiUserControl =>  Grid.GetRow(uiUserControl) == row))
					{
						var grid1 = uiUserControl.Content as Grid;
						if (grid1 == null || grid1.ColumnDefinitions.Count <= 1) continue;
						var secondFieldColumn = grid1.ColumnDefinitions[1];
						
						// Only controls whose second column is auto-sized are capped.
						if (secondFieldColumn.Width != GridLength.Auto) continue;

					    if (grid1.Children.Cast<FrameworkElement>().FirstOrDefault(child => !(child is TextBlock)) is not { } firstField) continue;
						var width = Math.Ceiling((ActualWidth - 26) / columns);
						var span = Grid.GetColumnSpan(uiUserControl);
						// A span of 0 is treated as 1.
						if (span == 0) span = 1;
						
						var actualWidth = width * span;

						// Widths that would drop below zero become 1.
						secondFieldColumn.MaxWidth = actualWidth - 148 >= 0 ? actualWidth - 148 : 1;
						firstField.MaxWidth = actualWidth - 153 >= 0 ? actualWidth - 153 : 1;
					}
				}
			}
		}

		/// <summary>
		/// Yes saves and returns whether it succeeded. No runs the cancel event, which can veto and
		/// return false, then rolls back and returns true. Cancel or closing the box returns false;
		/// callers proceed only on true. The title is shown without trailing asterisks.
		/// </summary>
		private bool AskForSave(string prefix = null)
		{
			var result = UiMessageBox.Show(prefix + "Czy chcesz zapisać zmiany w formularzu '" + ParentForm.Title.TrimEnd('*') + "'?", "Czy zapisać zmiany?",
				MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
			switch (result)
			{
				case MessageBoxResult.Yes:
				    var succeed = Save().Succeed;
				    ParentForm.ChangesSaved = succeed;
				    return succeed;
				case MessageBoxResult.No:
				    if (InvokeCancelEvent())
				    {
				        return false;
				    }

				    ParentForm.ChangesSaved = false;
                    CancelChanges();
					return true;
			}
			return false;
		}

		private void TabControlSelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
		{
			FocusTabControlChild(e.NewSelectedItem as DXTabItem);
		}
		
		/// <summary>
		/// Focuses the first input of the first field control on the tab, skipping labels, text
		/// blocks and custom controls; queued at Input priority so it runs after the tab content
		/// appears.
		/// </summary>
		private void FocusTabControlChild(ContentControl tabItem)
		{
			var content = tabItem?.Content;
			if (!(content is ScrollViewer selectedTabScrollContent)) return;
			if (!(GetFirstNonLabelElement(selectedTabScrollContent.Content as Grid) is UiUserControl uiUserControl)) return;
			var firstChild = GetFirstNonLabelElement(uiUserControl.Content as Grid);
			if (firstChild == null) return;
			Dispatcher.BeginInvoke(DispatcherPriority.Input, new ThreadStart(() => firstChild.Focus()));
		}

		/// <summary>
		/// Null for a missing or empty panel or one holding only labels; a UiBarManager yields its
		/// child instead of itself.
		/// </summary>
		private static UIElement GetFirstNonLabelElement(Panel grid)
		{
			if (grid == null) return null;
			var children = grid.Children;
			if (children.Count == 0) return null;

			if (children.Cast<UIElement>().FirstOrDefault(child => child is not UiLabelControl && !(child is TextBlock) && !(child is UiCustomCtrl)) is not { } firstElement)
                return null;
			if (firstElement is UiBarManager uiBarManager) return uiBarManager.Child;
			return firstElement;
		}
		#endregion

		/// <summary>
		/// True when either object is null, false when Equals says they are different objects,
		/// otherwise the result of comparing only their revisable fields, so differences in other
		/// fields are not seen.
		/// </summary>
		private static bool CompareDbObjects(IDbObject currentObject, IDbObject notifiedObject)
		{
            if (notifiedObject == null || currentObject == null) return true;

			if (!currentObject.Equals(notifiedObject)) return false;

            return DbObject.FieldsEqual(currentObject, notifiedObject, currentObject.GetRevisableFields());
		}

        #region IDisposable

		/// <summary>
		/// Disposes every grid in the hosted view.
		/// </summary>
		internal void ClearGrids()
		{
			Grids.ForEach(gr => gr.Dispose());
		}

        /// <summary>
        /// Decides ParentForm.Cancel. With the designer visible and a valid template, Yes saves it,
        /// No discards it and Cancel keeps the form open; an invalid template closes only on OK.
        /// Otherwise an unsaved edit prompts through AskForSave, and when not editing Cancel keeps
        /// its prior value.
        /// </summary>
        public void OnClosing()
        {
            if (_designPreview != null && _designPreview.Visibility == Visibility.Visible)
            {
				if (_designPreview.ValidateTemplate().Succeed)
				{
					switch (UiMessageBox.Show("Czy chcesz zapisać zmiany w szablonie formularza?", "Pytanie",
						MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
					{
						case MessageBoxResult.Yes:
							_designPreview.SaveTemplate();
							TemplateProvider.CurrentProvider.ClearTemplateCache(ParentForm.ObjectType.Name);
							ParentForm.Cancel = false;
							break;
						case MessageBoxResult.No:
							ParentForm.Cancel = false;
							break;
						case MessageBoxResult.Cancel:
							ParentForm.Cancel = true;
							break;
					}
				}
				else
				{
					if (UiMessageBox.Show("Szablon zawiera błędy. Czy na pewno chcesz wyjść?" + Environment.NewLine + "Zmiany w szablonie po wyjściu nie zostaną zapisane.", "Pytanie", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
					{
						ParentForm.Cancel = true;
					}
					else
					{
						ParentForm.Cancel = false;
					}
				}
            }
            else
            {
                if (AllowEdit == true && _saveByButtonClick == false)
                    ParentForm.Cancel = !AskForSave();

                // The object-change handler detaches whether or not the close goes ahead.
                UnsubscribeObjectChangeEvent();

	            if (ParentForm.Cancel == false)
	            {
		            // A temporary object is deleted when the form actually closes.
		            if (IsObjectTemp())
		            {
			            ((DbObject) UiViewContent.Object).Delete();
		            }
	            }
            }
        }

        /// <summary>
        /// The bar manager's detach is queued at Render priority; Cleanup then removes the
        /// remaining handlers and items.
        /// </summary>
        public void Dispose()
        {
            Dispatcher.BeginInvoke(new Action(barManager.UnsubscribeEvents), DispatcherPriority.Render);
            Cleanup();
        }

        #endregion

	    /// <summary>
	    /// Acts only while editing; the cancel event can veto. Then edit mode ends, recorded
	    /// changes roll back and the object reloads from storage.
	    /// </summary>
	    private void BtnCancelItemClick(object sender, ItemClickEventArgs e)
	    {
	        if (!AllowEdit)
	        {
	            return;
	        }

	        if (InvokeCancelEvent())
	        {
                return;
	        }

	        AllowEdit = false;
			CancelChanges();
			ReloadContent(true, false);
		}
        /// <summary>
        /// Returns true when editing must be refused; objects that are not DbObjects are never
        /// refused. A pending remote update reloads first so editing starts from current data.
        /// </summary>
        private bool InvokeBeforeEditEvent()
        {
            var dbObject = UiViewContent.Object as DbObject;
            if (dbObject == null)
            {
                return false;
            }

            if (_notifiedObject != null)
            {
	            ReloadContent(true, false);
			}

            return InvokeEvent(dbObject, (ev, res) =>
            {
                ev.OnBeforeEdit(this, new ObjectChangingEventArgs(OperationType.Edit, dbObject, res));
            });
        }

        /// <summary>
        /// Runs the handler with a new Result. Any error is logged and returns true as a veto;
        /// objects without registered events always pass.
        /// </summary>
        private bool InvokeEvent(DbObject dbObject, Action<DbObjectEventBase, Result> eventAction)
        {
            var ev = ObjectEvents.GetInstance(dbObject);
            if (ev != null)
            {
                var result = new Result();
                eventAction(ev, result);
                if (result.Fail)
                {
                    Log.Add(result, true, false, true);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same veto rule as InvokeBeforeEditEvent, for the before-cancel event; non-DbObjects are
        /// never vetoed.
        /// </summary>
        private bool InvokeCancelEvent()
        {
            var dbObject = UiViewContent.Object as DbObject;
            return dbObject != null && InvokeEvent(dbObject, (ev, res) =>
            {
                ev.OnBeforeCancelEdit(this, new ObjectChangingEventArgs(OperationType.Edit, dbObject, res));
            });
        }

        /// <summary>
        /// Refreshes the button bindings first; child forms and a disabled notifier stop there. A
        /// failing BeginEdit is logged and turns edit mode off. Otherwise a unit of work over the
        /// registered adapters records the original state, as an insert when isNew is true and an
        /// update otherwise.
        /// </summary>
        private void CreateUnitOfWork(bool isNew)
        {
            CommandManagerOnRequerySuggested(null, null);

            if (FormOwner != null) return;
            if (!Notifier.IsEnabled) return;

            var editable = UiViewContent.Object as IEditable;
            var editableResult = editable?.BeginEdit();
            if (editableResult != null && editableResult.Fail)
            {
                Log.Add(editableResult, true, false, true);
                AllowEdit = false;
                return;
            }

            _uow = new ScopeUnitOfWork(Notifier.RegisteredAdapters);
            StoreOrginalState(isNew);
        }

        /// <summary>
        /// The main object is recorded with the chosen operation; each related object is recorded
        /// as an update.
        /// </summary>
        private void StoreOrginalState(bool isNew)
        {
            if (UiViewContent.Object is IDbObject dbObj) _uow.Changing(dbObj, isNew ? OperationType.Insert : OperationType.Update);
            if (UiViewContent.Object is IRelatable relatable)
            {
                foreach (var rel in relatable.GetRelated()) _uow.Changing(rel, OperationType.Update);
            }
        }

        /// <summary>
        /// Child forms and a disabled notifier skip this. Otherwise recorded changes roll back with
        /// progress messages in the wait window, then the edit ends.
        /// </summary>
        internal void CancelChanges()
        {
            if (FormOwner != null) return;
            if (!Notifier.IsEnabled) return;

            MoveFocus();
            WaitWindow.BeginLongOperation("Unieważnienie zmian w obiektach");
            _uow?.Rollback(WaitWindow.SetMessage);
            WaitWindow.EndLongOperation();
            _uow = null;

            EndEdit();
        }

        /// <summary>
        /// A failing EndEdit is only logged; the notified copy clears afterward either way.
        /// </summary>
        private void EndEdit()
        {
            var editable = UiViewContent.Object as IEditable;
            var editableResult = editable?.EndEdit();
            if (editableResult != null && editableResult.Fail)
            {
                Log.Add(editableResult, true, false, true);
            }

            ClearNotifiedObject();
        }

        /// <summary>
        /// Not awaited by callers. It clears the copy after one notifier interval, so
        /// IntervalSeconds 5 waits 5000 ms, and an update notification that arrives during that
        /// wait is cleared too.
        /// </summary>
        private async void ClearNotifiedObject()
        {
            await Task.Delay(Notifier.IntervalSeconds * 1000);

            _notifiedObject = null;
        }

        /// <summary>
        /// Child forms and a disabled notifier skip this; otherwise the unit of work commits and
        /// the edit ends.
        /// </summary>
        private void SaveChanges()
        {
            if (FormOwner != null) return;
            if (!Notifier.IsEnabled) return;

            _uow?.Commit();
            _uow = null;

            EndEdit();
        }

        #region Shortcut support

        /// <summary>
        /// When the bound boolean on a save link changes, its item gets Ctrl+S while true and loses
        /// the shortcut while false, so the shortcut follows the binding.
        /// </summary>
        private void SaveButton_OnTargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (!(e.Source is BarButtonItemLink linkObj)) return;
            if (linkObj.Item == null) return;

            linkObj.Item.KeyGesture = (bool)linkObj.GetValue(e.Property) ? new KeyGesture(Key.S, ModifierKeys.Control) : null;
        }

        #endregion

        /// <summary>
        /// Handlers go on the adapter of the object captured on load; UnsubscribeObjectChangeEvent
        /// removes them from the same adapter.
        /// </summary>
        private void SubscribeObjectChangeEvent()
        {
            if (_dbObject != null)
            {
                _dbObject.GetAdapter().ObjectChanged += UiFormObjectChanged;
            }
        }

        private void UnsubscribeObjectChangeEvent()
        {
            if (_dbObject != null)
            {
                _dbObject.GetAdapter().ObjectChanged -= UiFormObjectChanged;
            }
        }

        /// <summary>
        /// Ignored in design mode and for other object ids. A remote Lock reads the newest Load
        /// notification and opens, updates or closes the wait window from its Info text. A remote
        /// Update from another session fetches the stored copy. Unlock and forced unlock reset the
        /// lock cache.
        /// </summary>
        private void UiFormObjectChanged(object sender, ObjectChangedEventArgs args)
        {
            if (GlobalSettings.IsDesign) return;

            if (args.DbObjectId != _dbObject?.Id) return;

            switch (args.Operation)
            {
                case OperationType.Lock:
                    if (!args.IsRemote) { break; }

                    var notification = GetLoadNotification();
                    if (notification == null) { break; }


                    if (string.IsNullOrEmpty(notification.Info))
                    {
                        WaitWindow.EndLongOperation();
                        _isInfoVisible = false;
                    }
                    else
                    {
                        if (_isInfoVisible)
                        {
                            WaitWindow.SetMessage(notification.Info);
                        }
                        else
                        {
                            WaitWindow.BeginLongOperation(notification.Info);
                            _isInfoVisible = true;
                        }
                    }

                    break;
                case OperationType.Update:
                    if (!args.IsRemote) { break; }

                    var adapter = (TableAdapter)sender;
                    // Updates carrying this form's own session id are skipped.
                    if (SessionId.HasValue && args.WorkstationId == SessionId.Value.ToString()) { break; }

                    _notifiedObject = adapter.ObjectType.GetDbObject(args.DbObjectId);
                    break;
                case OperationType.UnLock:
                case OperationType.ForcedUnlock:
                    _isRemotelyLocked = null;
                    break;
            }
        }

        /// <summary>
        /// Newest Load notification for this object's type and id by descending Id, or null if
        /// there is none.
        /// </summary>
        private Worm.Notification.Notification GetLoadNotification()
        {
            var type = _dbObject.GetType().FullName;
            var id = _dbObject.Id;

            return DbObject<Worm.Notification.Notification>.Where(n => n.ObjectType == type && n.ObjectId == id && n.Operation == OperationType.Load)
                                            .OrderByDesc(n => n.Id)
                                            .Get();
        }

        #region Revisions

        /// <summary>
        /// Shows the revision history of the shown object modally, owned by the parent form.
        /// </summary>
        private void BtnShowRevisionsItemClick(object sender, ItemClickEventArgs e)
        {
            var window = new RevisionsWindow(UiViewContent.Object as IRevisable)
            {
                Owner = ParentForm as UiForm
            };

            window.ShowDialog();
        }

        #endregion

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        [Worm.Core.NotifyPropertyChangedInvocator]
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
