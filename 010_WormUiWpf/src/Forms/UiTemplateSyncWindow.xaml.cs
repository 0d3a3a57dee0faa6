/*
 * Lists template views from two sources side by side, the default views in the database and the
 * XML template files, so they can be imported, exported or deleted through syncControl. Views is
 * built lazily and cached in _views, sorted by template name. A ViewsChanged event clears the
 * cache and raises a property change, so bindings read a fresh list. A ViewsSynchronized event
 * sets a flag, and TemplatesSynchronized is raised when the window closes only if that flag was
 * set.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DevExpress.Xpf.Bars;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Core;
using Worm.Ui.Core.Templates;
using Worm.Authentication;

namespace Worm.Ui.Wpf.Forms
{
	/// <summary>
	/// Interaction logic for UiTemplateSyncWindow.xaml
	/// </summary>
	public partial class UiTemplateSyncWindow : UiBaseWindow
	{
		private readonly XmlTemplateProvider _xmlProvider = new XmlTemplateProvider(GlobalSettings.TemplatesPath, true);
		public event SyncControlEventHandler TemplatesSynchronized;
		private bool _synchonized;
		SyncItem[] _views;

		public UiTemplateSyncWindow()
		{
			InitializeComponent();
			syncControl.ViewsSynchronized += () => _synchonized = true;
			syncControl.ViewsChanged += OnSyncControlOnViewsChanged;
			Closed += (se, a) =>
			{
				if(_synchonized)
					TemplatesSynchronized?.Invoke();
			};
		}

		public IEnumerable<SyncItem> Views
		{
			// A null _views forces a reload on the next read; ToArray enumerates LoadViews fully,
			// so its finally block runs.
			get { return _views ?? (_views = LoadViews().OrderBy(si => si.TemplateName).ToArray()); }
		}

		private void OnSyncControlOnViewsChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			_views = null;
			// The string must match the property name for bindings to re-read Views.
			OnPropertyChanged("Views");
		}

		private IEnumerable<SyncItem> LoadViews()
		{
			// LoadViews is an iterator, so the wait window opens only when enumeration starts and
			// closes when enumeration ends or is abandoned, which the ToArray in Views ensures.
			WaitWindow.BeginLongOperation("Ładowanie listy szablonów");
			try
			{
			var result = new Result();

			var dbViewsQuery = UserView.LoadDefaultsViews();
			var dbViews = dbViewsQuery.Select(uv => new ViewItem(uv)).ToArray();
			var xmlViews = _xmlProvider.TemplateNames.SelectMany(tm => GetXmlViews(tm, result)).ToArray();
			// Builds the distinct (template, view) pairs from both sources, grouped by template. A
			// pair found on only one side still gets a SyncItem, with null on the other side, e.g.
			// view A of template T that exists only in the database gives SyncItem(T, A, null,
			// dbItem).
			var templateViewNames = dbViews.Select(dv => new {dv.TemplateName, dv.ViewName}).Concat(xmlViews.Select(xv => new {xv.TemplateName, xv.ViewName})).Distinct().GroupBy(vn => vn.TemplateName);
			foreach(var byTemplate in templateViewNames)
			{
				foreach(var viewName in byTemplate)
				{
					// Matching goes by template and view name, so equal view names under
					// different templates stay apart.
					var xml	= xmlViews.FirstOrDefault(v => v.TemplateName == byTemplate.Key && v.ViewName == viewName.ViewName);
					var db	= dbViews.FirstOrDefault(v => v.TemplateName == byTemplate.Key && v.ViewName == viewName.ViewName);
					yield return new SyncItem(byTemplate.Key, viewName.ViewName, xml, db);
				}
			}
			// Messages collected while reading the XML templates are logged once, after every item
			// has been yielded.
			Log.Add(result, false);
			}
			finally
			{
				WaitWindow.EndLongOperation();
			}
		}

		private IEnumerable<ViewItem> GetXmlViews(string templateName, Result result)
		{
			// The file path is built here only to read its last write time, which is stored on
			// each ViewItem.
			var filePath = Path.Combine(GlobalSettings.TemplatesPath, templateName + ".xml");
			var template = _xmlProvider.GetTemplate(templateName, result);
			var xmlDate = File.GetLastWriteTime(filePath);
			// A template with errors still appears, as a single ViewItem with no container and the
			// error flag set.
			if(template.HasErrors)
				yield return new ViewItem(templateName, xmlDate, null, true);
			else
				foreach(var container in template.Containers)
					yield return new ViewItem(templateName, xmlDate, container, false);
		}

		#region Bar item handlers

		private void BtnImportItemClick(object sender, ItemClickEventArgs e)
		{
			// Import requires the Change right and delete requires the Delete right; without the
			// right, only a warning is logged.
			if(!Session.LoggedUser.HasAccess(SystemPermission.TemplateForm, AccessRights.Change))
			{
				Log.Add("Nie masz prawa do modyfikacji szablonów", ResultMessageType.Warning);
				return;
			}
			syncControl.Import();
		}

		private void BtnExportItemClick(object sender, ItemClickEventArgs e)
		{
			syncControl.Export();
		}

		private void BtnExportToXmlItemClick(object sender, ItemClickEventArgs e)
		{
			syncControl.ExportToFile();
		}

		private void BtnDeleteFromDbItemClick(object sender, ItemClickEventArgs e)
		{
			if(!Session.LoggedUser.HasAccess(SystemPermission.TemplateForm, AccessRights.Delete))
			{
				Log.Add("Nie masz prawa do usuwania szablonów", ResultMessageType.Warning);
				return;
			}
			syncControl.DelFromDatabase();
		}

		private void BtnOpenTemplatesFolderItemClick(object sender, ItemClickEventArgs e)
		{
			// Opens the templates folder through the shell.
			Process.Start(new ProcessStartInfo(GlobalSettings.TemplatesPath) { UseShellExecute = true });
		}

		private void BtnRefreshListItemClick(object sender, ItemClickEventArgs e)
		{
			syncControl.RefreshList();
		}

		#endregion
	}
}
