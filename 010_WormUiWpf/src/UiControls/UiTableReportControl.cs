/*
 * Loads a report table from the first data set into DataContext and offers refresh and filter
 * buttons; subclasses redraw in RefreshData. CreateContent, the filter button and data-set editing
 * all call SetDataSource, which shows a wait indicator around GetDataSource and logs any failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.Xpf.Bars;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Core.Reports;
using Worm.Ui.Wpf.Forms;
using DataSet = Worm.Ui.Core.Reports.DataSet;

namespace Worm.Ui.Wpf.UiControls
{
	public abstract class UiTableReportControl : UiAnalysisReportControl
	{
		protected abstract void RefreshData();

		protected UiTableReportControl(UiElement uiReport, object dataSource, bool isPreview) : base(uiReport, dataSource, isPreview)
		{
		}

		/// <summary>
		/// When there are parameter filters, loading waits until SetFilters returns true, except in
		/// preview mode, where it loads at once.
		/// </summary>
		public override void CreateContent()
		{
			base.CreateContent();
			if (ParameterFilters.Any())
			{
				WaitWindow.ResetLongOperations();
				if (IsPreviewMode || SetFilters())
				{
					SetDataSource();
				}
			}
			else
			{
				SetDataSource();
			}
		}

		public override void SetDataSource(ICollection<UiFilter> uiFilters)
		{
			base.SetDataSource(uiFilters);
			SetDataSource();
			RefreshData();
		}

		/// <summary>
		/// An exception is logged and DataContext keeps its previous value; EndLongOperation still
		/// runs after the catch.
		/// </summary>
		public override void SetDataSource()
		{
			WaitWindow.BeginLongOperation("Ładowanie danych");
			try
			{
				DataContext = GetDataSource();
			}
			catch (Exception exc)
			{
				Log.Add(new Result().AddError(exc));
			}
			WaitWindow.EndLongOperation();
		}

		/// <summary>
		/// Refresh and data-set editing appear only outside preview mode, and editing also needs
		/// edit rights. The filter button is always added and reloads only if SetFilters returns
		/// true.
		/// </summary>
		public override void LoadBars()
		{
			if (UiBarManager == null)
				return;
			if (!IsPreviewMode)
			{
				UiBarManager.AddButton("Odśwież", CategoryName, Refresh, "refresh", barName: "Operacje użytkownika");
				if (Session.LoggedUser.HasAccess(SystemPermission.RepManagement, AccessRights.EditData))
					CreateDataSetButton();
			}
			UiBarManager.AddButton("Wprowadź filtry", CategoryName, () =>
			{
				if (!SetFilters())
					return;
				SetDataSource();
				Refresh();
			}, "paramSet", displayMode: BarItemDisplayMode.ContentAndGlyph, barName: "Operacje użytkownika");
			base.LoadBars();
		}

		protected override bool EditDataSet()
		{
			if(!base.EditDataSet())
				return false;
			SetDataSource();
			Refresh();
			return true;
		}

		/// <summary>
		/// Returns null when there are no data sets. The GetTable result is logged whether or not
		/// it holds errors.
		/// </summary>
		private DataTable GetDataSource()
		{
			var targetDataSet = DataSets.FirstOrDefault();
			if (targetDataSet == null)
				return null;
			var result = new Result();
			var table = targetDataSet.GetTable(result);
			Log.Add(result);
			return table;
		}

		public override object DataSource => DataSets;
	}
}
