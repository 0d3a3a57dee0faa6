/*
 * Provides WPF UI helpers: named colours listed from the Brushes class, the values of
 * UiSchedulerScaleType, removal of saved window-state settings after a yes/no prompt, and a
 * debouncer. DelayedInvoker keeps static state shared by all its callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Worm.Settings;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf
{
	public class Utils
	{
		#region Static properties

		public static IEnumerable<ColorItem> ColorList
		{
			get
			{
				// Reads every public static Brushes property by reflection on each enumeration,
				// with a null target because the properties are static.
				return typeof(Brushes).GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance)
					.Select(property => new ColorItem((SolidColorBrush)property.GetValue(null, null), property.Name));
			}
		}

		public static IEnumerable<UiSchedulerScaleType> ScaleTypes
		{
			get { return Enum.GetValues(typeof(UiSchedulerScaleType)).Cast<UiSchedulerScaleType>(); }
		}
		#endregion

		public static void DeleteWindowsStateFromDb(int id)
		{
			if (UiMessageBox.Show("Czy na pewno chcesz przywrócić domyślne ustawienia okien", string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
			{
				return;
			}
			// Deletes only settings whose key starts with "WindowState" and that belong to the
			// given owner.
			DbObject<Setting>.Where(set => set.Key.Like("WindowState%") && set.OwnerId == id).Load().Delete();
		}
	}

	public static class DelayedInvoker
	{
		static bool _confillerWaiting;

		static DateTime _lastHit;

		public static void Invoke(Action action, TimeSpan delay)
		{
			// Runs on a thread-pool thread, so the caller never blocks and the action also runs
			// there.
			ThreadPool.QueueUserWorkItem(callback => QueueAction(action, delay));
		}

		static void QueueAction(Action action, TimeSpan delay)
		{
			_lastHit = DateTime.Now;
			// Later calls only push the deadline forward. With a 500 ms delay and calls at 0 and
			// 300 ms, the action runs once, at about 800 ms.
			if (_confillerWaiting)
			{
				return;
			}
			_confillerWaiting = true;
			while (_lastHit > DateTime.Now - delay)
			{
				Thread.Sleep(25);
			}
			action.Invoke();
			// Cleared only after the action returns, so the next call starts a new wait.
			_confillerWaiting = false;
		}
	}

	public class ColorItem
	{
		#region Constructors

		public ColorItem(SolidColorBrush color, string name)
		{
			Color = color;
			Name = name;
		}
		#endregion
		#region Properties

		public SolidColorBrush Color { get; set; }

		public string Name { get; set; }
		#endregion

		public override string ToString()
		{
			return Name;
		}
	}
}
