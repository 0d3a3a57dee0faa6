/*
 * GoToTimeForm edits a date and a time of day separately and passes each actual change of the
 * combined value to the apply callback at once. Cancel restores the starting value through the
 * same path. ProcessSelectForm uses its ProcessSelectModel as DataContext and reports OK or Cancel
 * through DialogResult.
 */
using Worm.Ui.Wpf;
using System;
using System.Windows.Controls;


namespace Lorvirix.Manufacture.Schedule.Forms
{
	/// <summary>
	/// Interaction logic for GoToTimeForm.xaml
	/// </summary>
	public partial class GoToTimeForm : UiBaseWindow
	{
		private readonly  Action<DateTime> _apply;

		private readonly DateTime _initialDateTime;

		public GoToTimeForm(DateTime initialDateTime, Action<DateTime> apply)
		{
			InitializeComponent();

			// Runs before _apply is assigned, so setting the starting value invokes no callback;
			// the copy is kept for Cancel.
			SelectedDateTime = _initialDateTime = initialDateTime;

			_apply = apply;

			DataContext = this;
		}

		public DateTime SelectedDate
		{
			get => SelectedDateTime.Date;
			set
			{
				// Keeps the current time of day; for example, with 1 March 10:30 selected, picking
				// 5 March gives 5 March 10:30.
				SelectedDateTime = value.Date + SelectedTime.TimeOfDay;
				OnPropertyChanged();
			}
		}


		public DateTime SelectedTime
		{
			// Returns the whole value; the setter replaces only the time of day and keeps the
			// date.
			get => SelectedDateTime;
			set
			{
				SelectedDateTime = SelectedDate + value.TimeOfDay;
				OnPropertyChanged();
			}
		}

		private DateTime _selectedDateTime;

		private DateTime SelectedDateTime
		{
			get => _selectedDateTime;
			set
			{
				// The callback runs only when Set returns true.
				if (Set(ref _selectedDateTime, value))
				{
					_apply?.Invoke(_selectedDateTime);
				}
			}
		}

		private void OkClick(object sender, System.Windows.RoutedEventArgs e)
		{
			Close();
		}

		private void CancelClick(object sender, System.Windows.RoutedEventArgs e)
		{
			// Setting the starting value back invokes the callback with it whenever the value had
			// changed.
			SelectedDateTime = _initialDateTime;
			Close();
		}
	}

	public partial class ProcessSelectForm : UiBaseWindow
	{
		public ProcessSelectForm(ProcessSelectModel model)
		{
			InitializeComponent();

			Model = model;
		}

		public ProcessSelectModel Model
		{
			get => (ProcessSelectModel)DataContext;
			set => DataContext = value;
		}

		private void OkClick(object sender, System.Windows.RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void CancelClick(object sender, System.Windows.RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}
	}
}
