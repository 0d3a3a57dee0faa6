/*
 * A dockable floating form that edits one object through its ufContent control, which most members
 * simply forward to. The constructor sets the data context and object type, builds the XAML,
 * restores the saved state, gives the form a unique name and runs the form-load hook. Show and
 * ShowDialog store a refresh action and hand the form to WindowHost. Closing raises the
 * application-wide closing event, which can cancel the close. OnClose runs the stored refresh
 * action only when the object was saved.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf.Forms
{
	/// <summary>
	/// Interaction logic for UiDockForm.xaml
	/// </summary>
	public partial class UiDockForm : UiFloatWindow, IDisposable, IUiForm
	{
		private Action _refreshAction;
		private bool _isDisposed;

		/// <summary>
		/// obj must not be null, because GetType is called on it; DataContext is set before
		/// InitializeComponent, so XAML bindings resolve against obj from the start.
		/// </summary>
		public UiDockForm(object obj, UiDataGridControlBase gridControl)
		{
			DataContext = obj;
			ObjectType  = obj.GetType();
			GridControl = gridControl;

			InitializeComponent();
			var uiContent = ufContent;
			uiContent.DataGrid = gridControl;
			State.Restore();

			Name = StringExtension.GetUniqueName("UiForm");

			FormHelper.InvokeOnFormLoad(this, uiContent);

			Loaded += OnLoaded;
		}

		public UiBarManager BarManager
		{
			get { return ufContent.barManager; }
		}

		public System.Collections.Generic.IEnumerable<UiDataGridControlBase> Grids
		{
			get { return ufContent.Grids; }
		}

		public UiDataGridControlBase GridControl { get; }

		public Type ObjectType { get; set; }

		public bool IsObjectSaved
		{
			get { return ufContent.IsObjectSaved; }
		}

		public bool AllowEdit { get; set; }

		public bool ChangesSaved { get; set; }

		public bool IsChildForm { get; set; }

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Dispose sets _isDisposed and suppresses finalization, so after an explicit Dispose this
		/// finalizer does not run it a second time.
		/// </summary>
		~UiDockForm()
		{
			if(!_isDisposed)
				Dispose();
		}

		/// <summary>
		/// Closes form
		/// </summary>
		public void OnClose()
		{
			// The refresh action given to Show or ShowDialog runs after Close, and only when
			// ufContent reports the object as saved; the closed event is raised in every case.
			Close();
			if(IsObjectSaved && _refreshAction != null)
				_refreshAction();
			UiApplicationEvent.OnFormClosed(new UiApplicationEventArgs(this));
		}

		public UiFormView UiViewContent
		{
			get { return ufContent.UiViewContent; }
			set { ufContent.UiViewContent = value; }
		}

		/// <summary>
		/// Reloads content
		/// </summary>
		/// <param name="reloadObject"></param>
		/// <param name="createControls"></param>
		public void ReloadContent(bool reloadObject, bool createControls)
		{
			ufContent.ReloadContent(reloadObject, createControls);
		}

		/// <summary>
		/// Closes form
		/// </summary>
		public void CloseForm(bool saved)
		{
			// ChangesSaved already holds the outcome when WindowHost starts closing the form.
			ChangesSaved = saved;
			WindowHost.Instance.CloseForm(this);
		}

		/// <summary>
		/// Znajduje kontrolkę w oknie po nazwie
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public FrameworkElement FindControl(string name)
		{
			return WpfProvider.FindVisualChildByName<FrameworkElement>(this, name);
		}

		#region OnKeyUp

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);

			// Escape closes the form as not saved.
			if(e.Key == Key.Escape)
				CloseForm(false);
		}

		#endregion

		public void AddItemToTabControl(DXTabItem item)
		{
			ufContent.UiViewContent.AddItemToTabControl(item);
		}

		/// <summary>
		/// Returns true when any FormClosing handler cancelled during the Closing call just made.
		/// </summary>
		public override bool IsClosingDisallowed()
		{
			Closing();
			return Cancel;
		}

		public override void Closing()
		{
			base.Closing();
			// Cancel is reset after base.Closing, so only the application event's args decide it;
			// ufContent.OnClosing still runs when the close is cancelled.
			Cancel = false;

			var args = new UiApplicationEventArgs(this);
			UiApplicationEvent.OnFormClosing(args);
			if(args.Cancel)
				Cancel = true;

			ufContent.OnClosing();
		}

		public override void Show(Action refreshAction = null)
		{
			_refreshAction = refreshAction;
			var wh = WindowHost.Instance;
			wh.AddForm(this);
			wh.BringToFront(this);
		}

		public bool? ShowDialog(Window parentForm, Action refreshAction)
		{
			_refreshAction = refreshAction;
			// parentForm is passed as null when it is not an IUiForm.
			ShowModal(parentForm as IUiForm);
			return true;
		}

		public override void BringToFront()
		{
			var wh = WindowHost.Instance;
			// When the form sits inside a FloatGroup, the whole group is brought to front instead
			// of the form alone.
			wh.BringToFront(Parent is FloatGroup ? (BaseLayoutItem)Parent : this);
		}

		public void Dispose()
		{
			_isDisposed = true;
			ufContent.Dispose();
			GC.SuppressFinalize(this);
		}

		public void SetPreviewMode()
		{
			ufContent.SetPreviewMode();
		}

		/// <summary>
		/// Pulls the form back into the layout area, e.g. Left -10 becomes 16, and Left 1300 with a
		/// layout width of 1200 becomes 1168; a negative Top becomes 0.
		/// </summary>
		public void CorrectPostion()
		{
			var layout = WindowHost.Instance.layoutManager;
			if(Left < 0)
			{
				Left = 16;
			}
			else if(Left > layout.ActualWidth)
			{
				Left = layout.ActualWidth - 32;
			}

			if(Top < 0)
			{
				Top = 0;
			}
			else if(Top > layout.ActualHeight)
			{
				Top = layout.ActualHeight - 32;
			}
		}

		public void HideSaveButtons()
		{
			SetBarItemVisiblity(BarManager, "btnSave");
			SetBarItemVisiblity(BarManager, "btnSaveAndNew");
			SetBarItemVisiblity(BarManager, "btnSaveAndClose");
		}

		private static void SetBarItemVisiblity(UiBarManager barManager, string name, bool isVisible = false)
		{
			// Bar items are matched by Name, and a name with no match is ignored; isVisible
			// defaults to false, which is how HideSaveButtons hides them.
			var barItem = barManager.Items.FirstOrDefault(bt => bt.Name == name);
			if(barItem != null)
				barItem.IsVisible = isVisible;
		}

		#region IUiForm member

		bool IUiForm.IsActive
		{
			get { return IsActive; }
		}

		#endregion
	}
}
