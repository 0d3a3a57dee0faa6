/*
 * Lets the user pick one item and deletes the input lines carrying it from each BOM,
 * CalculatedBOM, WorkOrderBOM and PhantomBOM among the passed objects. A scratch BOMLine bound to
 * the picker holds the choice. Validate requires an item. BtnDeleteClick then runs DeleteLine for
 * each structure and merges the results. DeleteLine loads the matching non-substitute input lines.
 * It keeps lines that have child lines, with a warning, and deletes the rest. Then it reloads the
 * structure.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Ui.Wpf;
using Worm.Ui.Wpf.Forms;

namespace Lorvirix.Manufacture.Forms.BOM
{
	/// <summary>
	/// Interaction logic for DeleteBomLineWindow.xaml.
	/// </summary>
	public partial class DeleteBomLineWindow
	{
		/// <summary>
		/// Stays null when the caller passes null; a delete then touches no structure.
		/// </summary>
		private readonly IEnumerable<object> _businessObjects;
		/// <summary>
		/// Scratch line that carries only the picked item; it is never saved.
		/// </summary>
		private readonly BOMLine _line;

		public DeleteBomLineWindow(IEnumerable<object> objects)
			: base("DeleteBomLineWindow")
		{
			if (objects != null) _businessObjects = objects;

			InitializeComponent();

			_line = new BOMLine();

			gridRoot.Children.Add(CreateUiObjectControl(_line, "uiObject", 0, 1, true));
		}

		private Result Validate()
		{
			var result = new Result();

			// ZeroId means no item was picked.
			if (_line.ItemId == DbObject.ZeroId)
			{
				result.AddError("Brak wybranego Indeksu!");
			}

			return result;
		}

		#region Events

		private void BtnCloseClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Takes any IBOM, so all four structure types share this routine.
		/// </summary>
		private Result DeleteLine(IBOM bom)
		{
			var result = new Result();

			var set = DbObject<BOMLine>.Where(l => l.Type != BOMLineType.SubstituteBOMLine && l.BOMId == bom.Id && l.ItemId == _line.ItemId && l.Input == true).Load();

			if (set.Any())
			{
				// Walks a list copy of the loaded set while its lines are deleted.
				foreach (var line in set.ToList())
				{
					// A line with child lines is kept; only a warning is added for it.
					if (line.Children.Any())
						result.AddWarning("Nie można usunąć składnika " + _line.Item.Shortcut + " ze struktury " + bom.Shortcut + ", ponieważ zawiera on składniki podrzędne!");
					else
					{
						var res = line.Delete();

						// The info is added only on success, but res is merged either way, so
						// delete errors still reach the user.
						if (res.Succeed)
							result.AddInfo("Usunięto składnik " + _line.Item.Shortcut + " ze struktury " + bom.Shortcut + "!");

						result += res;
					}
				}
			}
			else
			{
				result.AddWarning("Nie znaleziono składnika " + _line.Item.Shortcut + " w strukturze " + bom.Shortcut);
			}

			// Reloaded even when nothing was deleted.
			bom.Reload(true);

			return result;
		}

		private void BtnDeleteClick(object sender, RoutedEventArgs e)
		{
			var result = Validate();

			if (result.Succeed)
			{
				if (_businessObjects != null)
				{
					var editors = _businessObjects.OfType<Lorvirix.Manufacture.Business.BOM>();

					// Processed in the order BOM, CalculatedBOM, WorkOrderBOM, PhantomBOM; an
					// object matching none of them is skipped.
					foreach (var bomObject in editors) result.Append(DeleteLine(bomObject));

					var calcs = _businessObjects.OfType<CalculatedBOM>();

					foreach (var bomObject in calcs) result.Append(DeleteLine(bomObject));

					var workOrders = _businessObjects.OfType<WorkOrderBOM>();

					foreach (var workOrder in workOrders) result.Append(DeleteLine(workOrder));

					var phantoms = _businessObjects.OfType<PhantomBOM>();

					foreach (var phantom in phantoms) result.Append(DeleteLine(phantom));
				}

				// With no messages, for example when no objects were passed, the window closes
				// without showing anything. On a validation error it stays open after the result
				// is shown.
				if (result.HasMessages) UiResultWindow.ShowDialog(result);

				Close();
			}
			else UiResultWindow.ShowDialog(result);
		}
		#endregion

	}
}
