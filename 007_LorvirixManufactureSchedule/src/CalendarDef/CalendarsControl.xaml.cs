/*
 * Edits calendars loaded from the database, along with their periods and holidays, in a WPF
 * control that is its own binding source. Init fills Templates and Calendars, skipping calendars
 * queued for deletion, and selects the one matching the given default. All edits stay in memory
 * until Save. Removing a stored calendar only queues it, and Save deletes the queued ones before
 * saving every listed calendar. The combined result goes to OnCalendarsSaved, and property
 * notifications keep derived flags such as IsSelectedCalendarDefault in step with the selection
 * and the default.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using Lorvirix.Manufacture.Business.Schedules;
using Worm;
using Worm.Core;
using Calendar = Lorvirix.Manufacture.Business.Schedules.Calendar;

namespace Lorvirix.Manufacture.Schedule.CalendarDef
{
    public partial class CalendarsControl : UserControl, INotifyPropertyChanged
    {
        private Calendar _defaultCalendar;
        private Calendar _selectedCalendar;
        private CalendarPeriod _selectedPeriod;
        private CalendarHoliday _selectedHoliday;

        /// <summary>
        /// Stored calendars removed from the list wait here until Save. The set outlives Init
        /// reloads, which filter by Id against it.
        /// </summary>
        private HashSet<Calendar> CalendarsToDeleteOnCommit { get; } = new HashSet<Calendar>();
        public ObservableCollection<Calendar> Calendars { get; set; } = new ObservableCollection<Calendar>();
        public ObservableCollection<CalendarTemplate> Templates { get; set; } = new ObservableCollection<CalendarTemplate>();
        public CalendarsControl()
        {
            InitializeComponent();
            // XAML bindings resolve against the control's own properties.
            DataContext = this;
        }
        /// <summary>
        /// Called after a toolbar save and after templates are saved in the template window.
        /// </summary>
        public Action<Result, CalendarsControl> OnCalendarsSaved { get; set; }
        public bool IsCalendarSelected => SelectedCalendar != null;
        /// <summary>
        /// An auto-property that raises no change notification, so a change made after the view has
        /// read ShowCalendarList is not announced.
        /// </summary>
        public bool EditDefaultCalendarOnly { get; set; }
        public bool ShowCalendarList => !EditDefaultCalendarOnly;
        public Calendar DefaultCalendar
        {
            get => _defaultCalendar;
            set
            {
                // Skipping unchanged values avoids redundant notifications.
                if (Equals(value, _defaultCalendar)) return;
                _defaultCalendar = value;
                OnPropertyChanged(nameof(DefaultCalendar));
                OnPropertyChanged(nameof(IsSelectedCalendarDefault));
            }
        }
        public bool IsSelectedCalendarDefault
        {
            get => SelectedCalendar == DefaultCalendar;
            set
            {
                // Unchecking clears the default outright. The extra notification below refreshes
                // the binding even when the DefaultCalendar setter returns early because nothing
                // changed.
                DefaultCalendar = value ? SelectedCalendar : null;
                OnPropertyChanged(nameof(IsSelectedCalendarDefault));
            }
        }
        public Calendar SelectedCalendar
        {
            get => _selectedCalendar;
            set
            {
                _selectedCalendar = value;
                // Clearing the period keeps DelPeriod from removing a period picked under the
                // previously selected calendar.
                SelectedPeriod = null;
                OnPropertyChanged(nameof(SelectedCalendar));
                OnPropertyChanged(nameof(IsCalendarSelected));
                OnPropertyChanged(nameof(IsSelectedCalendarDefault));
            }
        }
        public CalendarPeriod SelectedPeriod
        {
            get => _selectedPeriod;
            set
            {
                _selectedPeriod = value;
                OnPropertyChanged(nameof(SelectedPeriod));
            }
        }
        public CalendarHoliday SelectedHoliday
        {
            get => _selectedHoliday;
            set
            {
                _selectedHoliday = value;
                OnPropertyChanged(nameof(SelectedHoliday));
            }
        }
        public void Init(Calendar defaultCalendar = null, bool defaultCalendarOnly = false)
        {
            Templates.Clear();
            // The query runs here. Templates and calendars are reloaded fresh on each Init,
            // replacing any unsaved in-memory edits.
            foreach (var template in DbObject<CalendarTemplate>.All().AsEnumerable())
                Templates.Add(template);
            Calendars.Clear();
            foreach (var calendar in DbObject<Calendar>.All().AsEnumerable())
            {
                // Calendars queued for deletion stay out of the list.
                if (CalendarsToDeleteOnCommit.Any(c => c.Id == calendar.Id))
                    continue;
                Calendars.Add(calendar);
                // Matching by Id lets a default passed as a different instance select the loaded
                // one. For example, a default with Id 5 selects the list entry with Id 5.
                if (calendar.Id == defaultCalendar?.Id)
                    SelectedCalendar = calendar;
            }
            // Holds the passed object itself, not the list instance found above.
            DefaultCalendar = defaultCalendar;
            // Only ever switches the flag on; Init never turns it back off.
            if (defaultCalendarOnly && DefaultCalendar != null)
                EditDefaultCalendarOnly = true;
        }
        public Result Save()
        {
            Result result = new Result();
            // Queued deletions run before saves. The queue is cleared only when the combined
            // result reports success; otherwise the whole queue stays and is retried on the next
            // Save.
            foreach (var cal in CalendarsToDeleteOnCommit)
                result += cal.Delete();
            if (result.Succeed)
                CalendarsToDeleteOnCommit.Clear();
            // Every listed calendar is saved, new and existing, even when a deletion above failed.
            foreach (var cal in Calendars)
                result += cal.Save();
            return result;
        }
        #region dodawanie i usuwanie kalendarzy/okresów/wyłączeń, zmiana jako default

        /// <summary>
        /// Zapisanie wyników w bazie
        /// </summary>
        private void SaveCalendars(object sender, ItemClickEventArgs e)
        {
            Result result = Save();
            OnCalendarsSaved?.Invoke(result, this);
        }
        /// <summary>
        /// Pokazanie dialogu z edytorem szablonów
        /// </summary>
        private void OpenTemplates(object sender, ItemClickEventArgs e)
        {
            CalendarTemplatesWindow w = new CalendarTemplatesWindow();
            w.CalendarTemplatesControl.Init();
            w.CalendarTemplatesControl.OnTemplatesSaved = (result, ctc) =>
            {
                // Reload so template changes show, keeping the current default by its Id.
                Init(defaultCalendar: DefaultCalendar);
                OnCalendarsSaved?.Invoke(result, this);
            };
            w.Show();
        }
        /// <summary>
        /// Stworzenie nowej instancji kalendarza
        /// </summary>
        private void AddNewCalendar(object sender, ItemClickEventArgs e)
        {
            Calendar newCal = new Calendar { Name = "Nowy kalendarz" };
            Calendars.Add(newCal);
            SelectedCalendar = newCal;
        }
        /// <summary>
        /// Ustawienie kalendarza jako domyślnego
        /// </summary>
        private void SetSelectedCalendarDefault(object sender, ItemClickEventArgs e)
        {
            DefaultCalendar = SelectedCalendar;
        }

        /// <summary>
        /// metoda uruchamiana  z kliknięcia -> usuń wybrany kalendarz
        /// </summary>
        private void DelSelectedCalendar(object sender, ItemClickEventArgs e)
        {
            DelCalendar(SelectedCalendar);
        }
        /// <summary>
        /// wyrzucenie kalendarza - pośredni krok. w gwoli uniknięcia mnogich comparów
        /// </summary>
        private void DelCalendar(Calendar calendar)
        {
            // Selection is cleared first so the editors stop pointing at the calendar being
            // removed.
            if (calendar == SelectedCalendar) 
                SelectedCalendar = null;
            if (calendar != null)
            {
                Calendars.Remove(calendar);
                // Stored calendars are also matched by Id, because DefaultCalendar may be a
                // different instance from the one in the list. New calendars match only by
                // reference.
                if (calendar == DefaultCalendar || (!calendar.IsNew && calendar.Id == DefaultCalendar?.Id))
                    DefaultCalendar = null;
                // A new calendar was never stored, so it is simply dropped rather than queued.
                if (!calendar.IsNew)
                {
                    CalendarsToDeleteOnCommit.Add(calendar);
                }
            }
        }

        private void AddPeriod(object sender, ItemClickEventArgs e)
        {
            var newPeriod = new CalendarPeriod(null, null, null);
            // The period starts empty for the user to fill in the grid.
            SelectedCalendar.Periods.Add(newPeriod);
        }
        private void DelPeriod(object sender, ItemClickEventArgs e)
        {
            if (SelectedPeriod == null) return;
            SelectedCalendar.Periods.Remove(SelectedPeriod);
            // Cleared so a second click does not try to remove the same period again.
            SelectedPeriod = null;
        }
        private void AddExclusion(object sender, ItemClickEventArgs e)
        {
            // A new exclusion defaults to today's date.
            SelectedCalendar.Holidays.Add(new CalendarHoliday(DateTime.Today));
        }
        private void DelExclusion(object sender, ItemClickEventArgs e)
        {
            if (SelectedHoliday == null) return;
            SelectedCalendar.Holidays.Remove(SelectedHoliday);
            // Cleared so a second click does not try to remove the same holiday again.
            SelectedHoliday = null;
        }
        #endregion
        #region INotifyPropertyChanged 
        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
