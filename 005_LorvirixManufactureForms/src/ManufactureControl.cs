/*
 * Runs manufacturing actions on the rows the host has selected in a list view: work orders,
 * issues, lots, substitutes, production items, BOMs, deleting tree lines, issue quantities and
 * moving stock to work in progress. Connect must be called first, because it keeps the selection
 * that every public action reads. Each action filters that selection by type and then opens a
 * dialog or calls business methods. Messages are gathered in a Result, which is returned or shown
 * in a result window. Refresh is raised through OnRefresh, usually only when a dialog returns
 * true. SetBomLinesNumbers also needs the grid, which only the CustomControl2Args overload of
 * Connect supplies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Windows;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Hydra.Core;
using Hydra.Forte;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Business.Extensions;
using Lorvirix.Manufacture.Forms.BOM;
using Lorvirix.Manufacture.Forms.MRP;
using Lorvirix.Manufacture.Forms.WorkOrders;
using Worm;
using Worm.Authentication;
using Worm.Core;
using Worm.Features;
using Worm.Ui.Core;
using Worm.Ui.Wpf;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.UiControls;
using Worm.Ui.Wpf.Views;

namespace Lorvirix.Manufacture.Forms
{
	public sealed class ManufactureControl : ICustomControl2
	{
		/// <summary>
		/// Raised by OnRefresh so that the host can reload the view after an action has changed
		/// data.
		/// </summary>
		public event UiCustomControlEventArgs Refresh;

		/// <summary>
		/// The selection as it was when Connect ran. It is null until Connect is called, and every
		/// public action reads it.
		/// </summary>
		private ICollection<object> _businessObjects;
		/// <summary>
		/// Set only by the CustomControl2Args overload of Connect; it is null if only the other
		/// overload was used or if args was null.
		/// </summary>
		private IDataGrid _dataGrid;

		public string Caption => "";
		
		public bool IsReadOnly { get; set; }

		public void Connect(object obj, CustomControl2Args args)
		{
			// A null args passes a null custom control on and also leaves the grid null.
			Connect(obj, args?.CustomControl);
			_dataGrid = args?.DataGrid;
		}

		public void Connect(object obj, UiCustomControl uiCustomControl = null)
		{
			// A non-enumerable object is wrapped in a one-element array, so a null obj becomes an
			// array holding a single null.
			IEnumerable<object> collection = (obj as IEnumerable)?.Cast<object>() ?? new[] { obj };

			// ToArray runs CanEdit on every object right away, so one remotely locked object makes
			// the whole Connect throw and leaves the previous selection in place.
			_businessObjects = collection.Where(CanEdit).ToArray();
		}

		/// <summary>
		/// Never returns false. Non-editable objects and unlocked editables both pass, and a
		/// remotely locked editable makes it throw a WormException built from the result of
		/// BeginEdit.
		/// </summary>
		private static bool CanEdit(object obj)
		{
			if (!(obj is IEditable editable))
				return true;

			if (editable.IsRemotelyLocked)
				throw new WormException(editable.BeginEdit());

			return true;
		}

        /// <summary>
        /// Numbers the tree lines in their on-screen order. The cast needs the grid from the
        /// CustomControl2Args overload of Connect. The filter is cleared and all groups are
        /// expanded so that every line becomes a visible row and gets a number, and afterwards the
        /// saved filter is restored and the grid refreshed.
        /// </summary>
        [UsedImplicitly]
		public void SetBomLinesNumbers()
		{
			var uiList = (UiDataGridControlBase) _dataGrid;
			var grid = uiList.GridControl;
			var griFilter = grid.FilterString;
			grid.FilterString = null;
			uiList.ExpandAllGroups();
  
			// ToArray runs the lazy iterator now, while the filter is off; enumerating it after
			// the filter comes back would skip the hidden lines.
			Orderer.Renumber(GetTreeLines().ToArray());

			grid.FilterString = griFilter;
			grid.RefreshData();

			// Walks the visible indexes in order and yields only rows whose object is an
			// ITreeLine; other rows are skipped.
			IEnumerable<ITreeLine> GetTreeLines()
			{
				for (var i = 0; i < grid.VisibleRowCount; i++)
				{
					var rowHandle = grid.GetRowHandleByVisibleIndex(i);
					if (grid.GetRow(rowHandle) is ITreeLine treeLine)
						yield return treeLine;
				}
			}
		}

		/// <summary>
		/// Creates one work order per selected line. A dialog result of false or null counts as a
		/// cancel, and then no refresh is raised.
		/// </summary>
		public void ShowCreateWorkOrders()
		{
			var createWorkOrdersWindow = new CreateWorkOrderWindow(_businessObjects)
			                             {
				                             GenerateType = WorkOrderGenerateType.ManyWorkOrdersOneLine
			                             };
			if (createWorkOrdersWindow.ShowDialog() == true)
				OnRefresh();
		}

		/// <summary>
		/// A Manufacture with a parent id above zero counts as derived, and one with a null or zero
		/// parent id counts as main. Parent ids {5, null} give an error; {5, 7} do not. Objects
		/// that are not Manufacture are ignored, and a negative parent id falls in neither group.
		/// </summary>
		private Result ValidateManufactureType()
		{
			Result result = new Result();
			var manufactures = _businessObjects.OfType<Business.Manufacture>().ToArray();
			if (manufactures.Any(m => m.ManufactureParentId.HasValue &&  m.ManufactureParentId.Value > 0) && 
				manufactures.Any(m => !m.ManufactureParentId.HasValue || m.ManufactureParentId.Value == 0))
				result.AddError("Zaznacz pozycje tylko jednego typu - główne lub pochodne.");

			return result;
		}

		/// <summary>
		/// Builds one work order with many lines. The mixed-type check runs first, and the same
		/// Result is returned whether the dialog was confirmed or not.
		/// </summary>
		public Result ShowCreateAggregateWorkOrders()
		{
			Result result = ValidateManufactureType();
			if (result.Fail)
				return result;

			var createWorkOrdersWindow = new CreateWorkOrderWindow(_businessObjects)
			                             {
				                             GenerateType = WorkOrderGenerateType.OneWorkOrderManyLines
			                             };
			if (createWorkOrdersWindow.ShowDialog() == true)
				OnRefresh();

			return result;
		}

		/// <summary>
		/// Cast throws if any selected object is not a SalesOrderLine. Select is lazy, so
		/// CreateManufactureFromArticle runs for each product group inside the foreach, and each
		/// result is merged with +=.
		/// </summary>
		public Result AddToManufactureGroupByProduct()
		{
			var result = new Result();
			var results = SalesOrderLine.GetGroups(_businessObjects.Cast<SalesOrderLine>())
				.Select(productGroup => Business.Manufacture.CreateManufactureFromArticle(productGroup.Key, productGroup.ToList(), false));

			foreach (var productResult in results)
				result += productResult;
			return result;
		}

		/// <summary>
		/// The operator check runs first. Each IssueLine is mapped to its BOM line, and the shared
		/// result is passed to the window so it can add messages. With no IssueLine selected,
		/// nothing opens and the empty result is returned.
		/// </summary>
		public Result ShowIssueLineWindow()
		{
			Result result = new Result();
			result.Append(CheckHmConnection());

			if (result.Fail)
				return result;

			var issueLines = _businessObjects.OfType<IssueLine>().ToArray();
			var bomLines = new List<object>();
			if (issueLines.Any())
			{
				bomLines.AddRange(issueLines.Select(issueLine => issueLine.GetBOMLine()));

				var window = new IssueWorkOrderWindow(bomLines, result);
				if (window.ShowDialog() == true)
					OnRefresh();
			}

			return result;
		}

		/// <summary>
		/// After the operator check and validation, BOM lines are issued either through a window or
		/// directly, depending on WorkOrderIssueShowWindow. A refresh, plus a reload of the
		/// matching open form, follows only on success.
		/// </summary>
		public Result ShowIssueWorkOrders()
		{
			var result = new Result();
			result.Append(CheckHmConnection());

			if (result.Fail)
				return result;

			var bomLines = _businessObjects.OfType<BOMLine>().ToArray();
			result.Append(ValidateBomLines(bomLines));
			// Stops when validation has left the result not succeeded, before anything is issued.
			if (!result.Succeed)
				return result;
			
			bool succeed;
			if (ManufactureModule.Settings.WorkOrderIssueShowWindow)
			{
				var window = new IssueWorkOrderWindow(bomLines, result);
				// Success needs both a confirmed dialog and a result that is still succeeded after
				// the window has added its messages.
				succeed = window.ShowDialog() == true && result.Succeed;
			}
			else
			{
				// Without the window, lines with nothing to issue and no scrap to issue (both
				// quantities 0) are dropped, and the rest are issued directly with both input and
				// output enabled.
				bomLines = bomLines.Where(line => line.ToIssueQty > 0 || line.ToIssueScrapQty > 0).ToArray();
				var model = new IssueModel(bomLines, result) {Input = true, Output = true};
				model.DoIssue.Execute(null);
				succeed = model.Result.Succeed;
			}

			if (succeed)
			{
				OnRefresh();
				// The open form whose object id equals the first line's work order id is reloaded.
				// An empty list gives DbObject.ZeroId.
				var workOrderLine =bomLines.FirstOrDefault();
				var workOrderId = workOrderLine?.WorkOrderId ?? DbObject.ZeroId;
				var workOrderPage = UiView.Forms.FirstOrDefault(f => ((IDbObject)f.UiViewContent.Object).Id == workOrderId);
				workOrderPage?.ReloadContent();
				return result;
			}

			return result;
		}

		/// <summary>
		/// The check applies only when IssueDocumentsImmediately is set. The logged user must then
		/// have an Operator, and the error names that user's login so the setting can be found.
		/// </summary>
		private static Result CheckHmConnection()
		{
			Result result = new Result();
			var user = (User)Session.LoggedUser;
			if (Manufacture.Business.ManufactureModule.Settings.IssueDocumentsImmediately && user.Operator == null)
				result.AddError($"Ustaw operatora Handlu w oknie Ustawienia=>Użytkownicy=>{user.LoginName}.");
			return result;
		}

		/// <summary>
		/// Lines marked as both input and output, or as neither, each get a warning. When
		/// WorkOrderIssueVerifyLot is set, every input line with a positive quantity to issue and
		/// no lot issue adds an error.
		/// </summary>
		private Result ValidateBomLines(IEnumerable<BOMLine> bomLines)
		{
			Result result = new Result();

			foreach (BOMLine line in bomLines.Where(bl => (bl.Input && bl.Output) || (!bl.Input && !bl.Output)))
			{
				result.AddWarning($"Składnik '{line.Shortcut}' struktury '{line.BaseBom.Shortcut}' ma nieprawidłowo określony rodzaj WE/WY.");
			}

			if (ManufactureModule.Settings.WorkOrderIssueVerifyLot)
				foreach (BOMLine line in bomLines.Where(bl => bl.ToIssueQty > 0 && bl.Input && !bl.LotIssues.Any()))
				{
					result.AddError($"Składnik '{line.Shortcut}' nie ma wskazanej partii.");
				}

			return result;
		}

		/// <summary>
		/// Only the first selected line of each kind is passed on. With a mixed selection, two
		/// windows open one after the other. BOM lines are refreshed through the Refresh event, and
		/// issue lines through the current view's grid.
		/// </summary>
		public void ShowAllocateLotIssue()
		{
			var bomLines = _businessObjects.OfType<BOMLine>().ToArray();
			if (bomLines.Any())
			{
				var window = new AllocateLotIssueWindow(bomLines.First());
				if (window.ShowDialog() == true)
					OnRefresh();
			}

			var issueLines = _businessObjects.OfType<IssueLine>().ToArray();
			if (issueLines.Any())
			{
				var window = new AllocateLotIssueWindow(issueLines.First());
				if (window.ShowDialog() == true)
					UiView.CurrentView.DataGridControl.Refresh();
			}
		}

		/// <summary>
		/// All selected lines of a kind must share one item. The callback then sets the chosen
		/// substitute and multiplies each quantity by its factor, so quantity 2 with factor 1.5
		/// becomes 3. Because result is shared, an error from the BOM line part also stops the
		/// issue line part.
		/// </summary>
		public Result ShowUseSubstitute()
		{
			var result = new Result();
			var bomLines = _businessObjects.OfType<BOMLine>().ToArray();
			
			if (bomLines.Any())
			{
				var item = GetItem(bomLines.Select(bl=> bl.Item).ToArray(), result);

				if (result.Succeed)
				{
					var chooseSubstituteWindow = new ChooseSubstituteWindow(item, sub =>
					{
						bomLines.ForEach(line =>
						{
							line.Item = sub.Substitute;
							line.Quantity *= sub.Factor;
						});
					});

					if (chooseSubstituteWindow.ShowDialog() == true)
						OnRefresh();
				}
			}

			var issueLines = _businessObjects.OfType<IssueLine>().ToArray();
			
			if (issueLines.Any())
			{
				var item = GetItem(issueLines.Select(bl=> bl.Component).ToArray(), result);

				if (result.Succeed)
				{
					var chooseSubstituteWindow = new ChooseSubstituteWindow(item, sub =>
					{
						issueLines.ForEach(line =>
						{
							line.Component = sub.Substitute;
							line.Quantity *= sub.Factor;
						});
					});

					if (chooseSubstituteWindow.ShowDialog() == true)
						UiView.CurrentView.DataGridControl.Refresh();
				}
			}

			return result;
		}

		/// <summary>
		/// Items are compared with ==. For an empty array, FirstOrDefault returns null and All is
		/// true, so null is returned with no error.
		/// </summary>
		private static Item GetItem(Item[] items, Result result)
		{
			var item = items.FirstOrDefault();
			if (items.All(i => i == item))
				return item;
			
			result.AddError("Zaznaczone składniki dla różnych indeksów.");
			return null;
		}

		public void ShowCreatePurchaseOrder()
		{
			var createPoWindow = new CreatePurchaseOrderWindow(_businessObjects);
			if (createPoWindow.ShowDialog() == true)
				OnRefresh();
		}

		public void ShowBOMBatchSize()
		{
			var createPoWindow = new BOMBatchSize(_businessObjects);
			if (createPoWindow.ShowDialog() == true)
				OnRefresh();
		}

		/// <summary>
		/// For each schedule line the manufacture is created without a question if the quantity
		/// still to do fits in PlanQty − ManufactureQty. Otherwise the user is asked, and only No
		/// skips the line. For example, plan 100 and manufactured 80 leave 20, so 30 to do asks
		/// first.
		/// </summary>
		public Result CreateWorkOrderFromManufactureScheduleLine()
		{
			Result result = new Result();
			var manufactureLines = _businessObjects.OfType<ManufactureScheduleLine>();

			var manufactures = new List<object>();
			foreach (var line in manufactureLines.ToList())
			{
				if (line.ToDoPlanQty <= line.PlanQty - line.ManufactureQty || UiMessageBox.Show("Całkowita ilość produkowana przekracza ilość planowaną! Czy na pewno utworzyć Zlecenie?", "Pytanie", MessageBoxButton.YesNo, MessageBoxImage.Question, null, true) != MessageBoxResult.No)
				{
					var moResult = line.AddToManufacture();
					if (moResult.Succeed)
					{
						// A successful AddToManufacture carries the new id in Data, which is
						// converted to int and loaded again.
						var manufacture = DbObject<Business.Manufacture>.Get(Convert.ToInt32(moResult.Data));
						if (manufacture != null)
							manufactures.Add(manufacture);
					}

					result.Append(moResult);
				}
			}

			// The work order window opens only if every line succeeded and at least one
			// manufacture was loaded. The refresh follows whatever the dialog returns.
			if (result.Succeed && manufactures.Any())
			{
				var window = new CreateWorkOrderWindow(manufactures);
				window.ShowDialog();
				OnRefresh();
			}

			return result;
		}

        /// <summary>
        /// Adds every selected schedule line with no quantity check and no dialog, and always
        /// raises a refresh, even after failures.
        /// </summary>
        public Result AddManufactureScheduleLineToManufacture()
								{
									Result result = new Result();
									var manufactureLines = _businessObjects.OfType<ManufactureScheduleLine>();
		
			foreach (var line in manufactureLines.ToList())
			{
				result.Append(line.AddToManufacture());
			}
			
			OnRefresh();
			return result;
		}

		/// <summary>
		/// An article that already has a production item only adds an info message. Otherwise an
		/// Item of the given type is saved, and its result, with an info line on success, is
		/// merged.
		/// </summary>
		private Result CreateItems(IEnumerable<Article> articles, ItemType type)
		{
			Result result = new Result();
			foreach (var article in articles)
			{
				if (!Item.ExistsItem(article.Id))
				{
					var item = new Item
								{
									Article = article,
									Type = type
								};

					var itemResult = item.Save();
					if (itemResult.Succeed)
						itemResult.AddInfo($"Utworzono Indeks produkcyjny {item.Shortcut}");
					result += itemResult;
				}
				else
					result.AddInfo($"Artykuł {article.Shortcut} już występuje w Indeksach Produkcyjnych!");
			}
			return result;
		}

		/// <summary>
		/// Selected articles become Purchase items. Selected sales order lines become Manufacture
		/// items from their article, with the same per-article existence check.
		/// </summary>
		public Result CreateItem()
		{
			var result = new Result();
			var articles = _businessObjects.OfType<Article>();
			result += CreateItems(articles, ItemType.Purchase);
	
			var sqlData = _businessObjects.OfType<SalesOrderLine>();
			foreach (var line in sqlData)
			{
				if (!Item.ExistsItem(line.ArticleId))
				{
					var item = new Item
					{
						Article = (Article)line.Article,
						Type = ItemType.Manufacture
					};

					var itemResult = item.Save();
					if (itemResult.Succeed)
						itemResult.AddInfo($"Utworzono Indeks produkcyjny {item.Shortcut}");
					result += itemResult;
				}
				else
				{
					result.AddInfo($"Artykuł {line.Article.Shortcut} już występuje w Indeksach Produkcyjnych!");
				}
			}
			OnRefresh();
			return result;
		}

		public Result ShowUpdateItems()
		{
			Result result = new Result();
			// Cast is lazy, so a selected object that is not an Item fails only when the window
			// enumerates the sequence.
			var updateItemWindow = new UpdateItemWindow(_businessObjects.Cast<Item>(), result);
			if (updateItemWindow.ShowDialog() == true)
			{
				OnRefresh();
			}
			return result;
		}

		/// <summary>
		/// Adds each selected product to manufacture. The reload is skipped when the current view
		/// has no grid, and afterwards the focused row handle is written back to the grid.
		/// </summary>
		public Result AddProductToManufacture()
		{
			Result result = new Result();

			var products = _businessObjects.OfType<Product>().ToList();

			foreach (var product in products)
			{
				result.Append(product.AddToManufacture());
			}

			if (UiView.CurrentView.DataGridControl != null)
			{
				UiView.CurrentView.DataGridControl.ReloadData();
				UiView.CurrentView.DataGridControl.GridView.Focus();
				var handle = UiView.CurrentView.DataGridControl.GridView.FocusedRow;
				UiView.CurrentView.DataGridControl.GridView.FocusedRow = handle;
			}
			return result;
		}

		/// <summary>
		/// For each selected article that has a production item, the article's shortcut and name
		/// are copied to the item. If that save succeeds, the item's BOM lines are updated to
		/// match.
		/// </summary>
		public Result ChangeArticleData()
		{
			Result result = new Result();
			foreach (var article in _businessObjects.OfType<Article>())
			{
				var articleId = article.Id;
				var item = Item.Where(i => i.ArticleId == articleId).Get();
				if (item != null)
				{
					item.Shortcut = article.Shortcut;
					item.Name = article.Name.ReplaceNullChar();
					var itemResult = item.Save();
					if (itemResult.Succeed)
					{
						result.AddInfo($"Zmieniono dane Indeksu Produkcyjnego {item.Shortcut}");
						var itemId = item.Id;
						// Only lines that are not recipe lines and whose Description differs from
						// the new item name are changed. Load runs the query first, and the
						// Description filter then runs in memory.
						var lines = BOMLine.Where(line => line.Type != BOMLineType.RecipeLine && line.ItemId == itemId).Load().Where(bomLine => !bomLine.Description.Equals(item.Name));
						foreach (var line in lines)
						{
							line.Shortcut = item.Shortcut;
							line.Name = item.Name;
							line.Description = item.Name;
							result += line.Save();
						}
					}
					// The item's own result is merged after the results of its lines.
					result += itemResult;
				}
			}
			return result;
		}

		public Result CreatePurchase()
		{
			// The wait window brackets the computation, and the grid is reloaded after the wait
			// window closes.
			WaitWindow.BeginLongOperation("Obliczanie zapotrzebowania materiałowego...", false);
			var res = Business.Purchase.CreateManufacturePurchase();
			WaitWindow.EndLongOperation();
			UiView.CurrentView.DataGridControl.ReloadData();
			return res;
		}

		public Result CreateSubManufactures()
		{
			// Same pattern as CreatePurchase, for the semi-finished product balance.
			WaitWindow.BeginLongOperation("Obliczanie bilansu półproduktów...", false);
			var res = SubManufacture.CreateSubManufactures();
			WaitWindow.EndLongOperation();
			UiView.CurrentView.DataGridControl.ReloadData();
			return res;
		}

		/// <summary>
		/// Opens a BOM form for each selected sales order line. The item's default BOM is used if
		/// there is one; otherwise a new base BOM is saved. A form opens only when a positive id
		/// results.
		/// </summary>
		public Result ShowBOMFromSalesOrderLine()
		{
			var result = new Result();

			var lines = _businessObjects.OfType<SalesOrderLine>();

			foreach (var line in lines)
			{

				var bomId = 0;

				if (line.Item.ExistsBOM)
				{
					var bom = line.Item.DefaultBOM;
					bomId = bom?.Id ?? 0;
				}

				if (bomId == 0)
				{
					var newBom = new Business.BOM()
					{
						Item = line.Item,
						Type = BOMType.BaseBOM
					};

					var res = newBom.Save();
					if (res.Succeed)
						bomId = newBom.Id;
					result += res;
				}

				if (bomId > 0)
				{
					UiView.OpenFormView(Business.BOM.Get(bomId), null, false);
				}
			}

			return result;

		}

		/// <summary>
		/// Only Manufacture items get a BOM; any other type gets a warning. A newly saved BOM is
		/// reloaded, and the form opens only if this call's result succeeded and showForm is true.
		/// </summary>
		public Result CreateItemBaseBOMForm(Item item, bool showForm)
		{
			Result result = new Result();
			if (item.Type == ItemType.Manufacture)
			{
				var bomId = 0;   
				if (item.ExistsBOM)
				{   
					var bom = item.DefaultBOM;
					bomId = bom?.Id ?? 0;
				}
				if (bomId == 0)
				{
					var newBom = new Business.BOM()
					{
						Item = item,
						Type = BOMType.BaseBOM
					};

					var res = newBom.Save();
					if (res.Succeed)
					{
						bomId = newBom.Id;
						newBom.Reload(true);
					}

					result += res;
				}

				if (result.Succeed && bomId > 0 && showForm)
				{
					UiView.OpenFormView(Business.BOM.Get(bomId), null, false);
				}
			}
			else
				result.AddWarning("Nie można utworzyć Struktury dla indeksu kupowanego czy artykułu!");

			return result;
		}

		/// <summary>
		/// Creates BOMs and opens forms for all selected items. The result window appears only when
		/// there are messages, and the refresh is always raised.
		/// </summary>
		public void CreateItemBaseBOM()
		{
			var result = new Result();
			var items = _businessObjects.OfType<Item>();
			foreach (var item in items)
			{
				result.Append(CreateItemBaseBOMForm(item, true));
			}

			if (result.HasMessages)
				UiResultWindow.ShowDialog(result);
			OnRefresh();
		}

		public void SwapBOMItem()
		{
			var boms = _businessObjects.OfType<Business.BOM>().ToArray();
			// With no BOM selected, no window opens.
			if (!boms.Any())
				return;

			var window = new BOMItemSwap(boms);
			if (window.ShowDialog() == true)
				OnRefresh();

		}	

		
		/// <summary>
		/// After confirmation, deletes the selected BOM lines inside one new transaction scope and
		/// stops at the first failure. Complete is called only if every delete succeeded, so
		/// leaving the using block without it discards the changes.
		/// </summary>
		public Result DeleteTreeLine()
		{
			Result res = new Result();
			var items = _businessObjects.OfType<BOMLine>().ToList();
  
			if (items.Any() && UiMessageBox.Show("Czy na pewno usunąć wybrane składniki?" + Environment.NewLine + "Uwaga! Ta operacja usuwa składniki struktury z bazy danych!"
				, "Pytanie", MessageBoxButton.YesNo, MessageBoxImage.Question, null, true)
				== MessageBoxResult.Yes)
			{
				using (var transactionScope = Factory.Provider.CreateTransactionScope(TransactionScopeOption.RequiresNew, IsolationLevel.ReadUncommitted))
				{
					foreach (BOMLine item in items)
					{
						res.Append(BOMLine.DeleteTreeLine(item));
						if (res.Fail)
							break;
					}
					if (res.Succeed)
					{
						transactionScope.Complete();
					}
				}
			}


			// This is also reached when the user answered No, but then res has not failed. On
			// failure, a Remove change is raised for every selected line and its direct children.
			if (res.Fail)
			{
				res.AddInfo("Operacja została przerwana");
				foreach (BOMLine item in items)
				{
					BOMLine.Adapter.OnObjectChanged(OperationType.Remove, item);
					foreach (var line in item.Children)
					{
						BOMLine.Adapter.OnObjectChanged(OperationType.Remove, line);
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Uses the default master schedule and only lines without a parent. Each line's remaining
		/// quantity PlanQty − CompletedQty becomes a new Manufacture when positive, so plan 50 with
		/// 30 completed gives 20. BomId falls back to 0 when the item has no default BOM.
		/// </summary>
		public Result CreateManufactureFromMasterSchedule()
		{
			Result result = new Result();
			var masterSchedule = MasterSchedule.Where(mps => mps.IsDefault).Get();
			if (masterSchedule != null)
			{
				foreach (var line in masterSchedule.ManufactureLines.Where(ln => !ln.ParentId.HasValue))
				{
					var restPlanQty = line.PlanQty - line.CompletedQty;
					if (restPlanQty > 0)
					{
						var mOrder = new Business.Manufacture
									 {
										 ItemId = line.ItemId,
										 Description = line.Item.Name,
										 Um = line.Um,
										 PlanQty = restPlanQty,
										 BomId = line.Item.DefaultBOM?.Id ?? 0,
										 CompletedQty = 0
									 };

						result += mOrder.Save();
						// This checks the accumulated result, so after one failed save no further
						// info messages are added.
						if (result.Succeed)
						{
							result.AddInfo($"Dodano produkt {line.Item.Shortcut} do planu produkcji w ilości {restPlanQty}");
						}
					}
				}
			}
			OnRefresh();
			return result;
		}

		/// <summary>
		/// A line whose BOM batch size is 0 is left unchanged, which avoids a division by zero. The
		/// quantity is (GetToIssueQty ?? Quantity) × parentIssueQty ÷ BatchSize, rounded to 6
		/// places; for example 2 × 25 ÷ 10 = 5. Scrap is then applied.
		/// </summary>
		private static void SetToIssueQty(BOMLine inputLine, BOMLine parentLine, decimal parentIssueQty)
		{
			if (inputLine.BaseBom.BatchSize == 0)
				return;
			inputLine.IssueDate = parentLine.IssueDate;
			decimal toIssueQty = Math.Round((inputLine.GetToIssueQty() ?? inputLine.Quantity) * parentIssueQty /
			                                inputLine.BaseBom.BatchSize, 6);

			SetIssueQty(inputLine, toIssueQty, inputLine.Scrap);
		}
		
		/// <summary>
		/// Scrap is a percentage of toIssueQty, so 5 with scrap 10 gives 0.5. With
		/// AddScrapToIssueQty set, ToIssueQty becomes 5.5 and ToIssueScrapQty is left as it was;
		/// otherwise they become 5 and 0.5.
		/// </summary>
		private static void SetIssueQty(BOMLine inputLine, decimal toIssueQty, decimal scrap)
		{
			var inputIssueScrapQty = Math.Round(toIssueQty * scrap / 100, 6);
			if (ManufactureModule.Settings.AddScrapToIssueQty)
				inputLine.ToIssueQty = toIssueQty + inputIssueScrapQty;
			else
			{
				inputLine.ToIssueQty = toIssueQty;
				inputLine.ToIssueScrapQty = inputIssueScrapQty;
			}
		}

		/// <summary>
		/// Only calls SetBomLinesToIssue.
		/// </summary>
		public void SetBomLinesToIssueQty()
		{
			SetBomLinesToIssue();
		}

		/// <summary>
		/// Groups the selected BOM lines by work order line. Each group needs exactly one
		/// zero-level output line with something to issue, and its quantity plus scrap drives every
		/// other selected line in the group. A group that breaks this rule adds an error and is
		/// skipped, and the other groups are still processed.
		/// </summary>
		public void SetBomLinesToIssue()
		{
			var result = new Result();
			var lines = _businessObjects.OfType<BOMLine>().ToArray();
			var groupByWorkOrderLine = lines.GroupBy(bl => bl.WorkOrderLine);
			foreach (var gr in groupByWorkOrderLine)
			{
				var outputLines = gr.Where(IsZeroLevelOutput()).ToArray();
				if (outputLines.Length != 1)
				{
					// The wording differs between no output line and more than one.
					result.AddError("Czyność 'Oblicz ilości' działa tylko z" + (outputLines.Length == 0 ? "" : " jednym") + " składnikiem wyjściowym na poziomie 0.");
					continue;
				}
				var outputLine = outputLines[0];
				var toIssueQty = outputLine.ToIssueQty + outputLine.ToIssueScrapQty;
				foreach (var inputLine in gr.Where(bl => bl.Id != outputLine.Id))
				{
					SetToIssueQty(inputLine, outputLine, toIssueQty);
				}
			}

			if (result.HasMessages)
				UiResultWindow.ShowDialog(result);

			OnRefresh();
		}

		/// <summary>
		/// A zero-level output line is an output with a positive quantity or scrap to issue and no
		/// parent.
		/// </summary>
		private static Func<BOMLine, bool> IsZeroLevelOutput()
		{
			return bl => bl.Output && (bl.ToIssueQty > 0 || bl.ToIssueScrapQty > 0) && !bl.ParentId.HasValue;
		}

		public void ShowDeleteBomLineWindow()
		{
			var deleteLineWindow = new DeleteBomLineWindow(_businessObjects);
			if (deleteLineWindow.ShowDialog() == true)
				OnRefresh();
		}

		public void ShowReplaceBomLineWindow()
		{
			var replaceLineWindow = new ReplaceBomLineWindow(_businessObjects);
			if (replaceLineWindow.ShowDialog() == true)
				OnRefresh();
		}


		public void ShowAddBomLineWindow()
		{
			var deleteLineWindow = new AddBomLineWindow(_businessObjects);
			if (deleteLineWindow.ShowDialog() == true)
				OnRefresh();
		}

		public void ShowAddRoutingLineWindow()
		{
			var window = new AddRoutingLineWindow(_businessObjects);
			if (window.ShowDialog() == true)
				OnRefresh();
		}

		/// <summary>
		/// For each output issue line with a positive quantity, the input lines with the same
		/// WorkOrderLineId get IssuePlanQty × output ToIssueQty ÷ BatchSize, rounded to 4 places;
		/// for example 3 × 20 ÷ 10 = 6. Lines with batch size 0 are skipped, and no scrap is
		/// applied. A warning is added if no output quantity was given.
		/// </summary>
		public Result SetIssueLinesToIssueQty()
		{
			Result result = new Result();
			var issueLines = _businessObjects.OfType<IssueLine>().ToArray();
			var outputLines = issueLines.Where(line => line.Output && line.ToIssueQty > 0).ToArray();
			if (outputLines.Any())
			{
				foreach (var outputLine in outputLines)
				{
					var id = outputLine.WorkOrderLineId;
					var issue = issueLines.Where(line => line.Input && line.WorkOrderLineId == id);
					foreach (var inputLine in issue.Where(bomLine => bomLine.BOM.BatchSize != 0))
					{
						inputLine.IssueDate = outputLine.IssueDate;
						inputLine.ToIssueQty = Math.Round(inputLine.IssuePlanQty * outputLine.ToIssueQty / inputLine.BOM.BatchSize, 4);
					}
				}
			}
			else
			{
				result.AddWarning("Nie podano ilości do rozliczenia składnika wyjściowego!");
			}
			OnRefresh();
			return result;
		}

		/// <summary>
		/// For each recipe, a Manufacture item for its article is found or created, and a base BOM
		/// with batch size 1 is built. Components missing as items are created as Purchase items,
		/// and the BOM is saved again once its lines are added. setInfo receives progress such as
		/// "3/10", and the result window is always shown.
		/// </summary>
		public void CreateBaseBomFromRecipe(Action<string> setInfo = null)
		{
			var result = new Result();
			WaitWindow.BeginLongOperation("Kopiowanie receptur", false);
			var num = 0;
			var recipes = _businessObjects.OfType<Recipe>().ToList();
			foreach (var recipe in recipes)
			{
				num += 1;
				setInfo?.Invoke($"{num}/{recipes.Count}{Environment.NewLine} Kopiowanie receptury {recipe.Shortcut} towaru {recipe.Article.Shortcut}");
				var articleId = recipe.ArticleId;
				var item = Item.Get(itm => itm.ArticleId == articleId);
				if (item == null)
				{
					item = new Item();
					item.Article = recipe.Article;
					item.Type = ItemType.Manufacture;
					result += item.Save();
				}
				var bom = new Business.BOM();
				bom.Item = item;
				bom.Type = BOMType.BaseBOM;
				bom.Shortcut = recipe.Shortcut;
				bom.Name = recipe.Name;
				bom.BatchSize = 1;
				var baseS = bom.Shortcut;
				var i = 1;
				// A taken shortcut "ABC" becomes "ABC(1)", then "ABC(2)", until no base BOM of
				// that type uses it.
				while (Business.BOM.ExistsBOM(bom.Shortcut, bom.Type))
				{
					bom.Shortcut = $"{baseS}({i})";
					i += 1;
				}
				var bomResult = bom.Save();
				if (bomResult.Succeed)
				{
					foreach (RecipeLine line in recipe.Lines)
					{
						var componentId = line.ArticleId;
						var component = Item.Get(cmp => cmp.ArticleId == componentId);
						if (component == null)
						{
							component = new Item();
							component.Article = line.Article;
							component.Type = ItemType.Purchase;
							result += component.Save();
						}
						bom.AddLine(component, Convert.ToDecimal(line.Quantity));
					}
					if (bom.Save().Succeed)
						result.AddInfo($"Utworzono strukturę {bom.Shortcut}");
				}
				result += bomResult;
			}
			WaitWindow.EndLongOperation();
			UiResultWindow.ShowDialog(result);
		}

		/// <summary>
		/// Cached per control instance. On first access the feature definition is read, or created
		/// as a bool feature on WorkOrder and saved.
		/// </summary>
		private FeatureDef _pwtFeature;
		private const string pwtFeatureName = "Pwt";
		private FeatureDef PwtFeature
		{
			get
			{
				if (_pwtFeature == null)
				{
					_pwtFeature = FeatureDef.Get(typeof(WorkOrder), pwtFeatureName);
					if (_pwtFeature == null)
					{
						_pwtFeature = FeatureDef.Create<WorkOrder, bool>(pwtFeatureName);
						_pwtFeature.Save();
					}
				}
				return _pwtFeature;
			}
		}

		/// <summary>
		/// Gathers the saved work orders of the selected manufactures that are work orders, plus
		/// any directly selected work orders. Distinct keeps each one from being processed twice.
		/// </summary>
		public void MoveToWorkInProgress()
		{
			IEnumerable<Business.Manufacture> manufactures = _businessObjects.OfType<Business.Manufacture>();
			IEnumerable<WorkOrder> workOrders = _businessObjects.OfType<WorkOrder>();
			var uniqueWorkOrders = manufactures.Where(m => m.IsWorkOrder && m.WorkOrder != null && !m.WorkOrder.IsNew).Select(m => m.WorkOrder).Concat(workOrders).Distinct();
			foreach (var workOrder in uniqueWorkOrders)
				MoveBomLinesToWorkInProgress(workOrder);

			OnRefresh();
		}

		/// <summary>
		/// Validates the work order's issue lines. Its input issue lines are then collected;
		/// Manufacture items are included only when GetSubmanufacturesInMoveInProgress is set. The
		/// work-in-progress feature is set to true and documents are created only if no step
		/// failed, so one stock error blocks both.
		/// </summary>
		private void MoveBomLinesToWorkInProgress(WorkOrder workOrder)
		{
			var components = new List<Component>();
			var result = new Result();
			result.Append(ValidateBomLines(workOrder.BomLines.Where(bl => bl.Type == BOMLineType.IssueLine)));

			if (result.Succeed)
			{
				foreach (var bomLine in workOrder.BomLines.Where(line => line.Input))
				{
					if (bomLine.Type == BOMLineType.IssueLine)
					{
						if (bomLine.Item.Type != ItemType.Manufacture || ManufactureModule.Settings.GetSubmanufacturesInMoveInProgress)
						{
							AddComponent(bomLine, components, result);
						}
					}
				}
			}

			if (result.Succeed)
			{
				workOrder.Features[PwtFeature].SetValue(true).Save();
				MoveToWorkInProgress(components, result, workOrder.Shortcut);
			}

			if (result.HasMessages)
				UiResultWindow.ShowDialog(result);
		}

		/// <summary>
		/// The quantity is GetToIssueQty × BatchSize, or, when that is null, Quantity plus Scrap
		/// percent, so 4 with scrap 25 gives 5. A component without a store gets the default work
		/// output store. An error is added and the component left out when the quantity exceeds
		/// stock or stock is not positive.
		/// </summary>
		private void AddComponent(BOMLine bomLine, List<Component> components, Result result)
		{
			var component = Component.GetOrCreate(bomLine.ItemId);
			component.WorkOutputQty = Math.Round(bomLine.GetToIssueQty() * bomLine.BaseBom.BatchSize ?? (bomLine.Quantity + bomLine.Quantity * bomLine.Scrap / 100), 6);
			if ((component.StoreId ?? 0) <= 0)
			{
				component.StoreId = ManufactureModule.Settings.DefaultWorkOutputStore.Id;
			}
			var store = Store.GetOrCreate(component.StoreId);
			var stock = component.GetStock(store);
			if (component.WorkOutputQty > stock || stock <= 0)
			{
				result.AddError($"Brak wystarczającej ilości (wymagana {component.WorkOutputQty}) na magazynie '{store.Shortcut}' indeksu {bomLine.Item.Shortcut}");
				return;
			}
			components.Add(component);
		}

		/// <summary>
		/// Only components with a positive quantity and a store are used. One work output document
		/// is created per distinct store, holding that store's components, with the given
		/// description.
		/// </summary>
		private static void MoveToWorkInProgress(List<Component> components, Result result, string description)
		{
			var stores = components.Where(c => c.WorkOutputQty > 0 && (c.StoreId ?? 0) > 0).Select(c => c.Store).Distinct();
			WaitWindow.BeginLongOperation("Wystawianie dokumentu", false);
			foreach (var store in stores)
			{
				result += HMDocument.CreateWorkOutputDocument(description, components.Where(c => c.Store.Id == store.Id).ToList(), store);
			}
			WaitWindow.EndLongOperation();
		}

		/// <summary>
		/// Moves the directly selected components with an empty description, and shows messages
		/// only if there are any.
		/// </summary>
		public void MoveComponentsToWorkInProgress()
		{
			Result result = new Result();
			MoveToWorkInProgress(_businessObjects.OfType<Component>().ToList(), result, "");
			if (result.HasMessages)
				UiResultWindow.ShowDialog(result);
		}

		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		public void OnRefresh()
		{
			Refresh?.Invoke();
		}
	}
}
