/*
 * Replaces DevExpress WPF interface strings with texts from the project's resource file.
 * AssignLocalizers makes one custom localizer per DevExpress string-id enum the active one. When
 * each of those localizers builds its string table, it first lets its base class fill in the
 * library defaults and then calls PopulateStrings. PopulateStrings overwrites only the ids that
 * have a non-empty resource named after the enum type and member. Every id without such a resource
 * keeps the library's default text.
 */
using DevExpress.Utils.Localization;
using DevExpress.Utils.Localization.Internal;
using DevExpress.XtraPivotGrid.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Worm.Ui.Wpf.UiControls
{
	/// <summary>Description of Localizer.</summary>
	internal static class Localizer
	{
		/// <summary>Zwraca tablice tlumaczen dla podanej enumeracji.</summary>
		/// <typeparam name="T">Enumeracja ze znacznikami tlumaczen.</typeparam>
		/// <param name="namePrefix">Prefiks nazwy znacznika.</param>
		/// <returns>Tablica tlumaczen.</returns>
		static Dictionary<T, string> GetPlNamesWithKeys<T>(string namePrefix)
			where T : struct
			{
			// Builds one entry per enum member name. The key is the name parsed back into T, and
			// the value is the resource found under namePrefix plus that name; for prefix
			// "GridControlStringId." and member X the resource name is "GridControlStringId.X".
			// ResourceManager.GetString returns null for a missing resource, so untranslated
			// members still appear here with a null value; the caller filters them out.
			var result = new Dictionary<T, string>();
			foreach(var name in Enum.GetNames(typeof(T))) {
				Enum.TryParse(name, out T key);
				string value = Properties.Resources.ResourceManager.GetString(string.Format(namePrefix + name));
				result.Add(key, value);
			}
			return result;
		}

		/// <summary>
		/// Populates a dictionary with translations of the specified enumeration.
		/// </summary>
		/// <typeparam name="T">Enumeracja ze znacznikami tlumaczen.</typeparam>
		/// <param name="stringTable"></param>
		internal static void PopulateStrings<T>(IDictionary<T, string> stringTable) where T : struct
		{
			// The prefix is the enum's simple type name followed by a dot. Null or empty
			// translations are skipped, so the entry the base localizer wrote stays in place. The
			// indexer then adds or overwrites each remaining id in the table it was given.
			foreach (var pl in GetPlNamesWithKeys<T>(typeof(T).Name + ".").Where(pl => !string.IsNullOrEmpty(pl.Value)))
			{
				stringTable[pl.Key] = pl.Value;
			}
		}

		/// <summary>Przypisuje lokalizatory.</summary>
		internal static void AssignLocalizers()
		{
			// Eight DevExpress string-id families get a custom localizer here: grid, editors,
			// docking, charts, pivot grid, printing, report designer and nav bar. Any family not
			// listed keeps whatever localizer is active for it.
			DevExpress.Utils.Localization.XtraLocalizer<DevExpress.Xpf.Grid.GridControlStringId>.Active = new CustomGridLocalizer();
			DevExpress.Utils.Localization.XtraLocalizer<DevExpress.Xpf.Editors.EditorStringId>.Active = new CustomEditorLocalizer();
			DevExpress.Utils.Localization.XtraLocalizer<DevExpress.Xpf.Docking.Base.DockingStringId>.Active = new CustomDockingLocalizer();
			DevExpress.Utils.Localization.XtraLocalizer<DevExpress.Xpf.Charts.Localization.ChartStringId>.Active = new CustomChartLocalizer();
			DevExpress.Utils.Localization.XtraLocalizer<DevExpress.XtraPivotGrid.Localization.PivotGridStringId>.Active = new CustomPivotGridLocalizer();
			DevExpress.Utils.Localization.XtraLocalizer<DevExpress.Xpf.Printing.PrintingStringId>.Active = new CustomPrintingLocalizer();
			DevExpress.Utils.Localization.XtraLocalizer<DevExpress.Xpf.Reports.UserDesigner.Localization.ReportDesignerStringId>.Active = new CustomReportDesignerLocalizer();
			DevExpress.Utils.Localization.XtraLocalizer<DevExpress.Xpf.NavBar.NavBarStringId>.Active = new CustomNavBarLocalizer();
		}
	}

	/// <summary>Description of CustomEditorLocalizer.</summary>
	internal sealed class CustomEditorLocalizer : DevExpress.Xpf.Editors.EditorLocalizer
	{
		/// <summary>Populates a dictionary with translations.</summary>
		protected override void PopulateStringTable()
		{
			// Base defaults are filled first, so PopulateStrings only overrides ids that have a
			// resource and every other id keeps its default text. The other localizers below
			// follow the same two steps for their own enum.
			base.PopulateStringTable();
			Localizer.PopulateStrings(XtraLocalizierHelper<DevExpress.Xpf.Editors.EditorStringId>.GetStringTable(this));
		}
	}

	/// <summary>Description of CustomGridLocalizer.</summary>
	internal sealed class CustomGridLocalizer : DevExpress.Xpf.Grid.GridControlLocalizer
	{
		/// <summary>Populates a dictionary with translations.</summary>
		protected override void PopulateStringTable()
		{
			base.PopulateStringTable();
			Localizer.PopulateStrings(XtraLocalizierHelper<DevExpress.Xpf.Grid.GridControlStringId>.GetStringTable(this));
		}
	}

	/// <summary>Description of CustomDockingLocalizer.</summary>
	internal sealed class CustomDockingLocalizer : DevExpress.Xpf.Docking.Base.DockingLocalizer
	{
		/// <summary>Populates a dictionary with translations.</summary>
		protected override void PopulateStringTable()
		{
			base.PopulateStringTable();
			Localizer.PopulateStrings(XtraLocalizierHelper<DevExpress.Xpf.Docking.Base.DockingStringId>.GetStringTable(this));
		}
	}

	/// <summary>Description of CustomChartLocalizer.</summary>
	internal sealed class CustomChartLocalizer : DevExpress.Xpf.Charts.Localization.ChartLocalizer
	{
		/// <summary>Populates a dictionary with translations.</summary>
		protected override void PopulateStringTable()
		{
			base.PopulateStringTable();
			Localizer.PopulateStrings(XtraLocalizierHelper<DevExpress.Xpf.Charts.Localization.ChartStringId>.GetStringTable(this));
		}
	}

	/// <summary>Description of CustomPivotGridLocalizer.</summary>
	internal sealed class CustomPivotGridLocalizer : PivotGridLocalizer
	{
		/// <summary>Populates a dictionary with translations.</summary>
		protected override void PopulateStringTable()
		{
			base.PopulateStringTable();
			// PivotGridStringId comes from the XtraPivotGrid namespace rather than an Xpf one. Its
			// resource names still use only the simple type name, e.g. "PivotGridStringId.X".
			Localizer.PopulateStrings(XtraLocalizierHelper<PivotGridStringId>.GetStringTable(this));
		}
	}

	/// <summary>Description of CustomPrintingLocalizer.</summary>
	internal sealed class CustomPrintingLocalizer : DevExpress.Xpf.Printing.PrintingLocalizer
	{
		/// <summary>Populates a dictionary with translations.</summary>
		protected override void PopulateStringTable()
		{
			base.PopulateStringTable();
			Localizer.PopulateStrings(XtraLocalizierHelper<DevExpress.Xpf.Printing.PrintingStringId>.GetStringTable(this));
		}
	}

	/// <summary>Description of CustomReportDesignerLocalizer.</summary>
	internal sealed class CustomReportDesignerLocalizer : DevExpress.Xpf.Reports.UserDesigner.Localization.ReportDesignerLocalizer
	{
		/// <summary>Populates a dictionary with translations.</summary>
		protected override void PopulateStringTable()
		{
			base.PopulateStringTable();
			Localizer.PopulateStrings(XtraLocalizierHelper<DevExpress.Xpf.Reports.UserDesigner.Localization.ReportDesignerStringId>.GetStringTable(this));
		}
	}

	/// <summary>Description of CustomNavBarLocalizer.</summary>
	internal sealed class CustomNavBarLocalizer : DevExpress.Xpf.NavBar.NavBarLocalizer
	{
		/// <summary>Populates a dictionary with translations.</summary>
		protected override void PopulateStringTable()
		{
			base.PopulateStringTable();
			Localizer.PopulateStrings(XtraLocalizierHelper<DevExpress.Xpf.NavBar.NavBarStringId>.GetStringTable(this));
		}
	}
}
