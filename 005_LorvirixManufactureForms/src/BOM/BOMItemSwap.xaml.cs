/*
 * Lets the user pick a source item and a target item, then puts the target in place of the source
 * in the input lines of each given BOM. Two pickers share one descriptor, but each is bound to its
 * own scratch BOM, so each holds a separate choice. OK returns early unless both items are chosen.
 * Otherwise SwapBomItems finds the matching lines in each BOM, saves them with the new item and
 * reloads that BOM. It gathers all warnings, infos and save results into one Result and passes it
 * to Log.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Ui.Core;
using Worm.Ui.Wpf;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.UiControls;

namespace Lorvirix.Manufacture.Forms.BOM
{
	public partial class BOMItemSwap : UiBaseWindow
	{
		/// <summary>
		/// Structures to be rewritten; enumerated once, during the swap.
		/// </summary>
		private IEnumerable<Lorvirix.Manufacture.Business.BOM> _boms;
		/// <summary>
		/// Scratch object bound to the first picker; only its ItemId and Item are read, as the item
		/// to look for.
		/// </summary>
		private Lorvirix.Manufacture.Business.BOM _srcBOM;
		/// <summary>
		/// Scratch object bound to the second picker; only its Item is used, as the replacement.
		/// </summary>
		private Lorvirix.Manufacture.Business.BOM _dstBOM;

		public BOMItemSwap(IEnumerable<Lorvirix.Manufacture.Business.BOM> boms)
		{
			this.InitializeComponent();

			this._boms = boms;
			this._srcBOM = new Lorvirix.Manufacture.Business.BOM();
			this._dstBOM = new Lorvirix.Manufacture.Business.BOM();

			// One descriptor serves both controls; only the target object passed to each control
			// differs.
			UiObject oUiObject = new UiObject();
			oUiObject.Binding = "Shortcut";
			oUiObject.Name = "uiObject";
			oUiObject.Width = "250";
			oUiObject.Height = "25";
			oUiObject.Context = "Item";

			UiObjectControl lOrigItem = new UiObjectControl(oUiObject, _srcBOM);
			UiObjectControl rNewItem = new UiObjectControl(oUiObject, _dstBOM);

			// Row 0 holds the source picker and row 1 the target, both in column 1 of layoutRoot.
			Grid.SetRow(lOrigItem, 0);
			Grid.SetRow(rNewItem, 1);

			Grid.SetColumn(lOrigItem, 1);
			Grid.SetColumn(rNewItem, 1);

			lOrigItem.Margin = new Thickness(4);
			lOrigItem.HorizontalAlignment = HorizontalAlignment.Left;

			rNewItem.Margin = new Thickness(4);
			rNewItem.HorizontalAlignment = HorizontalAlignment.Left;

			layoutRoot.Children.Add(lOrigItem);
			layoutRoot.Children.Add(rNewItem);
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			// An empty picker leaves ZeroId, so the click does nothing and the window stays open.
			if (this._srcBOM.ItemId == DbObject.ZeroId || this._dstBOM.ItemId == DbObject.ZeroId)
				return;

			SwapBomItems();

			this.DialogResult = true;
			this.Close();
		}

		private void SwapBomItems()
		{
			Result result = new Result();

			foreach(var bom in _boms)
			{
				// Per BOM, loads only its input lines that are not substitute lines and carry the
				// source item.
				DbSet<BOMLine> lines = DbObject<BOMLine>.Where(line => line.Type != BOMLineType.SubstituteBOMLine && line.Input == true && line.BOMId == bom.Id && line.ItemId == this._srcBOM.ItemId).Load();

				if (!lines.Any())
				{
					// A BOM without the item only gets a warning; the loop moves on to the next
					// BOM.
					result.AddWarning("Nie znaleziono indeksu '" + this._srcBOM.Item.Shortcut + "' w strukturze '" + bom.Shortcut + "'.");
				}
				else
				{
					foreach(var line in lines)
					{
						line.Item = this._dstBOM.Item;

						// Each save result is merged in, and one info message follows per changed
						// line, so two matching lines in one BOM give two identical messages.
						result += line.Save();

						result.AddInfo(string.Format("Zamiana indeksów '{0}' na '{1}' w strukturze '{2}' powiodła się.", this._srcBOM.Item.Shortcut, this._dstBOM.Item.Shortcut, bom.Shortcut));
					}
				}

				// Runs for every BOM, even when no line matched.
				bom.Reload(true);

			}

			// Called once, after all BOMs, rather than showing a result window.
			Log.Add(result, false, true, false);
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}
	}
}
