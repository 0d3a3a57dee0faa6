/*
 * Loads every stored calendar template into an observable list when the control is connected, and
 * lets the user add or remove templates and add or remove their events. Each event's weekday flags
 * are edited through unbound grid columns. Removing a template that is already stored only queues
 * it in a set. Save deletes the queued templates first and then saves every template still in the
 * list, adding all outcomes into one Result, which the toolbar handler passes to OnTemplatesSaved.
 * SelectedTemplate raises change notifications for itself and for IsTemplateSelected.
 */
using System;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using Lorvirix.Manufacture.Business.Schedules;
using Worm;
using Worm.Core;
using Worm.Ui.Core;


namespace Lorvirix.Manufacture.Schedule.CalendarDef
{
	public partial class CalendarTemplatesControl: ICustomControl, INotifyPropertyChanged
	{
		public CalendarTemplatesControl()
		{
			InitializeComponent();
			this.DataContext= this;
		}

		public void Connect(object obj, UiCustomControl uiCustomControl)
		{
			Init();
		}
		public event UiCustomControlEventArgs Refresh;

		public string Caption
		{
			get { return "Szablony dostępności zasobów"; }
		}

		public bool IsReadOnly { get; set; }

		/// <summary>
		/// Holds only templates that are already stored; new ones need no deletion, and the set
		/// ignores a template queued twice.
		/// </summary>
		private HashSet<CalendarTemplate> TemplatesToDeleteOnCommit { get; } = new HashSet<CalendarTemplate>();
		public ObservableCollection<CalendarTemplate> Templates { get; set; } = new ObservableCollection<CalendarTemplate>();

		public void Init()
		{
			// Clearing first keeps a repeated Connect from duplicating entries; the pending
			// deletions are left as they are.
			Templates.Clear();
			foreach (var tpl in DbObject<CalendarTemplate>.All().AsEnumerable())
			{
				Templates.Add(tpl);
			}
		}
	
		private void SaveTemplates(object sender, ItemClickEventArgs e)
		{
			var result = Save();
			OnTemplatesSaved?.Invoke(result, this);
		}

		public Action<Result, CalendarTemplatesControl> OnTemplatesSaved { get; set; }

		#region ucSelectedTemplate

		public bool IsTemplateSelected => SelectedTemplate != null;

		private CalendarTemplate selectedTemplate = null;

		public CalendarTemplate SelectedTemplate
		{
			get => selectedTemplate;
			set
			{
				selectedTemplate = value;
				OnPropertyChanged(nameof(SelectedTemplate));
				OnPropertyChanged(nameof(IsTemplateSelected));
			}
		}


		private void AddNewTemplate(object sender, ItemClickEventArgs e)
		{
			Templates.Add(new CalendarTemplate()
			{
				Name = "Nowy szablon"
			});
		}

		private void DelSelectedTemplate(object sender, ItemClickEventArgs e)
		{
			DelTemplate(SelectedTemplate);
		}

		private void DelTemplate(CalendarTemplate template)
		{
			// Going through the property raises notifications, so IsTemplateSelected turns false
			// before the template leaves the list.
			if (template == selectedTemplate)
			{
				SelectedTemplate = null;
			}

			// A null template, as when nothing is selected, does nothing.
			if (template != null)
			{
				Templates.Remove(template);
				if (!template.IsNew)
				{
					TemplatesToDeleteOnCommit.Add(template);
				}
			}
		}

		#endregion

		#region  events

		private void AddEvent(object sender, ItemClickEventArgs itemClickEventArgs)
		{
			SelectedTemplate.Events.Add(new CalendarEvent());
		}

		private void DelEvent(object sender, ItemClickEventArgs e)
		{
			if (EventsGrid.View.FocusedRow is CalendarEvent calendarEvent)
			{
				SelectedTemplate.Events.Remove(calendarEvent);
			}
		}

		/// <summary>
		/// Handles only columns whose FieldName starts with "Day."; the column's UnboundExpression
		/// must parse as a DaysOfWeek member, and the cell reads or writes that single bit of the
		/// row event's flags.
		/// </summary>
		private void EventsGrid_OnCustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			if (!e.Column.FieldName.StartsWith("Day."))
			{
				return; // nie chodzi o dzień
			}

			if (!Enum.TryParse(e.Column.UnboundExpression, out DaysOfWeek day))
			{
				return; // cosik crazy
			}

			var calEvent = (CalendarEvent)((GridControl)sender).GetRowByListIndex(e.ListSourceRowIndex);
			if (e.IsGetData)
			{
				// For example, with flags A|B and the column for B, the AND yields B, so the cell
				// shows true; for a column C it yields zero and shows false.
				e.Value = ((calEvent.DaysOfWeek & day) == day);
			}

			if (e.IsSetData)
			{
				// Any value other than a boxed true, including null, clears the bit.
				if (true.Equals(e.Value))
				{
					calEvent.DaysOfWeek |= day;
				}
				else
				{
					calEvent.DaysOfWeek &= ~day;
				}
			}
		}


		#endregion
		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged(string property)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
		}

		public Result Save()
		{
			var result = new Result();
			// Deletions run before saves; the queue is emptied only when all of them succeeded, so
			// failed deletions are tried again on the next Save, while saving goes ahead either
			// way.
			foreach (var template in TemplatesToDeleteOnCommit)
			{
				result += template.Delete();
			}

			if (result.Succeed)
			{
				TemplatesToDeleteOnCommit.Clear();
			}

			foreach (var template in Templates)
			{
				result += template.Save();
			}

			return result;
		}
	}
}
