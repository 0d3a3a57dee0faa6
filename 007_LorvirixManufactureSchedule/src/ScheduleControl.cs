/*
 * Runs an interactive production schedule. Machines become timeline resources, and stored schedule
 * rows become bricks chained per work order line, which the user drags, splits, joins, optimizes
 * and saves. LoadSchedule builds everything on the dispatcher in a fixed order (machines, grids,
 * calendar gaps, bricks), because gaps and bricks find their resource by machine id. Edits change
 * the bricks first; UpdateSchedule then copies a brick into the Schedule object held by its Ex,
 * and SavePlan writes those objects and the gap events to the database. Mouse handlers set the
 * clicked brick, gap and position, context-menu actions read them later, and most edits re-enable
 * the save button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Business.Schedules;
using Lorvirix.Manufacture.Schedule.CalendarDef;
using Lorvirix.Manufacture.Schedule.Forms;
using Lorvirix.Manufacture.Schedule.Planer;
using Worm;
using Worm.Settings;
using Worm.Ui.Core;
using Worm.Ui.Wpf;
using Worm.Ui.Wpf.UiControls;
using Worm.Ui.Wpf.Views;
using DbObject = Worm.DbObject;
using WW = Worm.Ui.Wpf.Forms.WaitWindow;
using DatabaseOperation = Worm.OperationType;

namespace Lorvirix.Manufacture.Schedule
{
  using Schedule = Lorvirix.Manufacture.Business.Schedules.Schedule;

  public partial class ScheduleControl : UserControl, ICustomControl, IFilterableObject
  {
    /// <summary>
    /// Category passed to every toolbar button created in CreateMenu.
    /// </summary>
    private const string ScheduleBarButtonCategoryName = "schedul";

    private UiBarManager _barManager;
    /// <summary>
    /// Conflict handling used by AutoSplitBrick and OptimizeBrick; read from ScheduleSettings at
    /// menu setup and toggled by SplitBetweenResources.
    /// </summary>
    private ConflictResolveMode _conflictResolveMode;
    /// <summary>
    /// Cursor position in timeline coordinates, recorded on every mouse click; AddProcess and
    /// CreateGap turn its Y into a resource and its X into a time.
    /// </summary>
    private System.Drawing.Point _clickedPosition;
    /// <summary>
    /// Last brick clicked; the brick context-menu actions work on it and return early while it is
    /// null.
    /// </summary>
    private Brick _clickedBrick;
    /// <summary>
    /// Gap under the cursor at the last mouse click, or null; the edit and remove gap items use it
    /// and are disabled while it is null.
    /// </summary>
    private Gap _clickedGap;
    /// <summary>
    /// Height the grid row had before HideWoiPanel collapsed it, restored when the panel is shown
    /// again.
    /// </summary>
    private GridLength _gridRowSize;
    /// <summary>
    /// True only while AddToPlan runs; SplitBrick then skips its own re-optimization of relatives.
    /// </summary>
    private bool _isAddingToPlan;
    /// <summary>
    /// Kept so EnableSaveButton can toggle it; stays null when CreateMenu builds no toolbar, and
    /// EnableSaveButton checks for that.
    /// </summary>
    private BarButtonItem _saveButton;
    private BarCheckItem _splitBetweenResourcesButton;

    /// <summary>
    /// Replaced by a new instance on each LoadSchedule; holds the work order lines and grids the
    /// bricks are built from.
    /// </summary>
    private Scheduler scheduler;

    /// <summary>
    /// Background loop started by Scrolling; a new loop is started only while this is null, and the
    /// loop clears it when it ends.
    /// </summary>
    private Task _scrollingTask;
    /// <summary>
    /// Offset the scrolling loop adds on each tick; setting it to null makes the loop end.
    /// </summary>
    private TimeSpan? _scrollingOffset;

    public ScheduleControl()
    {
      InitializeComponent();

      // Loaded can be raised again when the control is re-attached to the visual tree, so this
      // flag keeps menus, handlers and the first load from being set up twice.
      bool loaded = false;

      Loaded += (sender, args) =>
        {
          if (loaded)
            return;

          loaded = true;

          CreateMenu();
          WireEvents();
          SetupBrickShader();

          LoadSchedule();
        };

      // View state is saved both when the control unloads and when the host window starts closing.
      Unloaded += (se, a) => { SaveSettings(); };

      if (WindowHost.Instance != null)
        WindowHost.Instance.Closing += (se, a) => { SaveSettings(); };
    }

    public UiBarManager BarManager => barManager;

    /// <summary>
    /// The plan start is the timeline's marker, so moving the marker moves the plan start and
    /// setting the plan start moves the marker.
    /// </summary>
    public DateTime PlanStart
    {
      get { return timeline.Marker; }
      set { timeline.Marker = value; }
    }

    /// <summary>
    /// Computed on each read, never stored: a plan start at 06:00 with a 14-day horizon gives 06:00
    /// fourteen days later.
    /// </summary>
    public DateTime PlanEnd
    {
      get { return PlanStart + PlanHorizon; }
    }

    public TimeSpan PlanHorizon { get; set; }

    /// <summary>
    /// Walks up the Parent chain until it finds a UiCustomView. Returns null when the control is
    /// not inside one, and LoadGrids then does nothing.
    /// </summary>
    public UiCustomView View
    {
      get
      {
        var parent = this.Parent;

        while (parent != null && !(parent is UiCustomView))
          parent = ((FrameworkElement)parent).Parent;

        return parent as UiCustomView;
      }
    }

    #region ICustomControl

    public void Connect(object obj, UiCustomControl uiCustomControl)
    {
    }

    public event UiCustomControlEventArgs Refresh;
    public string Caption => "Harmonogram zleceń (APS)";
    public bool IsReadOnly { get; set; }

    #endregion

    #region IFilterableObject

    public UiBarManager UiBarManager => barManager;
    public ICollection<FilterBase> Filters { get; set; }

    /// <summary>
    /// Offers a single filter bound to PlanStart. Its default expression holds the saved plan
    /// start, formatted with the invariant culture so the text does not depend on the current
    /// culture.
    /// </summary>
    public IEnumerable<UiFilter> UiFilters
    {
      get
      {
        return new UiFilter[]
          {
            new UiFilter
              {
                Text = "Planuj po",
                Binding = nameof(PlanStart),
                Expression = FormattableString.Invariant($"Equals({ScheduleSettings.PlanStart:G})"),
                Type = UiFilterType.TwoArguments,
                FieldType = nameof(DateTime),
                AllowEnableChanged = false,
                HideOperatorInLabel = true
              }
          };
      }
    }

    public Type ObjectType => typeof(Schedule);

    /// <summary>
    /// Reads the plan start from the Filters collection rather than from the passed list, stores it
    /// in settings and reloads the whole schedule.
    /// </summary>
    public void SetDataSource(ICollection<UiFilter> uiFilters)
    {
      ScheduleSettings.PlanStart = PlanStart = GetFilterValue("PlanStart");

      LoadSchedule();
    }

    public UiBarManager GetBarManager()
    {
      return BarManager;
    }

    public void SetFilterType(FilterBase preFilter)
    {
    }

    /// <summary>
    /// Returns default(DateTime) when no filter has this binding or the match is not a one-argument
    /// filter.
    /// </summary>
    private DateTime GetFilterValue(string filterName)
    {
      var filter = (Filters.FirstOrDefault(f => f.Binding == filterName)) as OneArgumentFilter;

      return filter == null ? default(DateTime) : (DateTime)filter.GetValue();
    }

    #endregion

    /// <summary>
    /// Saves only view state: start, zoom, row height, vertical scroll and collapsed machines.
    /// Bricks and gaps are saved by SavePlan.
    /// </summary>
    private void SaveSettings()
    {
      ScheduleSettings.VisibleStart = timeline.VisibleStart;
      ScheduleSettings.DayWidth = timeline.DayWidth;
      ScheduleSettings.ResourceHeight = timeline.ResourceHeight;
      ScheduleSettings.VerticalPosition = timeline.ScrollY;
      ScheduleSettings.HiddenMachines = timeline.Resources.Where(res => res.IsCollapsed).Select(res => res.Id);
    }

    /// <summary>
    /// The work is queued on the dispatcher instead of run inline, so it runs after the current
    /// handler returns, inside a wait window.
    /// </summary>
    private void LoadSchedule()
    {
      Action refresh = () =>
      {
        using (new WW.LongOperation("Ładowanie harmonogramu"))
        {
          // A fresh Scheduler each time, so grids and work order lines from an earlier load are
          // dropped.
          scheduler = new Scheduler();

          timeline.BeginUpdate();

          // Both side panels draw from the same timeline instance.
          scalePanel.Timeline = resPanel.Timeline = timeline;
          scalePanel.Font = new System.Drawing.Font(FontFamily.Source, 6.7f);
          resPanel.Font = new System.Drawing.Font(FontFamily.Source, 7.6f);
          timeline.ResourceHeight = ScheduleSettings.ResourceHeight;
          timeline.DayWidth = ScheduleSettings.DayWidth;

          PlanStart = ScheduleSettings.PlanStart;
          PlanHorizon = ScheduleSettings.PlanHorizon;
          // Centring on the plan start happens first. VisibleStart and ScrollY from settings are
          // applied afterwards, so the saved view position wins.
          timeline.CenterOn(PlanStart, false);

          timeline.ShowConnectors = ScheduleSettings.ShowConnectors;
          timeline.TimeQuant = new TimeSpan(0, 0, 5, 0);

          timeline.VisibleStart = ScheduleSettings.VisibleStart;
          timeline.ScrollY = ScheduleSettings.VerticalPosition;

          // Machines come first because gaps and bricks look up their resource by machine id. The
          // grids come before the bricks because LoadScheduleOperations reads
          // scheduler.WorkOrderLines.
          LoadMachines();
          LoadGrids();
          LoadScheduleEvents();
          LoadScheduleOperations();

          timeline.EndUpdate();
          // A freshly loaded plan has nothing to save.
          EnableSaveButton(false);
        }
      };

      Dispatcher.BeginInvoke(DispatcherPriority.Normal, refresh);
    }

    /// <summary>
    /// Called once from the first Loaded event. Besides timeline and panel events, it subscribes to
    /// the WorkCenter and Machine adapters' ObjectChanged events.
    /// </summary>
    private void WireEvents()
    {
      resPanel.ResourceGroupClick += ResPanelResourceGroupClick;
      resPanel.ResourceDoubleClick += ResPanelResourceDoubleClick;
      resPanel.ResourceGroupDoubleClick += ResPanelResourceGroupDoubleClick;
      resPanel.ResourceCheckerClick += ResPanelResourceCheckerClick;
      timeline.BrickToolTip += TimelineBrickToolTip;
      timeline.BrickClick += TimelineBrickClick;
      timeline.BrickDragging += TimelineBrickDragging;
      timeline.BrickDragged += TimelineBrickDragged;

      timeline.ScaleChanged += TimelineScaleChanged;
      timeline.Click += TimelineClick;
      timeline.MouseClick += TimelineMouseClick;
      timeline.BrickDoubleClick += Timeline_BrickDoubleClick;

      WorkCenter.Adapter.ObjectChanged += OnWorkCenterChanged;
      Machine.Adapter.ObjectChanged += OnMachineChanged;
    }

    /// <summary>
    /// Only remote inserts, updates or deletes are handled; any other change returns at once. The
    /// work runs on the dispatcher through Invoke, and every resource whose type equals the changed
    /// work center id reloads its machine.
    /// </summary>
    private void OnWorkCenterChanged(TableAdapter sender, ObjectChangedEventArgs e)
    {
      if (!e.IsRemote || (e.Operation & (DatabaseOperation.Delete | DatabaseOperation.Update | DatabaseOperation.Insert)) == 0)
        return;

      Dispatcher.Invoke(() =>
        {
          TimelineBeginUpdate();

          foreach (var resource in timeline.Resources.GetByType(e.DbObjectId))
          {
            resource.Machine.Reload();
          }

          TimelineEndUpdate();
        });
    }

    /// <summary>
    /// Uses the same filter as OnWorkCenterChanged, but only the resource with the changed machine
    /// id reloads; an id with no resource is ignored through the null-conditional call.
    /// </summary>
    private void OnMachineChanged(TableAdapter sender, ObjectChangedEventArgs e)
    {
      if (!e.IsRemote || (e.Operation & (DatabaseOperation.Delete | DatabaseOperation.Update | DatabaseOperation.Insert)) == 0)
        return;

      Dispatcher.Invoke(() =>
        {
          TimelineBeginUpdate();

          timeline.Resources.GetById(e.DbObjectId)?.Machine.Reload();

          TimelineEndUpdate();
        });
    }

    private void InvalidateResAndTimeline()
    {
      resPanel.Invalidate();
      timeline.Invalidate();
    }

    /// <summary>
    /// Clicking a resource's checker flips its collapsed state; both panels are invalidated so they
    /// redraw.
    /// </summary>
    private void ResPanelResourceCheckerClick(object s, ResourceMouseEventArgs e)
    {
      var res = e.Resource;
      res.IsCollapsed = !res.IsCollapsed;
      InvalidateResAndTimeline();
    }

    private void ResPanelResourceGroupDoubleClick(object sender, ResourceMouseEventArgs e)
    {
      UiView.OpenFormView(e.Resource.Machine.WorkCenter);
    }

    private void ResPanelResourceDoubleClick(object sender, ResourceMouseEventArgs e)
    {
      UiView.OpenFormView(e.Resource.Machine);
    }

    /// <summary>
    /// Works only while checkers are shown. Every resource of the clicked resource's type is set to
    /// the opposite of the clicked resource's current state, so a mixed group ends up uniform.
    /// </summary>
    private void ResPanelResourceGroupClick(object sender, ResourceMouseEventArgs e)
    {
      if (!resPanel.ShowCheckers)
        return;

      timeline.BeginUpdate();
      resPanel.BeginUpdate();

      var isCollapsed = !e.Resource.IsCollapsed;

      foreach (var resource in timeline.Resources.GetByType(e.Resource.Type))
        resource.IsCollapsed = isCollapsed;

      resPanel.EndUpdate();
      timeline.EndUpdate();
    }

    /// <summary>
    /// Must run after the split button exists; the button shows as checked for any mode other than
    /// DontCrossOverLoads.
    /// </summary>
    private void InitConflictResolveModeSetting()
    {
      _conflictResolveMode = ScheduleSettings.ConflictResolveMode;
      _splitBetweenResourcesButton.IsChecked = _conflictResolveMode != ConflictResolveMode.DontCrossOverLoads;
    }

    /// <summary>
    /// A click on the timeline clears the work order grid's row selection.
    /// </summary>
    void TimelineClick(object sender, EventArgs e)
    {
      scheduler.WorkOrderLinesGrid.GridControl.UnselectAll();
    }

    void TimelineScaleChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Rebuilds all work order bricks from the scheduler's lines. Each line's schedules, in
    /// ProcessNr order, become bricks linked through Prev into one chain per line. A schedule whose
    /// quantity is already done is skipped with a warning and does not break the chain, because
    /// prev keeps the last brick added. Warnings and errors are collected in one Result and logged
    /// at the end.
    /// </summary>
    internal void LoadScheduleOperations()
    {
      timeline.BeginUpdate();

      foreach (var res in timeline.Resources)
        res.Bricks.Clear();

      var result = new Result();

      // Dla każdej linii wstaw klocki na timeline
      foreach (var line in scheduler.WorkOrderLines)
      {
        Brick prev = null;

        foreach (var schedule in line.Schedules.OrderBy(sch => sch.ProcessNr))
        {
          // Kontrola poprawności danych
          var norms = schedule.RoutingLine.Norms.Where(norm => norm.MachineId == schedule.MachineId).ToArray();

          // Only norms for the schedule's own machine count; a schedule without one gets an error
          // and no brick.
          if (norms.Any())
          {
            // Bricks already added in this loop for the same line and routing line lower this
            // figure inside GetCompletedQty.
            var doneQty = GetCompletedQty(schedule);

            if (doneQty >= (double)schedule.PlanQty)
            {
              // Ten proces jest ukończony. Nie dodajemy go do harmonogramu.
              result.AddWarning(
                $"Proces '{schedule.RoutingLine.Shortcut}' dla zlecenia '{schedule.WorkOrder.Shortcut}' jest ukończony. Nie zostanie umieszczony na planie.");
              continue;
            }

            // Create the brick
            var brick = MakeBrick(schedule, doneQty);
            // The link to the predecessor is set before the brick is added to its resource.
            brick.Prev = prev;

            brick.Resource.Add(brick);

            prev = brick;
            continue;
          }

          result.AddError($"Brak norm dla procesu {schedule.RoutingLine} na maszynie {schedule.Machine}");
        }
      }

      // Process bricks, which belong to no work order line, are added after the chains.
      LoadProcessScheduleOperations();

      timeline.EndUpdate();
      Log.Add(result, false, true, false);
    }

    /// <summary>
    /// Every stored schedule with a process id becomes a standalone brick with no Prev or Next; its
    /// logged labor quantity counts as completed.
    /// </summary>
    private void LoadProcessScheduleOperations()
    {
      var dbScheds = Schedule.Where(sch => sch.ProcessId != null);

      foreach (var schedule in dbScheds.AsEnumerable())
      {
        var brick = MakeBrick(schedule, (double)schedule.LaborQty);

        brick.Resource.Add(brick);
      }
    }

    /// <summary>
    /// Builds an unplaced brick for one routing line of a work order line. The first allowed
    /// resource variant, in norm order, supplies the resource and setup time; MakeBricks sets Start
    /// later. Returns null and records an error when the routing line has no norms.
    /// </summary>
    private Brick MakeBrick(RoutingLine routingLine, WorkOrderLine woLine, WorkOrderLine derivedFromWoLine, Result result)
    {
      if (!routingLine.Norms.Any())
      {
        result.AddError($"Brak norm dla procesu {routingLine}");
        return null;
      }

      var brick = new Brick
        {
          Ex = new WorkOrderBrickEx(routingLine, woLine, derivedFromWoLine),
          Id = woLine.Id,
          Caption = woLine.WorkOrder.Shortcut,
          Text = routingLine.Shortcut,
          Color = ColorGenerator.GetColor(woLine.Id, 0.8),
          Color2 = ColorGenerator.GetColor(LineState.Active),
          PlanQty = (double)woLine.PlanQty,
          CompletedQty = (double)routingLine.LaborQty,
          AllowedResourceType = routingLine.WorkCenterId.GetValueOrDefault(),
          AllowedResourcesVars = CreateResourceVars(routingLine.Norms)
        };

      // Index 0 is present because the norms check above makes CreateResourceVars return a
      // non-empty array.
      var resourceVars = brick.AllowedResourcesVars[0];

      brick.Resource = resourceVars.Resource;

      if (resourceVars.SetupTime.HasValue)
        brick.SetupTime = resourceVars.SetupTime.Value;

      return brick;
    }

    /// <summary>
    /// Builds a brick from a stored schedule. Process schedules get Id 0, so all process bricks
    /// share one base color and none matches a work order line id. Work order bricks use the line
    /// id, so all bricks of one line share a color. The resource comes from the schedule's machine
    /// id.
    /// </summary>
    private Brick MakeBrick(Schedule schedule, double completedQty)
    {
      var isProcess = schedule.ProcessId.HasValue;
      int id = isProcess ? 0 : schedule.WorkOrderLineId.Value;
      var resource = timeline.Resources.GetById(schedule.MachineId);

      var brick = new Brick
        {
          Ex = new ScheduleBrickEx(schedule),
          Id = id,
          Caption = isProcess ? "Proces" : schedule.WorkOrder.Shortcut,
          Text = isProcess ? schedule.Process.Shortcut : schedule.RoutingLine.Shortcut,
          Color = ColorGenerator.GetColor(id, 0.8),
          Color2 = ColorGenerator.GetColor(schedule.LineState),
          Start = schedule.StartDate,
          PlanQty = (double)schedule.PlanQty,
          CompletedQty = completedQty,
          CyclesDuration = schedule.LaborTime,
          AllowedResourceType = resource.Type,
          Resource = resource,
          AllowedResourcesVars = isProcess ? CreateResourceVars(schedule.Process.Norms) : CreateResourceVars(schedule.RoutingLine.Norms),

          IsLocked = schedule.IsLocked,
          AutoExtend = schedule.AutoExtend
        };

      brick.SetupTime = schedule.SetupTime;

      // Zablokowane ustawczasy mogą wpływać na czas pracy
      if (isProcess)
        brick.CyclesDuration = schedule.LaborTime;

      return brick;
    }

    /// <summary>
    /// Returns how much of the schedule's quantity is done. Without labor records, the line's own
    /// completed quantity is used. Otherwise labor quantities are summed, minus what bricks of the
    /// same line and routing line already hold, with a floor of zero: labors summing to 120 with 50
    /// already on bricks give 70.
    /// </summary>
    private double GetCompletedQty(Schedule schedule)
    {
      var labors = schedule.WorkOrderLine.Labors;

      // Nie zainicjowano harmonogramu za pomocą przyciskowych raportów produkcyjnych
      if (!labors.Any())
        return (double)schedule.WorkOrderLine.CompletedQty;

      // Ilość wykonana po zainicjowaniu
      double completeQty = (double)labors.Sum(l => l.LaborQty);

      // Usuń wykonaną w trakcie aktualizacji
      double toRemove = timeline.GetBricksById(schedule.WorkOrderLineId.Value)
        .Where(br => br.Ex.RoutingLine.Id == schedule.RoutingLineId).Sum(br => br.CompletedQty);

      completeQty -= toRemove;

      if (completeQty < 0.0)
        completeQty = 0.0;

      return completeQty;
    }

    /// <summary>
    /// Makes one variant per norm, in the norms' order, each tied to the resource with the norm's
    /// machine id. An empty collection gives null, which the tooltip checks for.
    /// </summary>
    private ResourceDependableVars[] CreateResourceVars(ICollection<Norm> norms)
    {
      if (!norms.Any())
        return null;

      return norms
        .Select(norm => new ResourceDependableVars
          {
            Id = norm.Id,
            Resource = timeline.Resources.GetById(norm.MachineId),
            Priority = norm.Priority,
            SetupTime = norm.SetupTime,
            CycleTime = norm.CycleTime,
            ItemsPerCycle = norm.ItemsPerCycle
          })
        .ToArray();
    }

    /// <summary>
    /// Each call must be matched by TimelineEndUpdate so both BeginUpdate calls have a matching
    /// EndUpdate.
    /// </summary>
    private void TimelineBeginUpdate()
    {
      resPanel.BeginUpdate();
      timeline.BeginUpdate();
    }

    private void TimelineEndUpdate()
    {
      resPanel.EndUpdate();
      timeline.EndUpdate();
    }

    /// <summary>
    /// While dragging, the brick is clamped between GetMinStart and GetMaxEnd, then each following
    /// brick in its chain is clamped the same way in turn, so a later brick can be pushed by the
    /// one before it. After the loop, brick refers to the last brick of the chain, and that brick's
    /// schedule is refreshed.
    /// </summary>
    private void TimelineBrickDragging(object sender, BrickChangingEventArgs e)
    {
      var brick = e.Brick;

      var minStart = GetMinStart(brick);
      var maxEnd = GetMaxEnd(brick);

      if (brick.Start > maxEnd)
        brick.Start = maxEnd;

      if (brick.Start < minStart)
        brick.Start = minStart;

      while (brick.Next != null)
      {
        brick = brick.Next;

        minStart = GetMinStart(brick);
        maxEnd = GetMaxEnd(brick);

        if (brick.Start > maxEnd)
          brick.Start = maxEnd;

        if (brick.Start < minStart)
          brick.Start = minStart;
      }

      UpdateSchedule(brick);
    }

    /// <summary>
    /// On drop, the dragged brick's schedule is refreshed, the grids redraw and saving is enabled;
    /// a null brick returns without changes.
    /// </summary>
    private void TimelineBrickDragged(object sender, BrickEventArgs e)
    {
      var brick = e.Brick;

      if (brick == null)
        return;

      UpdateSchedule(brick);
      RefreshGrids();
      EnableSaveButton();
    }

    /// <summary>
    /// Shift with a left click also selects the brick's related bricks. TimelineMouseClick disables
    /// the brick menu items; this handler enables them again and selects the grid rows matching the
    /// brick's id.
    /// </summary>
    private void TimelineBrickClick(object sender, BrickMouseEventArgs e)
    {
      if (e.Button == System.Windows.Forms.MouseButtons.Left && System.Windows.Forms.Control.ModifierKeys.HasFlag(System.Windows.Forms.Keys.Shift))
        timeline.SelectRelated(e.Brick);

      _clickedBrick = e.Brick;
      EnableBrickContextMenuItems();

      scheduler.SelectRows(_clickedBrick.Id);
    }

    /// <summary>
    /// Builds the toolbar only inside a WindowHost, then the timeline context menu. The item names
    /// given here are the keys EnableContextMenuItems uses to find items.
    /// </summary>
    private void CreateMenu()
    {
      if (WindowHost.Instance == null)
        return;

      _barManager = barManager;

      if (_barManager != null)
      {
        _barManager.AddButton("Kalendarz firmy", ScheduleBarButtonCategoryName, DefineCalendars, "scheduleSettings", "Formularz edycji kalendarzy", null, BarItemDisplayMode.ContentAndGlyph, "Operacje harmonogramu");
        _barManager.AddSeparator("Operacje harmonogramu");
        _barManager.AddButton("Wczytaj", ScheduleBarButtonCategoryName, LoadPlan, "importToSchedule", "Wczytuje harmonogram", null, BarItemDisplayMode.ContentAndGlyph, "Operacje harmonogramu");
        _saveButton = _barManager.AddButton("Zapisz", ScheduleBarButtonCategoryName, SavePlan, "saveSchedule", "Zapisuje harmonogram", null, BarItemDisplayMode.ContentAndGlyph, "Operacje harmonogramu");
        _barManager.AddButton("Odśwież", ScheduleBarButtonCategoryName, () => timeline.Refresh(), "refresh", "Odśwież widok", null, BarItemDisplayMode.ContentAndGlyph, "Operacje harmonogramu");
        _barManager.AddSeparator("Operacje harmonogramu");

        _barManager.AddCheckButton("Lista zleceń", ScheduleBarButtonCategoryName, HideWoiPanel, "showBottomPanel", "Pokaż listę zleceń", null, BarItemDisplayMode.ContentAndGlyph, "Operacje harmonogramu").IsChecked = true;

        _barManager.AddSeparator("Operacje harmonogramu");

        _barManager.AddCheckButton("Ukryte zasoby", ScheduleBarButtonCategoryName, () =>
          {
            // Showing hidden resources and showing checkers go together: checkers appear exactly
            // when collapsed resources are drawn.
            timeline.HideCollapsedResources = !timeline.HideCollapsedResources;
            resPanel.ShowCheckers = !timeline.HideCollapsedResources;
            InvalidateResAndTimeline();
          }, "filterShow", "Pokazuj ukryte zasoby i edytuj ich widoczność", null, BarItemDisplayMode.Default, "Operacje harmonogramu").IsChecked = !timeline.HideCollapsedResources;

        _barManager.AddSeparator("Operacje harmonogramu");

        _barManager.AddCheckButton("Aktywne", ScheduleBarButtonCategoryName, () =>
          {
            // XOR flips only the Active flag and leaves the other state flags as they are.
            VisibleBricks = VisibleBricks ^ BrickVisibility.Active;
          }, "white", "Pokazuj aktywne", null, BarItemDisplayMode.Default, "Operacje harmonogramu").IsChecked = VisibleBricks.HasFlag(BrickVisibility.Active);

        _barManager.AddCheckButton("Uruchomione", ScheduleBarButtonCategoryName, () =>
        {
          VisibleBricks = VisibleBricks ^ BrickVisibility.Running;
        }, "green", "Pokazuj uruchomione", null, BarItemDisplayMode.Default, "Operacje harmonogramu").IsChecked = VisibleBricks.HasFlag(BrickVisibility.Running);

        _barManager.AddCheckButton("Zakończone", ScheduleBarButtonCategoryName, () =>
          {
            VisibleBricks = VisibleBricks ^ BrickVisibility.Complete;
          }, "blue", "Pokazuj zakończone", null, BarItemDisplayMode.Default, "Operacje harmonogramu").IsChecked = VisibleBricks.HasFlag(BrickVisibility.Complete);

        _barManager.AddSeparator("Operacje harmonogramu");

        _barManager.AddButton("Osiem godzin", ScheduleBarButtonCategoryName, () => SetVisibleDuration(TimeSpan.FromHours(8.0)), "hour", "Ustawia widoczny obszar = 8 godzin", null, BarItemDisplayMode.Default, "Operacje harmonogramu");
        _barManager.AddButton("Dzień", ScheduleBarButtonCategoryName, () => SetVisibleDuration(TimeSpan.FromDays(1.0)), "day", "Ustawia widoczny obszar = 24 godziny", null, BarItemDisplayMode.Default, "Operacje harmonogramu");
        _barManager.AddButton("Tydzień", ScheduleBarButtonCategoryName, () => SetVisibleDuration(TimeSpan.FromDays(7.0)), "week", "Ustawia widoczny obszar = 7 dni", null, BarItemDisplayMode.Default, "Operacje harmonogramu");
        _barManager.AddButton("Miesiąc", ScheduleBarButtonCategoryName, () => SetVisibleDuration(TimeSpan.FromDays(30.0)), "month", "Ustawia widoczny obszar = 30 dni", null, BarItemDisplayMode.Default, "Operacje harmonogramu");

        _barManager.AddSeparator("Operacje harmonogramu");

        // Its checked state is set afterwards by InitConflictResolveModeSetting from the saved
        // mode.
        _splitBetweenResourcesButton = _barManager.AddCheckButton("Dziel między zasoby", ScheduleBarButtonCategoryName, SplitBetweenResources, "dzielNaZasoby", "Dziel między zasoby", null, BarItemDisplayMode.Default, "Operacje harmonogramu");
        _barManager.AddCheckButton("Planowanie wstecz", ScheduleBarButtonCategoryName, InversePlanning, "planningBack", "Planowanie wstecz", null, BarItemDisplayMode.Default, "Operacje harmonogramu").IsChecked = ScheduleSettings.BackwardPlanning;

        InitConflictResolveModeSetting();
        EnableSaveButton(false);

        UiPreFilters.CreatePreFilters(this);
        _barManager.RemoveBar("Głowny");
      }

      #region Context Menu

      timelineHost.ContextMenu = new ContextMenu();
      var collection = timelineHost.ContextMenu.Items;

      collection.Add(MenuItem("Idź do...", GoTo, "moveTo"));
      collection.Add(MenuItem("Idź do \"teraz\"", () => GoTo(DateTime.Now), "moveToNow"));
      collection.Add(MenuItem("Idź do \"początek planowania\"", () => GoTo(PlanStart), "moveToPlanStart"));
      collection.Add(MenuItem("Idź do następnej operacji", MoveToNextOperation, "nextBrick"));
      collection.Add(MenuItem("Idź do poprzedniej operacji", MoveToPrevOperation, "prevBrick"));

      collection.Add(new Separator());
      collection.Add(MenuItem("Zaznacz wszystko", SelectAll));
      collection.Add(MenuItem("Odznacz wszystko", UnselectAll));

      collection.Add(new Separator());
      collection.Add(MenuItem("Właściwości operacji...", BrickProperties, "brickProperties"));

      collection.Add(new Separator());
      collection.Add(MenuItem("Dodaj proces...", AddProcess, "addProcess"));
      collection.Add(MenuItem("Podziel operację...", SplitOperation, "splitBrick"));
      collection.Add(MenuItem("Scal operację", JoinOperation, "connectBrick"));

      collection.Add(new Separator());
      collection.Add(MenuItem("Optymalizuj zaznaczone operacje", OptimizeSelectedOperations, "optimizeBricks"));

      collection.Add(new Separator());
      collection.Add(MenuItem("Zablokuj zaznaczone operacje", () => LockSelectedOperations(true), "blockOperation"));
      collection.Add(MenuItem("Odblokuj zaznaczone operacje", () => LockSelectedOperations(false), "unlockOperation"));

      collection.Add(new Separator());
      collection.Add(MenuItem("Zablokuj zasób zaznaczonych operacji", () => LockSelectedBricksResource(true), "blockRes"));
      collection.Add(MenuItem("Odblokuj zasób zaznaczonych operacji", () => LockSelectedBricksResource(false), "unlockRes"));

      collection.Add(new Separator());
      collection.Add(MenuItem("Dodaj przerwę...", CreateGap, "addGap"));
      collection.Add(MenuItem("Edytuj przerwę", () => EditGap(_clickedGap), "editGap"));
      collection.Add(MenuItem("Usuń przerwę", () => RemoveGap(_clickedGap), "removeGap"));

      collection.Add(new Separator());

      var conflictItem = new MenuItem { Header = "Pokazuj konflikty", Name = "showConflicts", IsCheckable = true, IsChecked = timeline.ShowConflicts };

      conflictItem.Click += (se, a) =>
        {
          var item = (MenuItem)se;
          timeline.ShowConflicts = item.IsChecked;
        };

      collection.Add(conflictItem);

      // The assignment inside the initializer pushes the saved setting to the timeline before the
      // item reads it.
      var connectedItem = new MenuItem { Header = "Pokazuj połączenia pomiędzy procesami", Name = "showConnectors", IsCheckable = true, IsChecked = (timeline.ShowConnectors = ScheduleSettings.ShowConnectors) };

      connectedItem.Click += (se, a) =>
        {
          var item = (MenuItem)se;
          timeline.BeginUpdate();
          // The new state goes to both the timeline and the settings, so it survives a reload.
          timeline.ShowConnectors = ScheduleSettings.ShowConnectors = item.IsChecked;
          timeline.EndUpdate();
        };

      collection.Add(connectedItem);

      #endregion
    }

    /// <summary>
    /// All state flags start on, so no brick is shaded at first.
    /// </summary>
    private BrickVisibility _visibleBricks = BrickVisibility.All;

    /// <summary>
    /// The setter invalidates the timeline only when the value actually changes.
    /// </summary>
    private BrickVisibility VisibleBricks
    {
      get { return _visibleBricks; }
      set
      {
        if (value == _visibleBricks)
          return;

        _visibleBricks = value;

        timeline.Invalidate();
      }
    }

    /// <summary>
    /// Bricks whose line state flag is off in VisibleBricks are drawn shaded, not removed. States
    /// other than Active, Running and Complete are never shaded.
    /// </summary>
    private void SetupBrickShader()
    {
      timeline.GetIsBrickShaded = brick =>
        {
          switch (brick.Ex.LineState)
          {
            case LineState.Active:
              return !VisibleBricks.HasFlag(BrickVisibility.Active);

            case LineState.Running:
              return !VisibleBricks.HasFlag(BrickVisibility.Running);

            case LineState.Complete:
              return !VisibleBricks.HasFlag(BrickVisibility.Complete);

            default:
              return false;
          }
        };
    }

    /// <summary>
    /// The default calendar is taken from the editor on every save callback. Settings are saved
    /// only when saving the calendars succeeded; resource calendars are reloaded either way.
    /// </summary>
    private void DefineCalendars()
    {
      var window = new CalendarsWindow
        {
          Title = "Kalendarz firmy"
        };

      window.CalendarsControl.Init(ManufactureModule.Settings.ScheduleDefaultCalendar, true);

      window.CalendarsControl.OnCalendarsSaved = (result, cc) =>
        {
          ManufactureModule.Settings.ScheduleDefaultCalendar = cc.DefaultCalendar;

          if (result.Succeed)
            result += ManufactureModule.Settings.Save();

          ReloadCalendars();
        };

      window.Show();
    }

    /// <summary>
    /// Resources without a calendar are skipped by the null-conditional call.
    /// </summary>
    private void ReloadCalendars()
    {
      timeline.BeginUpdate();

      timeline.Resources.ForEach(r => r.Calendar?.Reload());

      timeline.EndUpdate();
    }

    /// <summary>
    /// Shared helper for context-menu items; the optional name is what EnableContextMenuItems looks
    /// items up by.
    /// </summary>
    private static MenuItem MenuItem(string header, Action action, string name = null)
    {
      var item = new MenuItem
        {
          Header = header,
          Name = name
        };

      item.Click += (se, a) => { action(); };

      return item;
    }

    private void InversePlanning()
    {
      ScheduleSettings.BackwardPlanning = !ScheduleSettings.BackwardPlanning;
    }

    /// <summary>
    /// The middle of the current view is computed before the duration changes and the view is then
    /// centred on it again, so zooming keeps the same moment in the middle.
    /// </summary>
    private void SetVisibleDuration(TimeSpan visibleDuration)
    {
      timeline.BeginUpdate();
      scalePanel.BeginUpdate();
      var marker = timeline.VisibleStart + timeline.VisibleDuration.Div(2);
      timeline.VisibleDuration = visibleDuration;
      timeline.CenterOn(marker, false);
      scalePanel.EndUpdate();
      timeline.EndUpdate();
    }

    /// <summary>
    /// Gaps on every resource are cleared and rebuilt from all stored schedule events. An event
    /// without a machine is reported as an error and produces no gap.
    /// </summary>
    private void LoadScheduleEvents()
    {
      // Wczytaj zdarzenia i stwórz modele
      var scheduleEvents = Worm.DbObject<ScheduleEvent>.All().Load();

      timeline.BeginUpdate();

      foreach (var res in timeline.Resources)
        res.Gaps.Clear();

      var result = new Result();

      foreach (var scheduleEvent in scheduleEvents)
      {
        if (!scheduleEvent.MachineId.HasValue)
        {
          result.AddError($"Brak maszyny dla zdarzenia kalendarza '{scheduleEvent.Shortcut}'");
          continue;
        }

        Gap.FromEvent(timeline.Resources.GetById(scheduleEvent.MachineId.Value), scheduleEvent);
      }

      timeline.EndUpdate();
      Log.Add(result, false, true, false);
    }

    /// <summary>
    /// Changes only the timeline; the stored events are rewritten by the next SavePlan.
    /// </summary>
    private void RemoveGap(Gap gap)
    {
      if (gap == null)
        return;

      timeline.BeginUpdate();
      gap.Resource.Remove(gap);
      timeline.EndUpdate();

      EnableSaveButton();
    }

    /// <summary>
    /// Finds the gap built from this event; if none is shown, nothing happens and the event is not
    /// deleted. Otherwise the gap leaves the timeline and the event record is deleted at once.
    /// </summary>
    public void RemoveGap(ScheduleEvent scheduleEvent)
    {
      var gap = GetEventGap(scheduleEvent);

      if (gap == null)
        return;

      RemoveGap(gap);

      scheduleEvent.Delete();
    }

    /// <summary>
    /// Matching uses ScheduleEventId, which SaveScheduleEvents sets after each successful save.
    /// </summary>
    private Gap GetEventGap(ScheduleEvent scheduleEvent)
    {
      return timeline.Gaps.FirstOrDefault(gap => gap.ScheduleEventId == scheduleEvent.Id);
    }

    /// <summary>
    /// Places a new process at the clicked point, on the resource chosen in the dialog, with one
    /// unit and a one-hour cycle. The brick is turned into a Schedule and built again through
    /// MakeBrick(schedule, 0), so it matches bricks loaded from stored process schedules. The
    /// properties form then opens for it.
    /// </summary>
    private void AddProcess()
    {
      var model = new ProcessSelectModel(timeline.Resources, timeline.GetResourceAt(_clickedPosition.Y));
      var window = new ProcessSelectForm(model);
      if (window.ShowDialog() != true)
        return;

      var process = model.Norm.Process;
      var resource = model.Resource;
      var start = timeline.GetDateTimeAt(_clickedPosition.X);

      var schedule = CreateSchedule(new Brick
        {
          Ex = new ProcessBrickEx(process),
          AllowedResourceType = resource.Type,
          Resource = resource,
          Start = start,
          PlanQty = 1,
          CycleTime = TimeSpan.FromHours(1.0)
        });

      var brick = MakeBrick(schedule, 0);

      timeline.BeginUpdate();

      brick.Resource.Add(brick);

      timeline.EndUpdate();

      var form = new BrickPropertiesForm(new BrickPropertiesModel(brick, timeline));

      form.Show();

      EnableSaveButton();
    }

    /// <summary>
    /// The form adds the gap itself; this method only enables saving when the form returns true.
    /// </summary>
    internal void CreateGap()
    {
      var resource = timeline.GetResourceAt(_clickedPosition.Y);
      var start = timeline.GetDateTimeAt(_clickedPosition.X);

      var form = new GapCreatorForm(timeline, resource, start);
      if (form.ShowDialog() != true)
        return;

      EnableSaveButton();
    }

    private void EditGap(Gap gap)
    {
      if (gap == null)
        return;

      var form = new GapCreatorForm(timeline, gap);
      if (form.ShowDialog() != true)
        return;

      EnableSaveButton();
    }

    /// <summary>
    /// Centres the view on the gap built from the event.
    /// </summary>
    public void ScrollToBreak(ScheduleEvent scheduleEvent)
    {
      var gap = GetEventGap(scheduleEvent);

      timeline.BeginUpdate();

      timeline.CenterOn(gap, true);

      timeline.EndUpdate();
    }

    public void EditGap(ScheduleEvent scheduleEvent)
    {
      var gap = GetEventGap(scheduleEvent);

      if (gap != null)
        EditGap(gap);
    }

    /// <summary>
    /// Sets the locked flag on every selected brick; OptimizeBrick leaves locked bricks where they
    /// are.
    /// </summary>
    private void LockSelectedOperations(bool value)
    {
      timeline.BeginUpdate();

      foreach (var brick in timeline.Bricks.Where(b => b.IsSelected))
        brick.IsLocked = value;

      timeline.EndUpdate();
      EnableSaveButton();
    }

    /// <summary>
    /// Sets the resource lock on every selected brick; OptimizeBrick passes it on to
    /// timeline.OptimizeBrick.
    /// </summary>
    private void LockSelectedBricksResource(bool value)
    {
      timeline.BeginUpdate();

      foreach (var brick in timeline.Bricks.Where(b => b.IsSelected))
        brick.IsResourceLocked = value;

      timeline.EndUpdate();
      EnableSaveButton();
    }

    private void GoTo(DateTime dateTime)
    {
      timeline.CenterOn(dateTime, true);
    }

    /// <summary>
    /// The form gets GoTo(DateTime) as its callback and starts at the time in the middle of the
    /// view.
    /// </summary>
    private void GoTo()
    {
      var window = new GoToTimeForm(timeline.GetDateTimeAtCenter(), GoTo);

      window.Show();
    }

    /// <summary>
    /// Saving is enabled only when the properties form reports OK.
    /// </summary>
    private void BrickProperties()
    {
      if (_clickedBrick == null)
        return;

      var window = new BrickPropertiesForm(new BrickPropertiesModel(_clickedBrick, timeline))
        {
          OnOk = model => EnableSaveButton()
        };

      window.Show();
    }

    /// <summary>
    /// Orders bricks by Order, ascending for forward planning and descending for backward, and
    /// optimizes them one by one, refreshing each brick's schedule as it moves. One warning is
    /// shown if any brick could not be placed inside the plan window.
    /// </summary>
    private void OptimizeBricks(IEnumerable<Brick> bricksToOptimize, bool backward)
    {
      bool success = true;

      timeline.BeginUpdate();

      foreach (var brick in !backward
                              ? bricksToOptimize.OrderBy(b => b.Order)
                              : bricksToOptimize.OrderByDescending(b => b.Order))
      {
        // The &= keeps success false once any brick fails, without stopping the loop.
        success &= OptimizeBrick(brick, backward);

        brick.Start = brick.Start;

        UpdateSchedule(brick);
      }

      timeline.EndUpdate();

      if (success)
        return;

      UiMessageBox.Show(
        "Optymalizacja przynajmniej jednej operacji nie powiodła się.\n" +
        "Nie znaleziono wystarczająco długiego wolnego czasu w dozwolonych zasobach.\n" +
        "Podziel operację.",
        "Optymalizacja operacji",
        MessageBoxButton.OK,
        MessageBoxImage.Warning);
    }

    /// <summary>
    /// Uses the backward planning setting in force when the item is clicked.
    /// </summary>
    private void OptimizeSelectedOperations()
    {
      WW.BeginLongOperation("Optymalizowanie operacji");

      OptimizeBricks(timeline.Bricks.Where(b => b.IsSelected), ScheduleSettings.BackwardPlanning);

      WW.EndLongOperation();
    }

    /// <summary>
    /// Deselects the clicked brick's whole chain, then centres on its Next and selects it; with no
    /// Next, only the deselection happens.
    /// </summary>
    private void MoveToNextOperation()
    {
      var clickedBrick = _clickedBrick;

      if (clickedBrick == null)
        return;

      foreach (var relative in clickedBrick.Relatives)
        relative.IsSelected = false;

      var nextBrick = clickedBrick.Next;

      if (nextBrick != null)
      {
        timeline.CenterOn(nextBrick, true);
        nextBrick.IsSelected = true;
      }
    }

    private void MoveToPrevOperation()
    {
      var clickedBrick = _clickedBrick;

      if (clickedBrick == null)
        return;

      foreach (var relative in clickedBrick.Relatives)
        relative.IsSelected = false;

      var prevBrick = clickedBrick.Prev;

      if (prevBrick != null)
      {
        timeline.CenterOn(prevBrick, true);
        prevBrick.IsSelected = true;
      }
    }

    private void UnselectAll()
    {
      timeline.UnselectAll();
    }

    private void JoinOperation()
    {
      if (_clickedBrick == null)
        return;

      JoinBricks(_clickedBrick);
    }

    private void SplitOperation()
    {
      if (_clickedBrick == null)
        return;

      // A brick holding at most one cycle's worth of items cannot be split, so the user gets an
      // error and nothing changes.
      if (_clickedBrick.PlanQty <= _clickedBrick.ItemsPerCycle)
      {
        UiMessageBox.Show(
          $"Nie można podzielić operacji '{_clickedBrick.Ex.RoutingLine.Shortcut}'." + Environment.NewLine + "Ilość jednostek jest mniejsza lub równa wielkości wsadu.",
          "Operacja anulowana",
          MessageBoxButton.OK,
          MessageBoxImage.Error);

        return;
      }

      var window = new SplitBrickForm(_clickedBrick, _clickedBrick.Cycles, _clickedBrick.ItemsPerCycle);

      if (window.ShowDialog() != true)
        return;

      var split = window.Split;

      timeline.BeginUpdate();

      if (split.Auto)
      {
        // In automatic mode the brick is spread over free regions, and each new part gets its own
        // schedule through AddToSchedule. The setup time is repeated on every new part only when
        // the form asks for it.
        foreach (var nbrick in AutoSplitBrick(_clickedBrick, split.AddTpz ? _clickedBrick.SetupTime : TimeSpan.Zero))
          AddToSchedule(nbrick);
      }
      else
      {
        // The form keeps whole cycles, so the quantity split off is cycles times items per cycle.
        var nbrick = SplitBrick(_clickedBrick, split.Cycles2 * _clickedBrick.ItemsPerCycle, split.AddTpz ? _clickedBrick.SetupTime : TimeSpan.Zero);

        // The manually split-off part also needs its own schedule.
        AddToSchedule(nbrick);
      }

      timeline.EndUpdate();
    }

    private void SelectAll()
    {
      timeline.SelectAll();
    }

    private void Undo()
    {
    }

    #region Support methods

    /// <summary>
    /// Builds the brick tooltip. Allowed resources are listed one per line, with line breaks inside
    /// resource names replaced by spaces. A brick without Ex gets no tooltip.
    /// </summary>
    private void TimelineBrickToolTip(object sender, BrickToolTipEventArgs e)
    {
      var brick = e.Brick;
      var ex = brick?.Ex;

      if (ex == null)
        return;

      var allowed = string.Empty;

      if (brick.AllowedResourcesVars != null)
        allowed = brick.AllowedResourcesVars.Aggregate("\n\nDozwolone zasoby:", (ttip, vars) =>
          ttip + "\n - " + vars.Resource.TypeText?.Replace('\n', ' ') + ": " + vars.Resource.Text?.Replace('\n', ' '));

      e.ToolTipTitle = brick.Caption + " - " + brick.Text;

      var routingLine = ex.RoutingLine;

      // The process number is added only when the brick has a routing line.
      if (routingLine != null)
        e.ToolTipTitle += $" (Proces nr {routingLine.LineNr})";

      e.ToolTipText =
        $"Zamówienie: {ex.SalesOrder}\n" +
        $"Indeks: {ex.Item}\n" +
        brick.Resource.TypeText + ": " + brick.Resource.Text + "\n\n" +
        $"Ilość planowana: {brick.PlanQty}  Wykonana: {brick.CompletedQty}\n" +
        $"Ilość na cykl: {brick.ItemsPerCycle}  Liczba cykli: {brick.Cycles}  Czas cyklu: {brick.CycleTime}\n" +
        $"Start: {brick.Start}  Koniec: {brick.End}\n" +
        $"Czas całkowity: {brick.Duration} = Cykle: {brick.CyclesDuration} + TPZ: {brick.SetupTime}\n" +
        $"Czas konfliktów: {brick.ConflictsDuration}\n" +
        allowed;

      e.ShowToolTip = true;
    }

    /// <summary>
    /// Needs the hosting UiCustomView; without it no grids load and the scheduler's ScheduleControl
    /// stays unset. The grids load by the view's template name, then each tab is emptied and given
    /// its grid.
    /// </summary>
    private void LoadGrids()
    {
      if (View == null)
        return;

      View.Object = scheduler;
      scheduler.ScheduleControl = this;

      scheduler.LoadGrids(View.TemplateName);

      woiTab.Children.Clear();
      rpTab.Children.Clear();
      gapTab.Children.Clear();

      woiTab.Children.Add(scheduler.WorkOrderLinesGrid);
      rpTab.Children.Add(scheduler.RoutingLinesGrid);
      gapTab.Children.Add(scheduler.GapsGrid);
    }

    /// <summary>
    /// Rebuilds all resources from every machine, ordered by work center shortcut then machine
    /// shortcut. wcIndex rises each time the work center changes, so machines of one work center
    /// share a color index, while the second color argument alternates across the whole list.
    /// Machines A1, A2 in one work center and B1 in another get indices 0, 0, 1 and arguments 0.95,
    /// 0.96, 0.95.
    /// </summary>
    private void LoadMachines()
    {
      timeline.BeginUpdate();
      resPanel.BeginUpdate();

      // Copied into an array once because Contains runs for every machine.
      var hiddenMachines = ScheduleSettings.HiddenMachines.ToArray();

      var orderedMachines =
        Machine.All().AsEnumerable().OrderBy(m => m.WorkCenter.Shortcut).ThenBy(m => m.Shortcut);

      timeline.Resources.Clear();

      int wcIndex = -1;
      int prevWcId = -1;
      double[] colorJumps = { 0.95, 0.96 };
      int iColorJump = 0;

      foreach (var machine in orderedMachines)
      {
        var wc = machine.WorkCenterId;

        if (prevWcId != wc)
        {
          ++wcIndex;
          prevWcId = wc;
        }

        var color = ColorGenerator.GetColor(wcIndex, colorJumps[iColorJump++ % colorJumps.Length]);

        // Inactive machines and machines saved as hidden start collapsed.
        var resource = new Resource(machine, color)
          {
            IsCollapsed = machine.State == ObjectState.Inactive || hiddenMachines.Contains(machine.Id)
          };

        timeline.Resources.Add(resource);
      }

      resPanel.EndUpdate();
      timeline.EndUpdate();
    }

    #endregion

    #region Add WorkOrder and LogOnOff

    /// <summary>
    /// Upper bound for a brick's start: the start of its Next, or its own End when it has none.
    /// </summary>
    private DateTime GetMaxEnd(Brick brick)
    {
      return brick.Next == null ? brick.End : brick.Next.Start;
    }

    /// <summary>
    /// Computes the earliest start a brick may have. A chain head with no predecessor waits for the
    /// latest end among bricks derived from its work order line, or else keeps its own start.
    /// Otherwise GetOptimalStart runs against a chosen predecessor, and the result is raised to
    /// prevSameProcess when that is later.
    /// </summary>
    private DateTime GetMinStart(Brick brick)
    {
      Brick prevBrick = null;
      var prev = brick.Prev;

      if (prev == null)
      {
        var woi = brick.Ex?.WorkOrderLine;

        if (woi != null)
        {
          // DefaultIfEmpty(MinValue) lets Max run when no derived brick exists, and MinValue then
          // means none was found.
          var otherBricksEnds = timeline.Bricks.Where(br => br.Ex.IsDerivedFrom(woi)).Select(br => br.End).DefaultIfEmpty(DateTime.MinValue).Max();
          if (otherBricksEnds != DateTime.MinValue)
            return otherBricksEnds;
        }

        return brick.Start;
      }

      var prevSameProcess = default(DateTime);

      // When the previous brick is a part of the same routing line and the brick may use more than
      // one resource, it may not start earlier than that part: its end on the same resource, or
      // its start on a different one.
      if (brick.Ex.RoutingLine.Id == prev.Ex.RoutingLine.Id && brick.AllowedResourcesVars.Length > 1)
      {
        prevSameProcess = ReferenceEquals(brick.Resource, prev.Resource) ? prev.End : prev.Start;
      }

      // In a longer chain, the latest-ending earlier brick of another routing line is picked and
      // copied with a cloned Ex for GetOptimalStart. When prev is the chain head it is used
      // directly, even if it has the same routing line.
      if (prev.Prev != null)
      {
        var end = DateTime.MinValue;

        for (var j = prev; j != null; j = j.Prev)
        {
          if (j.Ex.RoutingLine.Id != brick.Ex.RoutingLine.Id && j.End > end)
          {
            end = j.End;
            prevBrick = new Brick(j)
              {
                Ex = j.Ex.Clone(),
                Start = j.Start
              };
          }
        }
      }
      else
      {
        prevBrick = prev;
      }

      // If every earlier brick shares the routing line, the brick is compared with itself.
      if (prevBrick == null)
        prevBrick = brick;

      var minStart = GetOptimalStart(brick, prevBrick);

      if (prevSameProcess > minStart)
        return prevSameProcess;

      return minStart;
    }

    /// <summary>
    /// Lets a brick start before its predecessor ends when it needs fewer cycles than the
    /// predecessor has left. With 10 predecessor cycles of which 4 are used, 6 remain. A brick
    /// needing 8 cycles waits for prevBrick.End. One needing 3 starts at the predecessor's start
    /// plus its setup time plus 3 of its cycle times.
    /// </summary>
    private static DateTime GetOptimalStart(Brick brick, Brick prevBrick)
    {
      var currentUsedBatch = GetCurrentUsedBatch(prevBrick, brick);

      // A negative count is treated as no cycles used.
      if (currentUsedBatch <= 0)
        currentUsedBatch = 0;

      var numLeftOnBatch = prevBrick.Cycles - currentUsedBatch;

      if (brick.Cycles >= numLeftOnBatch)
        return prevBrick.End;

      var durationOfTransitionBatch = TimeSpan.FromTicks(brick.Cycles * prevBrick.CycleTime.Ticks);

      return prevBrick.Start + prevBrick.SetupTime + durationOfTransitionBatch;
    }

    /// <summary>
    /// Counts the cycles of brick already consumed, judged by chain successors of another routing
    /// line that start strictly inside brick's span, other than except. The time from brick's start
    /// to such a successor's end is taken off brick's duration, and what is left of the cycle time
    /// is divided by one cycle: brick at 8:00 lasting 2 h, 1 h 40 min of cycles, 10-min cycles,
    /// successor ending 9:00 gives 2 h − 1 h = 1 h, 100 − 60 = 40 min, 4 cycles.
    /// </summary>
    private static int GetCurrentUsedBatch(Brick brick, Brick except)
    {
      var ex = brick.Ex;

      if (ex == null)
        return 0;

      var usedCycles = 0;
      var relatives = brick.Relatives.Where(rel => !ReferenceEquals(rel, except) &&
                                                   rel.Ex.RoutingLine.Id != ex.RoutingLine.Id &&
                                                   rel.Start < brick.End &&
                                                   rel.Start > brick.Start);

      var relLs = new List<Brick>();
      var next = brick.Next;
      var nextRelatives = new List<Brick>();

      for (; next != null; next = next.Next)
      {
        // Only successors in the chain that overlap this brick's time span count. Only the last of
        // them sets the result, because each pass overwrites usedCycles.
        if (relatives.Contains(next))
          nextRelatives.Add(next);
      }

      relLs.AddRange(nextRelatives);

      foreach (var rel in relLs)
      {
        var pastDurOnRel = rel.End - brick.Start;
        var durOnCurBrick = brick.Duration - pastDurOnRel;
        var durObrOnCurBrick = brick.CyclesDuration - durOnCurBrick;
        usedCycles = (int)(durObrOnCurBrick.Ticks / brick.CycleTime.Ticks);
      }

      return usedCycles;
    }

    /// <summary>
    /// Recursive and lazy: yields every descendant of the line, deepest first, and the line itself
    /// last. For A with child B and grandchild C the order is C, B, A.
    /// </summary>
    private IEnumerable<WorkOrderLine> GetWithChildren(WorkOrderLine line)
    {
      var children = scheduler.WorkOrderLines.Where(wol => line.Id == wol.ParentId);

      foreach (var child in children.SelectMany(GetWithChildren))
        yield return child;

      yield return line;
    }

    /// <summary>
    /// Places the selected lines and all their descendants, each passed with the selected top line
    /// as the line it derives from. Descendants come first, so their bricks exist when the top
    /// line's chain head looks for derived bricks in GetMinStart. _isAddingToPlan stays raised for
    /// the whole run, so SplitBrick does not re-optimize after each split.
    /// </summary>
    public void AddToPlan()
    {
      WW.BeginLongOperation("Trwa umieszczanie zleceń na planie");

      timeline.BeginUpdate();
      _isAddingToPlan = true;

      var result = new Result();

      foreach (var line in scheduler.SelectedWorkOrderLines)
      {
        foreach (var child in GetWithChildren(line))
          AddToPlan(child, line, result);
      }

      Log.Add(result, false, true, false);
      RefreshGrids();

      timeline.EndUpdate();
      EnableSaveButton();
      _isAddingToPlan = false;

      WW.EndLongOperation();
    }

    /// <summary>
    /// Either grid may be null; the null-conditional calls skip it.
    /// </summary>
    private void RefreshGrids()
    {
      scheduler.WorkOrderLinesGrid?.Refresh();
      scheduler.RoutingLinesGrid?.Refresh();
    }

    /// <summary>
    /// The work order is marked InPlan even when AddWorkOrder only recorded a warning or an error
    /// for this line.
    /// </summary>
    private void AddToPlan(WorkOrderLine workOrderLine, WorkOrderLine parentLine, Result result)
    {
      AddWorkOrder(workOrderLine, parentLine, result);

      workOrderLine.WorkOrder.WorkOrderState = WorkOrderState.InPlan;
    }

    private void EnableSaveButton(bool enabled = true)
    {
      if (_saveButton != null)
        _saveButton.IsEnabled = enabled;
    }

    /// <summary>
    /// Already planned lines get a warning and lines without routing lines an error. Otherwise all
    /// bricks are built first, then each is optimized, then each gets its schedule, so schedules
    /// carry the optimized times. ToArray makes the lazy MakeBricks finish before optimization
    /// starts.
    /// </summary>
    private void AddWorkOrder(WorkOrderLine workOrderLine, WorkOrderLine derivedFromWoLine, Result result)
    {
      if (workOrderLine.IsPlaned)
      {
        result.AddWarning("Zlecenie " + workOrderLine.WorkOrderShortcut + " zostało już zaplanowane.");
        return;
      }

      var routingLines = workOrderLine.RoutingLines;

      if (!routingLines.Any())
      {
        result.AddError("Brak procesów marszruty dla pozycji " + workOrderLine.WorkOrderShortcut);
        return;
      }

      bool backward = ScheduleSettings.BackwardPlanning;

      var bricks = MakeBricks(workOrderLine, derivedFromWoLine, backward, result).ToArray();

      foreach (var brick in bricks)
      {
        OptimizeBrick(brick, backward);
      }

      foreach (var brick in bricks)
      {
        AddToSchedule(brick);
      }
    }

    /// <summary>
    /// Lazy: nothing is built until the caller enumerates. Routing lines go in LineNr order. Each
    /// brick starts at its predecessor's start or PlanStart, is linked through Prev (forward) or
    /// Next (backward), moved to its bound, then placed by timeline.AddOptimal inside the plan
    /// window. A brick that still conflicts is split automatically, every part is yielded, and the
    /// last part becomes the next predecessor.
    /// </summary>
    private IEnumerable<Brick> MakeBricks(WorkOrderLine workOrderLine, WorkOrderLine derivedFromWoLine, bool backward, Result result)
    {
      int lastWoiId = -1;
      Brick prev = null;
      var planWindow = new Period(PlanStart, PlanEnd);

      foreach (var routingLine in workOrderLine.RoutingLines.OrderBy(rp => rp.LineNr))
      {
        // lastWoiId starts at -1, so the first pass clears prev; the line id does not change
        // within one call.
        if (lastWoiId != workOrderLine.Id)
        {
          lastWoiId = workOrderLine.Id;
          prev = null;
        }

        var brick = MakeBrick(routingLine, workOrderLine, derivedFromWoLine, result);

        if (brick == null)
          continue;

        // Routing lines already fully done get a warning and no brick.
        if (brick.CompletedQty >= brick.PlanQty)
        {
          result.AddWarning($"Proces '{routingLine.Shortcut}' dla zlecenia '{workOrderLine.WorkOrderShortcut}' jest ukończony. Nie zostanie umieszczony na planie.");
          continue;
        }

        brick.Start = prev?.Start ?? PlanStart;

        // Backward chains link the brick made earlier as Next and start at GetMaxEnd; forward
        // chains link it as Prev and start at GetMinStart.
        if (backward)
        {
          brick.Next = prev;
          brick.Start = GetMaxEnd(brick);
        }
        else
        {
          brick.Prev = prev;
          brick.Start = GetMinStart(brick);
        }

        timeline.AddOptimal(brick, backward, planWindow);

        brick.Start = brick.Start; // Wrangle out any conflicts

        prev = brick;

        yield return brick;

        if (!timeline.HasConflict(brick))
          continue;

        foreach (var nbrick in AutoSplitBrick(brick, TimeSpan.Zero))
        {
          nbrick.Start = nbrick.Start; // Wrangle out any conflicts

          prev = nbrick;
          yield return nbrick;
        }
      }
    }

    /// <summary>
    /// Creates the Schedule for a brick and links it from the brick's Ex, the work order line and
    /// the routing line; both schedule lists are sorted again by start date after each addition.
    /// </summary>
    private void AddToSchedule(Brick brick)
    {
      var ex = brick.Ex;
      var workOrderLine = ex.WorkOrderLine;
      var routingLine = ex.RoutingLine;
      var schedule = CreateSchedule(brick);
      ex.Schedule = schedule;

      workOrderLine.Schedules.Add(schedule);
      workOrderLine.Schedules.Sort((x, y) => x.StartDate.CompareTo(y.StartDate));

      routingLine.Schedules.Add(schedule);
      routingLine.Schedules.Sort((x, y) => x.StartDate.CompareTo(y.StartDate));
      // Przydziel linię back do przetworzonego obiektu. Konieczne w przyszłych przejściach.
      routingLine.WorkOrderLine = workOrderLine;
    }

    /// <summary>
    /// Builds a new, unsaved Schedule from a brick's current times, resource, routing data,
    /// quantity and flags.
    /// </summary>
    private static Schedule CreateSchedule(Brick brick)
    {
      var ex = brick.Ex;

      return new Schedule
        {
          StartDate = brick.Start,
          FinishDate = brick.End,
          SetupTime = brick.SetupTime,
          LaborTime = brick.CyclesDuration,

          MachineId = brick.Resource.Id,
          WorkCenterId = brick.Resource.Type,

          Item = ex.Item,
          RoutingLine = ex.RoutingLine,
          ProcessNr = ex.ProcessNr,
          Process = ex.Process,

          PlanQty = (decimal)brick.PlanQty,

          IsLocked = brick.IsLocked,
          AutoExtend = brick.AutoExtend
        };
    }

    /// <summary>
    /// Copies values field by field onto an existing schedule, so the object held by the brick and
    /// the lines stays the same instance.
    /// </summary>
    private static void CopySchedule(Schedule source, Schedule target)
    {
      target.StartDate = source.StartDate;
      target.FinishDate = source.FinishDate;
      target.SetupTime = source.SetupTime;
      target.LaborTime = source.LaborTime;

      target.MachineId = source.MachineId;
      target.WorkCenterId = source.WorkCenterId;

      target.Item = source.Item;
      target.RoutingLine = source.RoutingLine;
      target.ProcessNr = source.ProcessNr;

      target.PlanQty = source.PlanQty;

      target.WorkOrder = source.WorkOrder;
      target.WorkOrderLine = source.WorkOrderLine;
      target.Flags = source.Flags;
    }

    /// <summary>
    /// The fresh Schedule only carries values into the brick's existing schedule, which must not be
    /// null; SplitBrick creates one when it is missing.
    /// </summary>
    private static void UpdateSchedule(Brick brick)
    {
      CopySchedule(CreateSchedule(brick), brick.Ex.Schedule);
    }

    /// <summary>
    /// Unlinks a schedule from both lists and re-attaches the routing line to its work order line,
    /// as AddToSchedule does.
    /// </summary>
    private static void RemoveSchedule(WorkOrderLine workOrderLine, RoutingLine routlingLine, Schedule schedule)
    {
      workOrderLine.Schedules.Remove(schedule);
      routlingLine.Schedules.Remove(schedule);
      routlingLine.WorkOrderLine = workOrderLine;
    }

    /// <summary>
    /// Merges the parts of targetBrick's routing line next to it in the chain into targetBrick.
    /// Their planned and completed quantities are added, their schedules are found by start and
    /// finish and unlinked, and their bricks are removed. The merged brick takes the first part's
    /// start and setup time, then its relatives move to their earliest starts in routing line and
    /// number order.
    /// </summary>
    private void JoinBricks(Brick targetBrick)
    {
      if (targetBrick == null)
        return;

      timeline.BeginUpdate();

      var lastBrick = targetBrick;
      var routingLine = targetBrick.Ex.RoutingLine;
      // The loop below walks backward from lastBrick, the last same-process part, adding every
      // other part into targetBrick.
      while (lastBrick.Next != null && lastBrick.Next.Ex.RoutingLine.Id == routingLine.Id)
        lastBrick = lastBrick.Next;

      var firstBrick = targetBrick;
      while (firstBrick.Prev != null && firstBrick.Prev.Ex.RoutingLine.Id == routingLine.Id)
        firstBrick = firstBrick.Prev;

      var minStart = firstBrick.Start;
      var setupTime = firstBrick.SetupTime;

      bool joinDone = false;

      while (lastBrick != null && lastBrick.Ex.RoutingLine.Id == routingLine.Id)
      {
        if (lastBrick != targetBrick)
        {
          targetBrick.PlanQty += lastBrick.PlanQty;
          targetBrick.CompletedQty += lastBrick.CompletedQty;

          var workOrderLine = targetBrick.Ex.WorkOrderLine;
          // Schedules are matched to a part only by an exact start and finish.
          var schedule = workOrderLine.Schedules.FirstOrDefault(s =>
            s.StartDate == lastBrick.Start &&
            s.FinishDate == lastBrick.End);

          RemoveSchedule(workOrderLine, routingLine, schedule);

          lastBrick.Resource.Remove(lastBrick);
          lastBrick.Unchain();
          joinDone = true;
        }

        lastBrick = lastBrick.Prev;
      }

      if (joinDone)
      {
        if (firstBrick != targetBrick)
        {
          firstBrick.Resource.Remove(firstBrick);
          firstBrick.Unchain();
        }

        targetBrick.Start = targetBrick.Start = minStart;
        targetBrick.SetupTime = setupTime;
        targetBrick.Resource.Bricks.SetItemChanged(targetBrick);

        foreach (var br in targetBrick.Relatives.OrderBy(r => r.Ex.RoutingLine.Id).ThenBy(r => r.Number))
          br.Start = br.Start = GetMinStart(br);

        UpdateSchedule(targetBrick);
      }

      timeline.EndUpdate();
    }

    /// <summary>
    /// Lazy splitter for a brick that does not fit. Free regions from the brick's start to PlanEnd
    /// are taken from all allowed resources in SplitBetweenResources mode, otherwise from the
    /// brick's own resource. Each region keeps as many whole cycles as fit; the rest is split off,
    /// moved to the next region, selected and yielded, and the next pass may split it again.
    /// </summary>
    private IEnumerable<Brick> AutoSplitBrick(Brick brick, TimeSpan newTpz)
    {
      // A brick planned for exactly one cycle's items cannot be split.
      if (Math.Abs(brick.ItemsPerCycle - brick.PlanQty) < 0.0001)
        yield break;

      brick.IsSelected = false;
      var period = new Period(brick.Start, PlanEnd);

      var availRegions = _conflictResolveMode == ConflictResolveMode.SplitBetweenResources ?
        timeline.GetAvailableRegionsInAllowedResources(period, brick) :
        timeline.GetAvailablePeriods(brick.Resource, period, brick);

      // A region must hold at least the new setup time plus one cycle; shorter regions are skipped
      // by moving the brick to the next region.
      var minDur = newTpz + brick.CycleTime;

      if (availRegions.Count <= 0)
        yield break;

      // The last region is never filled here, because each split sends the remainder to the region
      // after the current one.
      for (int iRegion = 0; iRegion < availRegions.Count - 1; iRegion++)
      {
        var pd = availRegions[iRegion];

        if (pd.Duration < minDur)
        {
          brick.Start = availRegions[iRegion + 1].Start;
          brick.Resource = availRegions[iRegion + 1].Resource;
          continue;
        }

        var ticksPerItem = brick.CycleTime.Ticks / brick.ItemsPerCycle;

        // The number of items that fit in the region after both setup
        // times. It is then rounded down to a whole number of cycles. Example: 8 h region, 0
        // setup, 10 min per 2-item cycle gives 96 items.
        var itemsInRegion = (pd.Duration - brick.SetupTime - newTpz).Ticks / (double)(ticksPerItem == 0 ? 1 : ticksPerItem);

        // Trims to whole cycles: 97 items with 2 per cycle become 96.
        if (itemsInRegion % brick.ItemsPerCycle != 0)
          itemsInRegion -= itemsInRegion % brick.ItemsPerCycle;

        if (itemsInRegion > brick.PlanQty)
          itemsInRegion = brick.PlanQty;

        // A positive plan with no room in the region still keeps one item there.
        if (itemsInRegion <= 0.0)
        {
          if (!(brick.PlanQty > 0.0))
            break;

          itemsInRegion = 1.0;
        }

        // If everything left fits, no split is needed and the loop stops.
        if (brick.PlanQty - itemsInRegion <= 0.0)
          break;

        // The current brick keeps itemsInRegion; the returned part carries the rest and becomes
        // the brick for the next pass.
        brick = SplitBrick(brick, brick.PlanQty - itemsInRegion, newTpz);

        var newRegion = availRegions[iRegion + 1];

        brick.Start = newRegion.Start;
        brick.Resource = newRegion.Resource;
        brick.IsSelected = true;

        yield return brick;
      }
    }

    /// <summary>
    /// Moves newQty items from brick into a new part placed right after it in the chain, starting
    /// at brick's end with setup time newTpz. Completed quantity beyond what brick keeps moves with
    /// them: plan 100, completed 70, newQty 40 leaves brick at 60 planned and 60 done, and gives
    /// the part 40 planned and 10 done.
    /// </summary>
    private Brick SplitBrick(Brick brick, double newQty, TimeSpan newTpz)
    {
      var qty = brick.PlanQty - newQty;

      var doneQty = brick.CompletedQty - qty;
      if (doneQty < 0.0)
        doneQty = 0.0;

      brick.PlanQty -= newQty;
      brick.CompletedQty -= doneQty;

      // UpdateSchedule needs a target schedule, so one is created when the brick has none yet.
      if (brick.Ex.Schedule == null)
        brick.Ex.Schedule = new Schedule();

      UpdateSchedule(brick);
      brick.Resource.Bricks.SetItemChanged(brick);

      var clonedBrick = new Brick(brick)
        {
          Ex = brick.Ex.Clone(),
          Next = brick.Next,
          Prev = brick,
          PlanQty = newQty,
          CompletedQty = doneQty,
          Start = brick.End,
          SetupTime = newTpz
        };

      // Może to przesunąć nadobrane elementy do klocka zakończonego. Optymalizacja jest zatem potrzebna.
      if (!_isAddingToPlan)
      {
        WW.BeginLongOperation("Optymalizowanie operacji");

        OptimizeBricks(brick.Relatives, ScheduleSettings.BackwardPlanning);

        WW.EndLongOperation();
      }

      brick.Resource.Add(clonedBrick);

      return clonedBrick;
    }

    /// <summary>
    /// Places a brick through timeline.OptimizeBrick inside the plan window and returns true when
    /// it ends before the window closes; null or locked bricks return false unchanged. Forward, the
    /// bound is GetMinStart with a predecessor or PlanStart without, and a non-derived chain head
    /// is never moved earlier than its start. Backward uses GetMaxEnd or PlanStart, and a
    /// non-derived chain tail's bound is lowered to its end.
    /// </summary>
    private bool OptimizeBrick(Brick brick, bool backward)
    {
      if (brick == null || brick.IsLocked)
        return false;

      // Remembered so a failed placement can put the brick back on the resource it had.
      var allocResource = brick.Resource;
      var planStart = PlanStart;

      DateTime min;
      if (!backward)
      {
        min = brick.Prev != null ? GetMinStart(brick) : planStart;

        if (brick.Prev == null && !brick.Ex.IsDerived)
        {
          if (min < brick.Start)
            min = brick.Start;
        }
      }
      else
      {
        min = brick.Next != null ? GetMaxEnd(brick) : planStart;

        if (brick.Next == null && !brick.Ex.IsDerived)
        {
          if (min > brick.End)
            min = brick.End;
        }
      }

      var period = new Period(PlanStart, PlanEnd);

      timeline.OptimizeBrick(brick, min, backward, brick.IsResourceLocked, _conflictResolveMode, period);

      if (brick.End < period.End)
        return true;

      // On failure the original resource is restored and the brick goes to the first free slot
      // long enough for its setup plus one cycle; if that slot still lies past the window, it
      // falls back to the bound.
      brick.Resource = allocResource;

      var period2 = brick.SetupTime + brick.CycleTime;

      brick.Start = timeline.GetFreeTime(period, brick.Resource, period2, min, backward, brick);

      if (backward)
        brick.Start -= brick.Duration;

      if (brick.Start >= period.End)
        brick.Start = min;

      return false;
    }

    /// <summary>
    /// Saves in a fixed order: the plan window into settings, gap events, removal of stale stored
    /// schedules, copying every brick into its schedule, then saving each chain's schedules and
    /// work orders from the chain heads.
    /// </summary>
    private void SavePlan()
    {
      WW.BeginLongOperation("Zapisywanie harmonogramu");

      ScheduleSettings.PlanStart = PlanStart;
      ScheduleSettings.PlanHorizon = PlanHorizon;

      SaveScheduleEvents();
      DeleteRemovedSchedules();
      UpdateSchedules();

      var result = new Result();

      // Saving all roots
      foreach (var brick in timeline.Bricks.Where(b => b.Prev == null))
      {
        foreach (var rel in brick.Relatives)
        {
          var ex = rel.Ex;

          result += ex.Schedule.Save();
          result += ex.WorkOrderLine?.WorkOrder.Save();
        }
      }

      Log.Add(result, false, true, false);

      EnableSaveButton(false);

      scheduler.GapsGrid.ReloadData();

      WW.EndLongOperation();
    }

    /// <summary>
    /// Deletes all stored schedule events, then writes one for each gap that came from an event
    /// type; gaps without one are not written. A successful save records the new id on the gap.
    /// </summary>
    private void SaveScheduleEvents()
    {
      Worm.DbObject<ScheduleEvent>.All().Delete();

      var result = new Result();

      foreach (var gap in timeline.Gaps.Where(g => g.EventType != null)) // Tylko przerwy ze zdarzeń
      {
        var genEvent = gap.EventType;

        var scheduleEvent = new ScheduleEvent
          {
            Shortcut = genEvent.Name,
            Description = gap.Text,
            MachineId = gap.Resource.Id,
            StartDate = gap.Start,
            FinishDate = gap.End,
            Event = genEvent
          };

        var saveResult = scheduleEvent.Save();

        if (saveResult.Succeed)
          gap.ScheduleEventId = scheduleEvent.Id;

        result.Append(saveResult);
      }

      Log.Add(result, false, true, false);
    }

    /// <summary>
    /// Loads the stored schedules still held by a brick, then deletes every stored schedule whose
    /// work order id matches none of them.
    /// </summary>
    private void DeleteRemovedSchedules()
    {
      var ids = timeline.Bricks.Select(br => br.Ex.Schedule.Id);

      var existingSchedulesQuery = Schedule.WhereIn(sch => sch.Id, ids);

      var existingSchedules = existingSchedulesQuery.Load();

      foreach (var dbSchedule in Schedule.All().Load())
      {
        if (!existingSchedules.Any(sch => sch.WorkOrderId == dbSchedule.WorkOrderId))
        {
          dbSchedule.Delete();
        }
      }
    }

    /// <summary>
    /// Pushes every brick's current state into its schedule before saving.
    /// </summary>
    private void UpdateSchedules()
    {
      foreach (var brick in timeline.Bricks)
        UpdateSchedule(brick);
    }

    /// <summary>
    /// Every mouse click first disables the brick items, which TimelineBrickClick enables again,
    /// and records position and gap for the context-menu actions; a right click opens the menu.
    /// </summary>
    private void TimelineMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      EnableBrickContextMenuItems(false);

      _clickedPosition = timeline.CursorPosition;
      _clickedGap = timeline.GetGapAtCursor();

      EnableContextMenuItems(_clickedGap != null, "editGap", "removeGap");

      if (e.Button == System.Windows.Forms.MouseButtons.Right)
        timelineHost.ContextMenu.IsOpen = true;
    }

    private void EnableBrickContextMenuItems(bool value = true)
    {
      EnableContextMenuItems(value, "splitBrick", "connectBrick", "nextBrick", "prevBrick", "brickProperties");
    }

    /// <summary>
    /// Looks each name up among the menu's MenuItem entries; separators are skipped by OfType.
    /// </summary>
    private void EnableContextMenuItems(bool value, params string[] names)
    {
      var menuItems = timelineHost.ContextMenu.Items.OfType<MenuItem>();

      foreach (var item in names.Select(name => menuItems.FirstOrDefault(item => item.Name == name)))
        item.IsEnabled = value;
    }

    /// <summary>
    /// Switches to DontCrossOverLoads from SplitBetweenResources and to SplitBetweenResources from
    /// any other mode, then stores the new mode as a setting.
    /// </summary>
    private void SplitBetweenResources()
    {
      _conflictResolveMode = _conflictResolveMode == ConflictResolveMode.SplitBetweenResources ? ConflictResolveMode.DontCrossOverLoads : ConflictResolveMode.SplitBetweenResources;
      Setting.SetValue("Schedule.ConflictResolveMode", _conflictResolveMode);
    }

    public void ClearPlan()
    {
      RemoveFromPlan(scheduler.WorkOrderLines);
    }

    /// <summary>
    /// Only lines already planned are removed, each with its planned descendants; the grids refresh
    /// and saving is enabled afterwards.
    /// </summary>
    private void RemoveFromPlan(IEnumerable<WorkOrderLine> workOrderLines)
    {
      timeline.BeginUpdate();

      foreach (var line in workOrderLines.Where(wol => wol.IsPlaned))
        RemoveWithChildren(line);

      RefreshGrids();

      timeline.EndUpdate();
      EnableSaveButton();
    }

    public void RemoveFromPlan()
    {
      RemoveFromPlan(scheduler.SelectedWorkOrderLines);
    }

    private void RemoveWithChildren(WorkOrderLine line)
    {
      foreach (var child in GetWithChildren(line).Where(wol => wol.IsPlaned))
        RemoveFromPlan(child);
    }

    /// <summary>
    /// Drops every schedule of the line and its routing lines, removes from all resources the
    /// bricks whose id equals the line id, and marks the work order NotInPlan; only in-memory
    /// objects change here.
    /// </summary>
    private void RemoveFromPlan(WorkOrderLine line)
    {
      RemoveAllSchedule(line);

      foreach (var res in timeline.Resources)
        res.Bricks.RemoveAll(b => b.Id == line.Id);

      line.WorkOrder.WorkOrderState = WorkOrderState.NotInPlan;
    }

    private void RemoveAllSchedule(WorkOrderLine workOrderLine)
    {
      workOrderLine.Schedules.RemoveAll(s => true);

      workOrderLine.RoutingLines.ForEach(rl =>
        {
          rl.Schedules.RemoveAll(s => true);
          rl.WorkOrderLine = workOrderLine;
        });
    }

    private void Timeline_BrickDoubleClick(object sender, BrickMouseEventArgs e)
    {
      UiView.OpenFormView(e.Brick.Ex.RoutingLine);
    }

    /// <summary>
    /// Reloads the work order grid with its reload action switched on, then rebuilds the bricks.
    /// </summary>
    private void LoadPlan()
    {
      WW.BeginLongOperation("Ładowanie harmonogramu");

      Reload(scheduler.WorkOrderLinesGrid);
      // The grid's filters may have replaced its rows, so the lines drawn are reloaded apart from them.
      scheduler.LinesToPlan.Reload();
      LoadScheduleOperations();

      WW.EndLongOperation();
    }

    /// <summary>
    /// The reload flag is on only around ReloadData.
    /// </summary>
    private static void Reload(UiDataGridControlBase uiDataGridTableControl)
    {
      uiDataGridTableControl.SetReloadAction(true);
      uiDataGridTableControl.ReloadData();
      uiDataGridTableControl.SetReloadAction(false);
    }

    /// <summary>
    /// Toggles the grid row. Hiding stores its current actual height, collapses the row to zero and
    /// disables the splitter; showing restores the stored height.
    /// </summary>
    private void HideWoiPanel()
    {
      timeline.BeginUpdate();
      scalePanel.BeginUpdate();
      resPanel.BeginUpdate();

      if (_gridPanelVisible)
      {
        _gridPanelVisible = false;

        _gridRowSize = new GridLength(gridRow.ActualHeight);

        gridRow.Height = new GridLength(0);
        splitter.IsEnabled = false;
      }
      else
      {
        _gridPanelVisible = true;

        gridRow.Height = _gridRowSize;
        splitter.IsEnabled = true;
      }

      resPanel.EndUpdate();
      scalePanel.EndUpdate();
      timeline.EndUpdate();
    }

    /// <summary>
    /// ThumbTrack calls this with an offset and EndScroll with null. The first non-null call starts
    /// a background loop that adds the latest offset to VisibleStart on the dispatcher every 10 ms;
    /// later calls only change the offset, and the loop ends once it sees null.
    /// </summary>
    private void Scrolling(TimeSpan? offset)
    {
      _scrollingOffset = offset;

      if (_scrollingTask != null)
        return;

      _scrollingTask = Task.Run(async () =>
        {
          while (_scrollingOffset.HasValue)
          {
            Dispatcher.Invoke(() =>
              {
                var offset2 = _scrollingOffset;

                if (offset2.HasValue)
                  timeline.VisibleStart += offset2.Value;
              });

            await Task.Delay(10);
          }

          _scrollingTask = null;
        });
    }

    private bool _gridPanelVisible = true;

    /// <summary>
    /// The scroll bar acts as a spring: its value goes back to 0 after each event, so while the
    /// thumb is dragged its position sets a scrolling speed rather than a position. Step sizes are
    /// Div(10) and Div(2) of the visible duration, and the drag offset is the small step scaled by
    /// e.NewValue through Mul.
    /// </summary>
    private void ScrollBar_OnScroll(object sender, ScrollEventArgs e)
    {
      var largeScrollOffset = timeline.VisibleDuration.Div(2);
      var smallScrollOffset = timeline.VisibleDuration.Div(10);

      var scrollBar = (ScrollBar)sender;
      var offset = TimeSpan.Zero;

      switch (e.ScrollEventType)
      {
        case ScrollEventType.ThumbTrack:
          offset = smallScrollOffset.Mul(e.NewValue);
          Scrolling(offset);
          return;

        case ScrollEventType.EndScroll:
          Scrolling(null);
          scrollBar.Value = 0.0;
          return;

        case ScrollEventType.LargeDecrement:
          offset = -largeScrollOffset;
          break;

        case ScrollEventType.LargeIncrement:
          offset = +largeScrollOffset;
          break;

        case ScrollEventType.SmallDecrement:

          offset = -smallScrollOffset;
          break;

        case ScrollEventType.SmallIncrement:
          offset = +smallScrollOffset;
          break;
      }

      timeline.ScrollTo(timeline.VisibleStart + offset, true);

      scrollBar.Value = 0.0;
    }

    #endregion
  }
}
