/*
 * Provides a combo-box time editor whose list holds HH:mm entries between a start and end time at
 * a fixed minute step, two-way bound to a TimeSpan property through TimeSpanToStringConverter.
 * Typed text is normalised to HH:mm on Enter, Tab and validation, or replaced by the first list
 * entry. When the template names a referenced control, each accepted value finds that control in
 * the View, rebuilds its list to start at this control's time and shifts its value by as much as
 * this control moved. It then writes the new value to the bound property, with _oldPickerValue
 * holding the previous time for that shift.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using Worm.Ui.Core;
using TextAlignment = System.Windows.TextAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace Worm.Ui.Wpf.UiControls
{
    public class UiTimePickerControl : LabeledControl
    {
        /// <summary>
        /// Binding source; the EditValue binding is only created when both this and the template
        /// Binding are present.
        /// </summary>
        private readonly object _object;
        private ComboBoxEdit _timePicker;
        /// <summary>
        /// Last exactly five-character value; read as the earlier time when a referenced control is
        /// shifted, and as this control's own previous time when it is the referenced one.
        /// </summary>
        private string _oldPickerValue;

        public UiTimePickerControl(UiTimePicker uiTimePicker, object obj) : base(uiTimePicker, obj)
        {
            _object = obj;
            Content = CreateUiDatePicker();
        }

        public UiTimePicker UiTimePickerTemplate => UiLabeledControl as UiTimePicker;

        /// <summary>
        /// Set by a referring control; once true, SetItemSource builds the list from that control's
        /// time instead of StartTime and EndTime.
        /// </summary>
        public bool IsReferenced { get; set; }


        private UIElement CreateUiDatePicker()
        {
            _timePicker = CreateUiControl<ComboBoxEdit>(UiTimePickerTemplate, DataContext);

            if (!string.IsNullOrEmpty(UiTimePickerTemplate.ControlName))
                Name = UiTimePickerTemplate.ControlName;

            // The list must be filled before SetPickerString, whose fallback is Items[0].
            SetItemSource();
            _oldPickerValue = "";

            if (_object != null && !string.IsNullOrEmpty(UiTimePickerTemplate.Binding))
            {
                _timePicker.SetBinding(BaseEdit.EditValueProperty, new Binding
                {
                    Source = _object,
                    Mode = BindingMode.TwoWay,
                    Path = new PropertyPath(UiTimePickerTemplate.Binding),
                    Converter = new TimeSpanToStringConverter()
                    
                });
            }

            // In design mode the editor is laid out without normalisation or event handlers.
            if (_isDesignMode)
            {
                return GetLabeledElement(_timePicker, UiTimePickerTemplate);
            }

            SetPickerString();
            _timePicker.SelectedIndexChanged += delegate 
            {
                // Typed text that matches no entry gives -1 here and is only processed on Enter or
                // Tab.
                if(_timePicker.SelectedIndex != -1)
                    PickerValuesChanged();
            };
            _timePicker.KeyDown += delegate(object se, KeyEventArgs a)
            {
                if (a.Key == Key.Return || a.Key == Key.Tab)
                    SetPickerString();
            };
            _timePicker.Validate += TimePickerValidate;
            return GetLabeledElement(_timePicker, UiTimePickerTemplate);
        }

        private void TimePickerValidate(object sender, ValidationEventArgs e)
        {
            if(e.Value == null)
                return;
            // Text containing the markers "godz." or "min." is split on ':' and reparsed as hour
            // and minute.
            if (e.Value.ToString().Contains("godz.") || e.Value.ToString().Contains("min."))
            {
                SetPickerTextForTwoArgument(e.Value.ToString().Split(':'));
                
            }
        }

        /// <summary>
        /// Chooses a parser by the number of ':' parts: one part is read as compact digits, two or
        /// three as hour and minute with any seconds part ignored. More parts or a null value
        /// select the first entry, and PickerValuesChanged runs afterwards in every case.
        /// </summary>
        private void SetPickerString()
        {
            if (_timePicker.EditValue == null)
                _timePicker.SelectedIndex = 0;
            else
                switch (_timePicker.EditValue.ToString().Split(':').Length)
                {
                    case 1:
                        SetPickerTextForOneArgument();
                        break;
                    case 2:
                    case 3:
                        SetPickerTextForTwoArgument(_timePicker.EditValue.ToString().Split(':'));
                        break;
                    default:
                        _timePicker.SelectedIndex = 0;
                        break;

                }
            PickerValuesChanged();

        }

        private void SetPickerTextForOneArgument()
        {
            int parsedValue;
            if (!int.TryParse(_timePicker.EditValue.ToString(), out parsedValue))
            {
                _timePicker.EditValue = _timePicker.Items[0].ToString();
                return;
            }
            string tempValue = _timePicker.EditValue.ToString().TrimStart('0');
            if (tempValue.Length > 4 || tempValue.Length == 0)
            {
                _timePicker.EditValue = _timePicker.Items[0].ToString();
                return;
            }
            // Leading zeros are already stripped, so by digit count "7" gives "07:00", "15" gives
            // "15:00" (but "30" the first entry), "930" gives "09:30", "905" gives "09:05" and
            // "1245" gives "12:45"; all zeros, non-numeric text or more than four digits give the
            // first entry.
            switch (tempValue.Length)
            {
                case 1:
                    _timePicker.EditValue = "0" + tempValue + ":00";
                    break;
                case 2:
                    _timePicker.EditValue = (parsedValue < 24) ? tempValue + ":00" : _timePicker.Items[0].ToString();
                    break;
                case 3:
                    int minuteYValue = Convert.ToInt32(tempValue.Substring(1, 2));
                    _timePicker.EditValue = minuteYValue < 60
                        ? minuteYValue >= 10 
                            ? "0" + tempValue[0] +":" + minuteYValue
                            :"0" + tempValue[0] +":0" + tempValue[2]
                        : _timePicker.Items[0].ToString();
                    break;
                default:
                    int hourValue = Convert.ToInt32(tempValue.Substring(0, 2));
                    int minuteValue = Convert.ToInt32(tempValue.Substring(2, 2));
                    _timePicker.EditValue = (hourValue < 24 && minuteValue < 60)
                                                ? $"{hourValue:D2}:{minuteValue:D2}"
                                                : _timePicker.Items[0].ToString();
                    break;
            }
        }

        private void SetPickerTextForTwoArgument(IList<string> pickerArgs)
        {
            // The minute part is cut to two characters, so "9:30 min." reads 9 and 30 into "09:30"
            // and "14:5" gives "14:05"; values out of range or non-numeric give the first entry.
            string parsedValueY = pickerArgs[1].Length <= 1 ? pickerArgs[1] : pickerArgs[1].Substring(0, 2);
            int hourValue,minuteValue;
            if (!int.TryParse(pickerArgs[0], out hourValue) || !int.TryParse(parsedValueY, out minuteValue))
            {
                _timePicker.EditValue = _timePicker.Items[0].ToString();
                return;
            }
            var hourText = hourValue < 10 ? "0" + hourValue : hourValue.ToString();
            var minuteText = minuteValue < 10 ? "0" + minuteValue : minuteValue.ToString();
            _timePicker.EditValue = (hourValue < 24 && minuteValue < 60) 
                ? hourText + ":" + minuteText 
                : _timePicker.Items[0].ToString();
        }

        /// <summary>
        /// Updates any referenced control before refreshing the View and only then records
        /// _oldPickerValue, so the referenced control receives the previous value as the old time;
        /// the Name check keeps a control from referencing itself.
        /// </summary>
        private void PickerValuesChanged()
        {
            
            if (!string.IsNullOrEmpty(UiTimePickerTemplate.ReferencedObjectName) && Name != UiTimePickerTemplate.ReferencedObjectName)
                FindReferencedControl();

            View?.Refresh();

            if (_timePicker.EditValue.ToString().Length == 5)
            {
                _oldPickerValue = _timePicker.EditValue.ToString();
            }
        }

        private void FindReferencedControl()
        {
            if(View == null)
                return;

            // The search is by element name under View, so the referenced control needs a matching
            // Name.
            UiTimePickerControl referencedObjectControl = WpfProvider.FindVisualChildByName<UiTimePickerControl>(View, UiTimePickerTemplate.ReferencedObjectName);
            if(referencedObjectControl == null)
                return;

            // Must be set before SetItemSource so that call builds the list from the passed times.
            referencedObjectControl.IsReferenced = true;

            referencedObjectControl.SetItemSource( _timePicker.EditValue.ToString(), _oldPickerValue);
            referencedObjectControl.UpdateTarget();
        }

        /// <summary>
        /// Writes the shown text as a TimeSpan straight to the bound property by reflection, then
        /// reloads the editor from the source; the property is found by the path text, so a dotted
        /// path finds nothing and nothing is written.
        /// </summary>
        private void UpdateTarget()
        {
            var binding = _timePicker.GetBindingExpression(BaseEdit.EditValueProperty);
            if(binding == null)
                return;

            var property = binding.ParentBinding.Path.Path;
            binding.DataItem.GetType().GetProperty(property)?.SetValue(binding.DataItem, TimeSpan.Parse(_timePicker.EditValue.ToString()), null);
            binding.UpdateTarget();
        }

        /// <summary>
        /// Rebuilds the list from start up to but excluding end in Interval-minute steps (15 if
        /// missing, non-numeric or zero). Unreferenced, the range is StartTime to EndTime,
        /// defaulting to a full day; referenced, it runs from the referring time to the same time a
        /// day later, so 08:00 gives 08:00, 08:15 and on to 07:45.
        /// </summary>
        private void SetItemSource(string referingObjectTime = null, string referingObjectOldTime = null)
        {
            _timePicker.Items.Clear();

            DateTime start = GetTime(0,0, IsReferenced ? referingObjectTime : UiTimePickerTemplate.StartTime);
            var end = IsReferenced ? GetTime(24, 00, referingObjectTime).AddDays(1) : GetTime(24, 0, UiTimePickerTemplate.EndTime);

            if(start > end)
            {
                start = DateTime.Today;
                end = DateTime.Today.AddDays(1);
            }

            if (!int.TryParse(UiTimePickerTemplate.Interval, out var interval) || interval == 0)
                interval = 15;

            while (start < end)
            {
                var hour = start.Hour < 10 ? $"0{start.Hour}" : start.Hour.ToString();
                var minute = start.Minute < 10 ? $"0{start.Minute}" : start.Minute.ToString();
                var textTime = hour + ":" + minute;
                start = start.AddMinutes(interval);
                _timePicker.Items.Add(textTime);
            }

            if (!IsReferenced)
                return;

            // Without both times, only an empty value is replaced by the first entry.
            if (string.IsNullOrEmpty(referingObjectOldTime) || string.IsNullOrEmpty(referingObjectTime))
            {
                if (string.IsNullOrEmpty(_timePicker.EditValue.ToString()))
                    _timePicker.EditValue = _timePicker.Items[0].ToString();
            }
            else
            {
                // Nothing changes if the referring time did not move or is not in HH:mm form.
                if (referingObjectOldTime == referingObjectTime || referingObjectTime.Length != 5)
                    return;

                // Shifts the own previous value by the referring change: own 10:00 with 08:00
                // moved to 09:30 gives 11:30, and own 01:00 with 08:00 moved to 06:00 gives
                // -01:00, wrapped to 23:00; results past a day wrap through the Hours part.
                var rRes = TimeSpan.Parse(referingObjectTime) + TimeSpan.Parse(_oldPickerValue) -
                           TimeSpan.Parse(referingObjectOldTime);
                if (rRes < TimeSpan.Zero)
                    rRes += TimeSpan.FromDays(1);

                var rHour = rRes.Hours < 10 ? $"0{rRes.Hours}" : rRes.Hours.ToString();
                var rMin = rRes.Minutes < 10 ? $"0{rRes.Minutes}" : rRes.Minutes.ToString();

                _timePicker.EditValue = _oldPickerValue = $"{rHour}:{rMin}";
            }
        }


        /// <summary>
        /// Empty text gives today at the default; only text with exactly two ':' parts is parsed,
        /// each unparsable part keeps its default, and any other shape yields the default time.
        /// Hours past 23 roll into the next day, which is how the 24:00 default marks the end of
        /// the list.
        /// </summary>
        private static DateTime GetTime(int defaultHour, int defaultMinute, string timeText)
        {
            if (string.IsNullOrEmpty(timeText))
                return DateTime.Today.AddHours(defaultHour).AddMinutes(defaultMinute);

            var array = timeText.Split(':');
            int hour = defaultHour;
            int mins = defaultMinute;
            if (array.Length == 2)
            {
                if (!int.TryParse(array[0], out hour))
                    hour = defaultHour;

                if (!int.TryParse(array[1], out mins))
                    mins = defaultMinute;
            }

            return DateTime.Today.AddHours(hour).AddMinutes(mins);
        }

        public override bool IsReadOnly
        {
            set => SetReadOnly(_timePicker, value);
        }
    }

    /// <summary>
    /// Shows a TimeSpan as HH:mm, with a null value showing 00:00 and seconds and days dropped.
    /// Text containing ':' that TimeSpan.TryParse accepts goes back as a TimeSpan; anything else
    /// returns Binding.DoNothing, so the source keeps its value.
    /// </summary>
    class TimeSpanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var t = (value as TimeSpan?).GetValueOrDefault();
            return $"{t.Hours:D2}:{t.Minutes:D2}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value?.ToString();
            if (text != null && text.Contains(":") && TimeSpan.TryParse(text, out var span))
                return span;
            return Binding.DoNothing;
        }
    }
}
