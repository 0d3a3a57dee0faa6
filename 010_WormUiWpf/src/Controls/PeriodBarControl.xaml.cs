/*
 * A WPF control that lets the user pick a date period in a DevExpress editor named periodEdit,
 * either as a single value or as two parts that DateParser splits from the editor text. The Text
 * dependency property pushes its value into the editor. Editor changes are written back to the
 * bound source of Text and, when a Filter is set, stored in Filter.Arguments. The context menu and
 * the previous/next buttons build new text through ChangeText, which also raises a change
 * notification for Tip so the normalized range can be shown again. Validation accepts at most two
 * parts, each a keyword from a fixed table or a date.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using Worm.Ui.Wpf.Forms;
using Worm.Core;
using Worm.Ui.Core;
using DateParser = Worm.Ui.Core.DateParser;

namespace Worm.Ui.Wpf.Controls;

/// <summary>
/// Interaction logic for PeriodBarControl.xaml
/// </summary>
public partial class PeriodBarControl : INotifyPropertyChanged
{
    public PeriodBarControl()
    {
        InitializeComponent();
        // The menu is built once, here in the constructor, so headers that show today's day, month
        // or year keep the date from when the control was created.
        periodEdit.ContextMenu = CreateContextMenu();
        periodEdit.EditValueChanged += PeriodEditOnEditValueChanged;
    }

    /// <summary>
    /// Filter is registered without a change callback; its changes are handled in the
    /// OnPropertyChanged override below.
    /// </summary>
    public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(PeriodFilter), typeof(PeriodBarControl));

    /// <summary>
    /// The default value is an empty string, and the change callback copies each new value into the
    /// editor.
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text",
        typeof(string), typeof(PeriodBarControl),
        new FrameworkPropertyMetadata("", OnTextValueChanged));

    public PeriodFilter Filter
    {
        get => (PeriodFilter)GetValue(FilterProperty);
        set => SetValue(FilterProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    private void PeriodEditOnEditValueChanged(object sender, EditValueChangedEventArgs editValueChangedEventArgs)
    {
        // If Text is data-bound, the current Text value is passed, with the binding path, to
        // SetMemberValue on the bound data item.
        var bindingExpression = GetBindingExpression(TextProperty);
        bindingExpression?.DataItem.SetMemberValue(bindingExpression.ParentBinding.Path.Path, Text);
        if (Filter != null)
        {
            // The filter receives the split parts of the editor text, not the Text property.
            Filter.Arguments = DateParser.SplitPeriodDates(periodEdit.Text);
        }
    }

    private static void OnTextValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((PeriodBarControl)d).periodEdit.Text = (string)e.NewValue;
    }

    private ContextMenu CreateContextMenu()
    {
        var itemCalendar = CreateContextMenuItem("Kalendarz", "itemCalendar");
        itemCalendar.Click += ItemCalendarClick;
        // The header shows today's date as it was when the menu was built.
        var itemDay = CreateContextMenuItem($"Dziś ({DateTime.Today:yyyy-MM-dd})", "itemDay");
        itemDay.Click += ItemDayClick;
        // The header uses the name of the Month member whose value equals the current month
        // number, followed by the year.
        var itemMonth = CreateContextMenuItem($"{Enum.GetName(typeof(Month), DateTime.Today.Month)} {DateTime.Today.Year}", "itemMonth");
        itemMonth.Click += ItemMonthClick;
        var itemYear = CreateContextMenuItem($"{DateTime.Today.Year} rok", "itemYear");
        itemYear.Click += ItemYearClick;
        // This "go to" item only holds the next and previous period items and has no click handler
        // of its own.
        var itemAdditionalActions = CreateContextMenuItem($"Idź do", "itemAdditionalActions");
        var itemNextPeriod = CreateContextMenuItem("Następny okres", "itemNextPeriod");
        itemNextPeriod.Click += ItemChangePeriodClick;
        var itemPreviousPeriod = CreateContextMenuItem("Poprzedni okres", "itemPreviousPeriod");
        itemPreviousPeriod.Click += ItemChangePeriodClick;
        itemAdditionalActions.Items.Add(itemNextPeriod);
        itemAdditionalActions.Items.Add(itemPreviousPeriod);

        var menu = new ContextMenu
        {
            Items = { itemCalendar, itemDay, itemMonth, itemYear, new Separator(), itemAdditionalActions, CreateItemMonths(), CreateItemYears() }
        };
        return menu;
    }


    /// <summary>
    /// Builds a submenu with previous, current and next month keyword entries, followed by a list
    /// of nearby months.
    /// </summary>
    private MenuItem CreateItemMonths()
    {
        var itemMonths = CreateContextMenuItem("Przejdź do miesiąca", "itemMonths");
        itemMonths.Items.Add(CreateContextMenuItem("Poprzedni", "itemLastMonth", () => ChangeText("Poprzedni miesiąc"), Colors.Blue));
        itemMonths.Items.Add(CreateContextMenuItem("Bieżący", "itemThisMonth", () => ChangeText("Ten miesiąc"), Colors.Blue));
        itemMonths.Items.Add(CreateContextMenuItem("Następny", "itemNextMonth", () => ChangeText("Następny miesiąc"), Colors.Blue));
        itemMonths.Items.Add(new Separator());
        // Offsets run from -6 to 6, and 0 becomes a separator, so the current month is not listed.
        // In March the list runs September to February, then a separator, then April to September.
        for (var y = -6; y < 7; y++)
            if (y == 0)
                itemMonths.Items.Add(new Separator());
            else
                itemMonths.Items.Add(CreateItemMonthsSubitem(y));
        itemMonths.Items.Add(new Separator());

        return itemMonths;
    }

    /// <summary>
    /// Builds the year submenu with keyword entries, then three years on each side of the current
    /// one.
    /// </summary>
    private MenuItem CreateItemYears()
    {
        var itemYears = CreateContextMenuItem("Przejdź do roku", "itemYears");
        itemYears.Items.Add(CreateContextMenuItem("Poprzedni", "itemLastYear", () => ChangeText("Poprzedni rok"), Colors.Blue));
        itemYears.Items.Add(CreateContextMenuItem("Bieżący", "itemThisYear", () => ChangeText("Ten rok"), Colors.Blue));
        itemYears.Items.Add(CreateContextMenuItem("Następny", "itemNextYear", () => ChangeText("Następny rok"), Colors.Blue));
        itemYears.Items.Add(new Separator());
        // Offsets run from -3 to 3, with 0 replaced by a separator, so the current year appears
        // only through the "Bieżący" keyword entry.
        for (var y = -3; y < 4; y++)
            if (y == 0)
                itemYears.Items.Add(new Separator());
            else
                itemYears.Items.Add(CreateItemYearsSubitem(y));

        return itemYears;
    }



    /// <summary>
    /// Both the next and previous menu items share this handler, and the direction comes from the
    /// item's Name.
    /// </summary>
    private void ItemChangePeriodClick(object sender, RoutedEventArgs e)
    {
        var name = ((MenuItem)sender).Name;
        ChangePeriod(name == "itemNextPeriod");
    }

    private void ButtonPreviousPeriodClick(object sender, RoutedEventArgs e)
    {
        ChangePeriod(false);
    }

    private void ButtonNextPeriodClick(object sender, RoutedEventArgs e)
    {
        ChangePeriod(true);
    }

    private void ChangePeriod(bool nextPeriod)
    {
        // The text is split, its display keywords are mapped to keys, and the result is resolved
        // to a concrete range. Text that resolves to null leaves the editor unchanged.
        var period = DateParser.GetDatePeriod(DateParser.DateQuantDisplaysToKeys(DateParser.SplitPeriodDates(periodEdit.Text)));
        if (period == null) return;
        var from = period.DateFrom;
        var to = period.DateTo;

        // jeżeli jest okres składający się z pełnych miesięcy to poprzedni/następny okres to przesunięcie o miesiąc
        if (from.Day == 1 && to.Day == 1 && from.Month != to.Month)
        {
            // Example: 1 January to 1 March becomes 1 February to 1 April for next, or 1 December
            // to 1 February for previous.
            var add = nextPeriod ? 1 : -1;
            ChangeText(from.AddMonths(add), to.AddMonths(add));
            return;
        }

        // jeżeli jest okres składający się z pełnych miesięcy zakończony ostatnim dniem miesiąca to poprzedni/następny okres to przesunięcie o liczbę jego miesięcy
        if (from.Day == 1 && to.Day == DateTime.DaysInMonth(to.Year, to.Month))
        {
            // This is an inclusive month count. For 1 January to 31 March it is 0*12 + 3 - 1 + 1 =
            // 3, so next gives 1 April to 30 June.
            var months = (to.Year - from.Year) * 12 + to.Month - from.Month + 1;
            var add = nextPeriod ? months : -months;
            to = to.AddMonths(add);
            // The end is rebuilt as the last day of its month because AddMonths keeps or clamps
            // the day. For example, 28 February plus one month is 28 March, which this line turns
            // into 31 March.
            ChangeText(from.AddMonths(add), new DateTime(to.Year, to.Month, DateTime.DaysInMonth(to.Year, to.Month)));
            return;
        }

        // w innym wypadku poprzedni/następny okres to przesunięcie o liczbę dni zadeklarowanego okresu
        var numberOfDaysInPeriod = to - from;
        // The shift is the inclusive day count. For days 1 to 10, to - from is 9 days, so the
        // shift is 10 and gives days 11 to 20.
        var dayShift = nextPeriod ? numberOfDaysInPeriod.Days + 1 : (numberOfDaysInPeriod.Days + 1) * -1;
        ChangeText(from.AddDays(dayShift), to.AddDays(dayShift));
    }

    private MenuItem CreateItemYearsSubitem(int yearToAdd)
    {
        var date = DateTime.Today.AddYears(yearToAdd);
        // The Name encodes the year as "item_<year>", which ItemYearsSubitemClick splits on '_' to
        // rebuild the range.
        var item = CreateContextMenuItem(date.Year.ToString(CultureInfo.InvariantCulture), $"item_{date.Year}");
        item.Click += ItemYearsSubitemClick;
        return item;
    }

    private MenuItem CreateItemMonthsSubitem(int monthToAdd)
    {
        var date = DateTime.Today.AddMonths(monthToAdd);
        // The Name encodes "item_<month>_<year>" with an unpadded month number.
        // ItemMonthsSubitemClick reads parts 1 and 2 from it.
        var item = CreateContextMenuItem($"{Enum.GetName(typeof(Month), date.Month)} {date.Year}", $"item_{date.Month}_{date.Year}");
        item.Click += ItemMonthsSubitemClick;
        return item;
    }

    /// <summary>
    /// The color defaults to black. When clickAction is given, it is wired to Click, so the caller
    /// does not need a handler with sender and event arguments.
    /// </summary>
    private static MenuItem CreateContextMenuItem(string header, string name, Action clickAction = null, Color? color = null)
    {
        var item = new MenuItem
        {
            Header = header,
            Name = name,
            Foreground = new SolidColorBrush(color ?? Colors.Black)
        };
            
        if (clickAction != null)
            item.Click += (sender, e) => clickAction();
        return item;
    }

    private void ItemCalendarClick(object sender, RoutedEventArgs e)
    {
        // The calendar window is shown without blocking. The range is applied only after it
        // closes, and only when ClosedCorrectly converts to true, using the selected start and end
        // dates.
        Window window = new CalendarWindow();
        window.Show();
        window.Closed += (se, a) =>
        {
            var calendar = (CalendarWindow)se;
            if (Convert.ToBoolean(calendar.ClosedCorrectly))
                ChangeText(calendar.StartDate.SelectedDate.Value, calendar.EndDate.SelectedDate.Value);
        };
    }

    private void ItemDayClick(object sender, RoutedEventArgs e)
    {
        // This writes the editor directly instead of calling ChangeText, so no Tip change
        // notification is raised here.
        periodEdit.Text = DateTime.Today.ToString("yyyy-MM-dd");
    }

    private void ItemMonthClick(object sender, RoutedEventArgs e)
    {
        var year = DateTime.Today.Year;
        var month = DateTime.Today.Month;
        ChangeText(new DateTime(year, month, 1), new DateTime(year, month, DateTime.DaysInMonth(year, month)));
    }

    private void ItemYearClick(object sender, RoutedEventArgs e)
    {
        var year = DateTime.Today.Year;
        ChangeText(new DateTime(year, 1, 1), new DateTime(year, 12, 31));
    }

    private void ItemMonthsSubitemClick(object sender, RoutedEventArgs e)
    {
        var name = ((MenuItem)sender).Name.Split('_');
        // The month length comes from the year and month parsed from the item Name, so February
        // gets 28 or 29 days as needed.
        var numberOfDays = DateTime.DaysInMonth(Convert.ToInt32(name[2]), Convert.ToInt32(name[1]));
        ConvertToDates($"{name[2]}-{name[1]}-01", $"{name[2]}-{name[1]}-{numberOfDays}");
    }

    private void ItemYearsSubitemClick(object sender, RoutedEventArgs e)
    {
        var name = ((MenuItem)sender).Name.Split('_');
        ConvertToDates($"{name[1]}-01-01", $"{name[1]}-12-31");
    }

    /// <summary>
    /// Convert.ToDateTime parses the "year-month-day" strings using the current culture before the
    /// range is formatted again.
    /// </summary>
    private void ConvertToDates(string startDate, string endDate)
    {
        ChangeText(Convert.ToDateTime(startDate), Convert.ToDateTime(endDate));
    }

    private void ChangeText(DateTime startText, DateTime endText)
    {
        // Both ends are written as yyyy-MM-dd, joined by "...", which is the same two-part form
        // the parser splits.
        ChangeText($"{startText:yyyy-MM-dd}...{endText:yyyy-MM-dd}");
    }

    /// <summary>
    /// All menu and button paths except ItemDayClick end here, which keeps the Tip notification in
    /// step with the editor text.
    /// </summary>
    private void ChangeText(string newText)
    {
        periodEdit.Text = newText;
        OnPropertyChanged("Tip");
    }

    /// <summary>
    /// Set from Filter.UiFilter.Name whenever Filter changes.
    /// </summary>
    public string ControlName { get; set; }

    public string Tip
    {
        get
        {
            // Null editor text is treated as empty. The result is the parsed period as an explicit
            // yyyy-MM-dd range, or an empty string when the text cannot be resolved.
            var period = DateParser.GetDatePeriod(DateParser.DateQuantDisplaysToKeys(DateParser.SplitPeriodDates(periodEdit.Text ?? "")));
            return period != null ? $"{period.DateFrom:yyyy-MM-dd}...{period.DateTo:yyyy-MM-dd}" : "";
        }
    }

    /// <summary>
    /// Margin is moved to the inner grid instead of being passed to base. Filter copies the
    /// filter's name and display text into the control. Every other property goes to the base
    /// handler.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        switch (e.Property.Name)
        {
            case "Margin":
                gridControl.Margin = (Thickness)e.NewValue;
                break;
            case "Filter":
                ControlName = Filter.UiFilter.Name;
                periodEdit.Text = Filter.DisplayText;
                break;
            default:
                base.OnPropertyChanged(e);
                break;
        }
    }

    public override string ToString()
    {
        return periodEdit.Text;
    }

    /// <summary>
    /// A null value returns without touching IsValid. More than two parts or no first part is
    /// rejected. One part is checked as unary, and two parts are checked as a pair.
    /// </summary>
    private void PeriodEditValidate(object sender, ValidationEventArgs e)
    {
        if (e.Value == null) return;
        var periods = DateParser.SplitPeriodDates(e.Value.ToString());
        if (periods.Length > 2)
        {
            e.IsValid = false;
            return;
        }

        var first = periods.FirstOrDefault();
        if (first == null)
        {
            e.IsValid = false;
            return;
        }
        var second = periods.Skip(1).FirstOrDefault();
        if (string.IsNullOrEmpty(second))
            e.IsValid = ValidateArgument(first);
        else
            e.IsValid = ValidateArgument(first, second, false);
    }

    #region Properties for Parser Validation

    /// <summary>
    /// This table maps English and Polish words to Period, a keyword that names a whole range, or
    /// Interval, a keyword that names only a length. IsKeyWord looks up entries here without regard
    /// to case.
    /// </summary>
    private static readonly Dictionary<string, KeywordType> __keywordDict = new()
    {
        { "today", KeywordType.Period },
        { "dzisiaj", KeywordType.Period },
        { "now", KeywordType.Period },
        { "teraz", KeywordType.Period },
        { "yesterday", KeywordType.Period },
        { "wczoraj", KeywordType.Period },
        { "tomorrow", KeywordType.Period },
        { "jutro", KeywordType.Period },
        { "lastweek", KeywordType.Period },
        { "poprzedni tydzień", KeywordType.Period },
        { "thisweek", KeywordType.Period },
        { "ten tydzień", KeywordType.Period },
        { "nextweek", KeywordType.Period },
        { "następny tydzień", KeywordType.Period },
        { "lastmonth", KeywordType.Period },
        { "poprzedni miesiąc", KeywordType.Period },
        { "thismonth", KeywordType.Period },
        { "ten miesiąc", KeywordType.Period },
        { "nextmonth", KeywordType.Period },
        { "następny miesiąc", KeywordType.Period },
        { "lastyear", KeywordType.Period },
        { "poprzedni rok", KeywordType.Period },
        { "thisyear", KeywordType.Period },
        { "ten rok", KeywordType.Period },
        { "nextyear", KeywordType.Period },
        { "następny rok", KeywordType.Period },
        { "day", KeywordType.Interval },
        { "dzień", KeywordType.Interval },
        { "week", KeywordType.Interval },
        { "tydzień", KeywordType.Interval },
        { "month", KeywordType.Interval },
        { "miesiąc", KeywordType.Interval },
        { "quarter", KeywordType.Interval },
        { "kwartał", KeywordType.Interval },
        { "year", KeywordType.Interval },
        { "rok", KeywordType.Interval }
    };

    #region DateParser

    public bool ValidateArgument(string arg1)
    {
        return ValidateArgument(arg1, "", true);
    }

    /// <summary>
    /// Walidacja argumentów 
    /// </summary>
    /// <param name="arg1">Pierwszy argument</param>
    /// <param name="arg2">Drugi argument</param>
    /// <returns>Informacja czy lista argumentów jest poprawna</returns>
    public bool ValidateArgument(string arg1, string arg2, bool isUnary)
    {
        // A single argument must be a Period keyword or a parsable date. An Interval such as
        // "month" alone is rejected.
        if (isUnary)
        {
            var arg1Keyword = IsKeyWord(arg1);

            return arg1Keyword == KeywordType.Period
                   || DateTime.TryParse(arg1, out var _);
        }
        else
        {
            var arg1Keyword = IsKeyWord(arg1);
            var arg2Keyword = IsKeyWord(arg2);

            // If either side is a Period, the other may be any keyword or a date. Otherwise an
            // Interval needs a date on the other side, so "2024-01-01" with "month" passes but
            // "month" with "week" fails. Without keywords, both sides must be dates.
            if (arg1Keyword == KeywordType.Period)
            {
                return arg2Keyword == KeywordType.Interval
                       || arg2Keyword == KeywordType.Period
                       || DateTime.TryParse(arg2, out var _);
            }
            else if (arg2Keyword == KeywordType.Period)
            {
                return arg1Keyword == KeywordType.Interval
                       || arg1Keyword == KeywordType.Period
                       || DateTime.TryParse(arg1, out var _);
            }
            else if (arg1Keyword == KeywordType.Interval)
            {
                return DateTime.TryParse(arg2, out var _);
            }
            else if (arg2Keyword == KeywordType.Interval)
            {
                return DateTime.TryParse(arg1, out var _);
            }
            else
            {
                return DateTime.TryParse(arg1, out var _)
                       && DateTime.TryParse(arg2, out var _);
            }
        }
    }

    /// <summary>
    /// Funkcja sprawdza czy tekst jest słowem kluczowym
    /// </summary>
    /// <param name="value">Tekst do sprawdzenia</param>
    private static KeywordType IsKeyWord(string value)
    {
        // This is a linear scan where the first entry matching without regard to case wins. Text
        // that matches no entry returns KeywordType.None.
        foreach (var item in __keywordDict.Where(key => string.Equals(key.Key, value, StringComparison.InvariantCultureIgnoreCase)))
        {
            return item.Value;
        }

        return KeywordType.None;
    }
    #endregion
    #endregion

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged(string propertyName)
    {
        // The delegate is copied to a local first so that a handler removed during the call cannot
        // cause a null invocation.
        var handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }


}
