/*
 * A WPF window that shows one object through its content control `ufContent`, together with the
 * grid control passed in, for viewing or editing. A read-only flag reaches the child controls
 * through an inherited attached property. When the window loads, that property is bound to the
 * inverse of the content's `AllowEdit`. Application-wide events are raised when the content loads,
 * when the window is closing and after it closes. Handlers of the closing event can cancel the
 * close. A refresh callback stored by `Show` or `ShowDialog` runs after closing, but only if the
 * object was saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf.Forms {
    public partial class UiForm : UiBaseWindow, IDisposable, IUiForm {
        /// <summary>
        /// Because of `Inherits`, a value set on the window flows down to its descendants. The
        /// change callback then runs on each element that receives the new value.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.RegisterAttached("IsReadOnly", typeof(bool), typeof(UiForm),
            new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.Inherits,
                ReadOnlyPropertyChanged));

        public UiForm() {
            InitializeComponent();
        }

        /// <summary>
        /// `DataContext` and `GridControl` are set before `InitializeComponent`.
        /// `ufContent.DataGrid` can only be assigned after it, because `ufContent` is created by
        /// that call. The window name is made unique with `GetUniqueName`.
        /// </summary>
        public UiForm(object obj, UiDataGridControlBase gridControl) : base(obj.GetType().Name) {
            DataContext = obj;
            ObjectType = obj.GetType();
            GridControl = gridControl;
            InitializeComponent();
            ufContent.DataGrid = gridControl;
            Name = "UiForm".GetUniqueName();
            this.InvokeOnFormLoad(ufContent);
            Loaded += OnLoaded;
        }

        public Type ObjectType { get; set; }

        public bool IsObjectSaved {
            get { return ufContent.IsObjectSaved; }
        }

        public bool AllowEdit { get; set; }

        public bool ChangesSaved { get; set; }

        public UiDataGridControlBase GridControl { get; }

        public UiFormView UiViewContent {
            get { return ufContent.UiViewContent; }
            set { ufContent.UiViewContent = value; }
        }

        public bool Cancel { get; set; }

        public bool IsChildForm {
            get { return ufContent.IsChildFrom; }
            set { ufContent.IsChildFrom = value; }
        }

        public bool IsAdapterReadOnly {
            // The value is worked out once and cached in `_isAdapterReadOnly`. It is false when
            // `ObjectType` is null, as it is after the parameterless constructor.
            get { return _isAdapterReadOnly ?? (_isAdapterReadOnly = ObjectType != null && Factory.GetTableAdapter(ObjectType).IsReadOnly).Value; }
        }

        public IEnumerable<UiDataGridControlBase> Grids {
            get { return ufContent.Grids; }
        }

        public UiBarManager BarManager {
            get { return ufContent.barManager; }
        }

        /// <summary>
        /// The finalizer disposes `ufContent` unless `Dispose` has already run.
        /// </summary>
        ~UiForm() {
            if (!_isDisposed) {
                Dispose();
            }
        }

        public static bool GetIsReadOnly(DependencyObject control) {
            return (bool)control.GetValue(IsReadOnlyProperty);
        }

        public static void SetIsReadOnly(DependencyObject control, bool value) {
            control.SetValue(IsReadOnlyProperty, value);
        }

        private static void ReadOnlyPropertyChanged(DependencyObject control, DependencyPropertyChangedEventArgs e) {
            var element = control as UiUserControl;
            if (element != null) {
                // A control whose template is marked `AlwaysEditable` keeps its current read-only
                // state. An `ICustomControl` is updated either way.
                if (element.ControlTemplate?.AlwaysEditable != true) {
                    element.IsReadOnly = (bool)e.NewValue;
                }
            }
            var customControl = control as ICustomControl;
            if (customControl != null) {
                customControl.IsReadOnly = (bool)e.NewValue;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            // This binding sets `IsReadOnly` to the inverse of `ufContent.AllowEdit`. For example,
            // with `AllowEdit` false, the next line sets `ufContent.AllowEdit` to false, so
            // `IsReadOnly` becomes true and spreads to the descendants.
            SetBinding(IsReadOnlyProperty, new System.Windows.Data.Binding("AllowEdit") {
                Source = ufContent,
                Converter = InverseBooleanConverter.Instance
            });
            ufContent.AllowEdit = AllowEdit;
            ufContent.Loaded += (ufSender, uFe) => {
                UiApplicationEvent.OnFormLoaded(new UiApplicationEventArgs(this));
            };
            // A child form opened for editing switches each of its grids into editing.
            if (IsChildForm && ufContent.AllowEdit)
                ufContent.Grids.ForEach(g => g.AllowEditingChanged(true));
        }

        public void ReloadContent(bool reloadObject, bool createControls) {
            ufContent.ReloadContent(reloadObject, createControls);
        }

        public void CloseForm(bool saved) {
            ChangesSaved = saved;
            Close();
        }

        public FrameworkElement FindControl(string name) {
            return this.FindVisualChildByName<FrameworkElement>(name);
        }

        public void Show(Action refreshAction = null) {
            _refreshAction = refreshAction;
            base.Show();
        }

        public bool? ShowDialog(Window parentForm, Action refreshAction = null) {
            _refreshAction = refreshAction;
            if (parentForm != null) {
                Owner = parentForm;
                // If the parent form's adapter is read-only, this form is not treated as a child
                // form.
                if ((parentForm as UiForm)?.IsAdapterReadOnly ?? false)
                    IsChildForm = false;
            }
            BringToFront();
            ShowInTaskbar = false;
            return ShowDialog();
        }

        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
            Close();
            if (IsObjectSaved) {
                _refreshAction?.Invoke();
            }
            UiApplicationEvent.OnFormClosed(new UiApplicationEventArgs(this));
            ufContent.ClearGrids();
        }

        protected override void OnClosing(CancelEventArgs e) {
            // `Cancel` is reset on every call, so a veto from an earlier attempt does not block
            // this close.
            Cancel = false;
            var eventArgs = new UiApplicationEventArgs(this);
            UiApplicationEvent.OnFormClosing(eventArgs);
            if (eventArgs.Cancel)
                Cancel = true;
            ufContent.OnClosing();
            // Whatever `Cancel` holds at this point decides whether WPF cancels the close.
            e.Cancel = Cancel;
            base.OnClosing(e);
        }

        protected override void OnKeyUp(KeyEventArgs e) {
            base.OnKeyUp(e);
            // Escape closes the form with `ChangesSaved` false. It is ignored while the content is
            // in edit mode, or when the view's container sets `DoNotCloseOnEsc`.
            if (e.Key == Key.Escape) {
                if (ufContent.AllowEdit)
                    return;
                if (ufContent.UiViewContent?.Container?.DoNotCloseOnEsc == true)
                    return;
                CloseForm(false);
            }
        }

        public void AddItemToTabControl(DXTabItem item) {
            ufContent.UiViewContent.AddItemToTabControl(item);
        }

        public bool IsClosingDisallowed() {
            // This runs the same closing logic, including raising the closing event, on a
            // throwaway argument without closing the window. It then reports whether any step
            // asked to cancel.
            OnClosing(new CancelEventArgs());
            return Cancel;
        }

        public void CorrectPostion() {
            return;
        }

        public void Dispose() {
            // The flag is set first so the finalizer will not dispose a second time.
            // `SuppressFinalize` then removes the finalizer call altogether.
            _isDisposed = true;
            ufContent.Dispose();
            GC.SuppressFinalize(this);
        }

        bool IUiForm.IsActive {
            get { return IsActive; }
        }

        /// <summary>
        /// This explicit interface member forwards to the window's own `Close`.
        /// </summary>
        void IForm.Close() {
            Close();
        }

        private Action _refreshAction;
        private bool _isDisposed;
        private bool? _isAdapterReadOnly;
    }
}
