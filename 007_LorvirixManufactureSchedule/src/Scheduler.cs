using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Business.Schedules;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;

namespace Lorvirix.Manufacture.Schedule
{
  /// <summary>
  /// The object of the schedule view: it holds the grids below the timeline, made from the views
  /// "WorkOrderLines", "RoutingLines" and "Gaps" of the view's template, and the methods
  /// their actions call.
  /// </summary>
  public sealed class Scheduler
  {
    public ScheduleControl ScheduleControl { get; set; }

    public UiDataGridControlBase WorkOrderLinesGrid { get; private set; }

    public UiDataGridControlBase RoutingLinesGrid { get; private set; }

    public UiDataGridControlBase GapsGrid { get; private set; }

    /// <summary>
    /// The lines shown in the work-order grid; only they are planned and drawn.
    /// </summary>
    public IEnumerable<WorkOrderLine> WorkOrderLines => Rows<WorkOrderLine>(WorkOrderLinesGrid?.ItemsSource);

    public IEnumerable<WorkOrderLine> SelectedWorkOrderLines => Rows<WorkOrderLine>(WorkOrderLinesGrid?.SelectedRows);

    public void LoadGrids(string templateName)
    {
      WorkOrderLinesGrid = LoadGrid<WorkOrderLine>(templateName, "WorkOrderLines");
      RoutingLinesGrid = LoadGrid<RoutingLine>(templateName, "RoutingLines");
      GapsGrid = LoadGrid<ScheduleEvent>(templateName, "Gaps");
    }

    /// <summary>
    /// Selects the rows of the work-order line and focuses the first.
    /// </summary>
    public void SelectRows(int workOrderLineId)
    {
      var grid = WorkOrderLinesGrid?.GridControl;
      if (grid == null)
        return;

      grid.UnselectAll();
      var focused = false;
      for (int handle = 0; handle < grid.VisibleRowCount; handle++)
      {
        if ((grid.GetRow(handle) as WorkOrderLine)?.Id != workOrderLineId)
          continue;
        grid.SelectItem(handle);
        if (!focused)
          grid.View.FocusedRowHandle = handle;
        focused = true;
      }
    }

    #region Grid actions

    public void AddToPlan() => ScheduleControl.AddToPlan();

    public void RemoveFromPlan() => ScheduleControl.RemoveFromPlan();

    public void ClearPlan() => ScheduleControl.ClearPlan();

    public void ScrollToBreak() => OnFocusedEvent(ScheduleControl.ScrollToBreak);

    public void EditGap() => OnFocusedEvent(ScheduleControl.EditGap);

    public void RemoveGap() => OnFocusedEvent(ScheduleControl.RemoveGap);

    #endregion

    private void OnFocusedEvent(System.Action<ScheduleEvent> action)
    {
      if (GapsGrid?.FocusedRow is ScheduleEvent scheduleEvent)
        action(scheduleEvent);
    }

    /// <summary>
    /// The first grid of the template's view, made by the schedule's view with this object as its
    /// context; without such a view an empty grid of the row type.
    /// </summary>
    private UiDataGridControlBase LoadGrid<T>(string templateName, string viewName)
    {
      var container = UserView.GetContainter(templateName, viewName);
      var template = container?.Items.OfType<UiDataGrid>().FirstOrDefault();
      var isDefault = template == null;
      if (isDefault)
      {
        container = new UiContainer { Name = viewName };
        container.Items.Add(template = new UiDataGrid { Name = viewName, AutoPopulateColumns = true });
      }
      template.Container = template.Container ?? container;

      var grid = ScheduleControl.View.CreateUserControls(template).OfType<UiDataGridControlBase>().First();
      if (isDefault)
        grid.ItemsSource = new List<T>();
      return grid;
    }

    private static IEnumerable<T> Rows<T>(IEnumerable rows) => rows?.OfType<T>() ?? Enumerable.Empty<T>();
  }
}
