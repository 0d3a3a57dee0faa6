using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Worm.Ui.Wpf.Forms
{
    /// <summary>
    /// Replaces a value in one column of the selected rows: in text columns every occurrence of
    /// OldValue (all of the text when it is empty), in other columns the values equal to OldValue.
    /// The changed rows are saved after SaveQuestion agrees, otherwise reloaded.
    /// </summary>
    public class ReplaceModel
    {
        private readonly List<IDbObject> _rows;
        private readonly Type _dataType;
        private readonly string _fieldName;

        public ReplaceModel(IEnumerable<IDbObject> rows, Type dataType, string fieldName, string header)
        {
            _rows = rows.ToList();
            _dataType = Nullable.GetUnderlyingType(dataType) ?? dataType;
            _fieldName = fieldName;
            Header = header;
            ReplaceCommand = new DevExpress.Mvvm.DelegateCommand<object>(_ => Replace());
        }

        public string Header { get; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public ICommand ReplaceCommand { get; }
        public Action<Result> Result { get; set; }
        public Func<string, bool> SaveQuestion { get; set; }

        public void Replace()
        {
            var result = new Result();
            var changed = new List<IDbObject>();
            try
            {
                foreach (var row in _rows)
                {
                    var value = TypeHelper.GetMemberValue(row, _fieldName);
                    object newValue;
                    if (_dataType == typeof(string))
                    {
                        var text = value as string ?? "";
                        if (!string.IsNullOrEmpty(OldValue) && !text.Contains(OldValue))
                            continue;
                        newValue = string.IsNullOrEmpty(OldValue) ? NewValue : text.Replace(OldValue, NewValue ?? "");
                    }
                    else
                    {
                        var old = string.IsNullOrEmpty(OldValue) ? null : TypeHelper.ChangeType(OldValue, _dataType, null);
                        if (!Equals(value, old))
                            continue;
                        newValue = string.IsNullOrEmpty(NewValue) ? null : TypeHelper.ChangeType(NewValue, _dataType, null);
                    }
                    TypeHelper.SetMemberValue(row, _fieldName, newValue);
                    changed.Add(row);
                }
            }
            catch (Exception ex)
            {
                result.AddError(ex);
            }
            if (changed.Count == 0)
                result.AddWarning($"Nie znaleziono wartości '{OldValue}' w kolumnie '{Header}'.");
            else if (result.Succeed && SaveQuestion?.Invoke($"Zmieniono {changed.Count} wierszy. Czy zapisać zmiany?") != false)
                foreach (var row in changed)
                    result.Append(row.Save());
            else
                foreach (var row in changed)
                    row.Reload(true);
            Result?.Invoke(result);
        }
    }
}
