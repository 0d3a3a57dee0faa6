/*
 * Holds the routing lines handed in by Connect and lets the user put them on a schedule through a
 * dialog, raising Refresh when the dialog is accepted. Connect has to run first, since it creates
 * the list that AddToSchedule reads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Forms.Routing;
using Worm.Ui.Core;
using Worm.Ui.Wpf;

namespace Lorvirix.Manufacture.Forms
{
    // ReSharper disable once InconsistentNaming
    public class RoutingControls : ICustomControl
    {
        #region Variables

        private List<RoutingLine> _routingLines;

        #endregion Variables

        #region Methods

        public void AddToSchedule()
        {
            // Every line must share the first line's work center; on any mismatch an error is
            // logged and no dialog opens.
            var workCenterId = _routingLines.First().WorkCenterId;

            if (_routingLines.Any(rl => rl.WorkCenterId != workCenterId))
            {
                Worm.Log.Add(new Worm.Result().AddError("Nie wszystkie wybrane pozycje mają to samo stanowisko robocze."));
                return;
            }

            var addToScheduleWindow = new AddRoutingLineToScheduleWindow(_routingLines);
            // ShowDialog yields a nullable bool, so only an explicit true triggers a refresh.
            if (addToScheduleWindow.ShowDialog() == true)
            {
                OnRefresh();
            }
        }

        #endregion Methods

        #region Implementation of ICustomControl

        public event UiCustomControlEventArgs Refresh;
        public string Caption => null;
        public bool IsReadOnly { get; set; }

        public void Connect(object obj, UiCustomControl uiCustomControl)
        {
            _routingLines = new List<RoutingLine>();

            // OfType drops any element that is not a routing line, and the return stops the
            // collection object itself from reaching the single-item path below.
            if (obj is IEnumerable items)
            {
                _routingLines.AddRange(items.OfType<RoutingLine>());
                return;
            }

            _routingLines.Add(obj as RoutingLine);
        }

        public void OnRefresh()
        {
            Refresh?.Invoke();
        }

        #endregion Implementation of ICustomControl
    }
}
