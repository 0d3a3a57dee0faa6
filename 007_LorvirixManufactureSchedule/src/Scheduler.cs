using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Business.Schedules;
using Worm;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;

namespace Lorvirix.Manufacture.Schedule
{
  /// <summary>
  /// The object of the schedule view: it holds the grids below the timeline, made from the views
  /// "WorkOrderLines", "RoutingLines" and "Gaps" of the view's template, the rows they bind
  /// (LinesToPlan, RoutingLinesToPlan, Gaps) and the methods their actions call.
  /// </summary>
  public sealed class Scheduler
  {
    /// <summary>
    /// States of work orders that can be put on the plan; lines already in it, and lines of these states with a stored schedule, are listed whatever their date.
    /// </summary>
    private static readonly IEnumerable<WorkOrderState> StatesToPlan = new[] { WorkOrderState.Accept, WorkOrderState.Released, WorkOrderState.NotInPlan };

    private DbSet<WorkOrderLine> _linesToPlan;
    private DbSet<ScheduleEvent> _gaps;

    public ScheduleControl ScheduleControl { get; set; }

    public UiDataGridControlBase WorkOrderLinesGrid { get; private set; }

    public UiDataGridControlBase RoutingLinesGrid { get; private set; }

    public UiDataGridControlBase GapsGrid { get; private set; }

    /// <summary>
    /// The lines whose schedules the plan draws and keeps: the rows of the Scheduler (LinesToPlan), whatever rows
    /// the work-order grid's filters show.
    /// </summary>
    public IEnumerable<WorkOrderLine> WorkOrderLines => LinesToPlan;

    public IEnumerable<WorkOrderLine> SelectedWorkOrderLines => PlanLines(Rows<WorkOrderLine>(WorkOrderLinesGrid?.SelectedRows));

    /// <summary>
    /// Rows of the work-order grid, loaded once (a reload refills the same set): lines of work orders to plan that
    /// are due in the plan window (ScheduleSettings.PlanStart plus PlanHorizon), have no date or have a stored schedule,
    /// and every line in the plan.
    /// </summary>
    public DbSet<WorkOrderLine> LinesToPlan => _linesToPlan ?? (_linesToPlan = SelectLinesToPlan(ScheduleSettings.PlanStart, ScheduleSettings.PlanHorizon).Load());

    /// <summary>
    /// Rows of the routing grid: the routing lines of the lines to plan, the same objects the plan gives schedules.
    /// </summary>
    public IEnumerable<RoutingLine> RoutingLinesToPlan => LinesToPlan.SelectMany(line => line.RoutingLines).ToList();

    /// <summary>
    /// Rows of the gap grid: every stored gap, as the timeline draws them.
    /// </summary>
    public DbSet<ScheduleEvent> Gaps => _gaps ?? (_gaps = DbObject<ScheduleEvent>.All().Load());

    public void LoadGrids(string templateName)
    {
      WorkOrderLinesGrid = LoadGrid(templateName, "WorkOrderLines", LinesToPlan);
      RoutingLinesGrid = LoadGrid(templateName, "RoutingLines", RoutingLinesToPlan);
      GapsGrid = LoadGrid(templateName, "Gaps", Gaps);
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

    private static DbObjectSelector<WorkOrderLine> SelectLinesToPlan(DateTime planStart, TimeSpan planHorizon)
    {
      var planEnd = planStart + planHorizon;
      return DbObject<WorkOrderLine>.Where(line => line.WorkOrderState == WorkOrderState.InPlan
        || StatesToPlan.Contains(line.WorkOrderState) && (DbObject<Business.Schedules.Schedule>.All().GetVector(s => s.WorkOrderLineId).Contains(line.Id)
          || line.RequiredDate == null || line.RequiredDate >= planStart && line.RequiredDate <= planEnd));
    }

    /// <summary>
    /// The first grid of the template's view, made by the schedule's view with this object as its
    /// context; without such a view a grid of the row type. A grid the template binds to a property of
    /// this object gets its rows through the binding, any other the rows given.
    /// </summary>
    private UiDataGridControlBase LoadGrid<T>(string templateName, string viewName, IEnumerable<T> rows)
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
      // The view's object type is the template's name, so the grid's prefilters are told the row type.
      grid.ObjectType = typeof(T);
      if (string.IsNullOrEmpty(template.Binding))
        grid.ItemsSource = rows;
      else
        grid.ReloadData();
      return grid;
    }

    /// <summary>
    /// The Scheduler's rows of the lines chosen in the work-order grid, whose applied filters list other objects of the
    /// same lines; a line not among the rows becomes one. So every action of the plan acts on one object a line.
    /// </summary>
    public IEnumerable<WorkOrderLine> PlanLines(IEnumerable<WorkOrderLine> rows) => rows.Select(row =>
    {
      var line = LinesToPlan.Get(l => l.Id == row.Id);
      if (line == null)
        LinesToPlan.Add(line = row);
      return line;
    }).ToList();

    private static IEnumerable<T> Rows<T>(IEnumerable rows) => rows?.OfType<T>() ?? Enumerable.Empty<T>();
  }
}
