/*
 * Checks the schedule module's stored data: which work-order lines and routing lines the Scheduler
 * offers, how gaps (ScheduleEvent) and schedules are saved, loaded, suspended and refused, and how
 * calendars with periods, holidays and templates are saved, deleted and turned into working time.
 * Each LaborPlant, built from a code prefix, exposes the product, machine, work centre, routing
 * line, process and work order a test uses. The class writes global state:
 * ScheduleSettings.PlanStart is set and not restored, and one test deletes every ScheduleEvent
 * before counting.
 */
using System;
using System.Linq;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Business.Schedules;
using Lorvirix.Manufacture.Schedule;
using Lorvirix.Manufacture.Schedule.Planer;
using Worm;
using Worm.Ui.Core;
using Worm.Ui.Core.Templates;
using Xunit;
using static Manufacture.Tests.Business.LaborPlant;

namespace Manufacture.Tests.Business
{
    /// <summary>
    /// 007 schedule saves through 004: gaps and schedules as ScheduleControl.SavePlan writes them (:1887-1975),
    /// calendars and templates as CalendarsControl.Save and CalendarTemplatesControl.Save write them.
    /// </summary>
    [Collection("Business")]
    public class ScheduleTests
    {
        public ScheduleTests(BusinessDatabase db)
        {
            // The install result is checked before any test of the class runs.
            Ok(db.InstallResult);
        }

        [Fact]
        public void SchedulerRows_AreTheLinesDueInThePlanWindowInThePlanOrScheduled_TheirRoutingLinesAndTheGaps()
        {
            // "Planuj po" (ScheduleControl.SetDataSource) sets the plan start; ScheduleControl.LoadGrids binds the rows
            var start = new DateTime(2031, 3, 3);
            // PlanStart is a static setting, so later tests in the collection see this value.
            ScheduleSettings.PlanStart = start;
            var due = new LaborPlant("SCD");
            var overdue = new LaborPlant("SCO");
            // Both orders are accepted: one is due 5 days after the plan start, the other 5 days
            // before it.
            foreach (var (plant, required) in new[] { (due, start.AddDays(5)), (overdue, start.AddDays(-5)) })
            {
                plant.WorkOrder.WorkOrderState = WorkOrderState.Accept;
                plant.WorkOrder.RequiredDate = required;
                Ok(plant.WorkOrder.Save());
            }
            var scheduler = new Scheduler();
            var rows = scheduler.LinesToPlan;
            Assert.Contains(rows, l => l.Id == due.Line.Id);
            // The overdue line is left out while its order is only accepted.
            Assert.DoesNotContain(rows, l => l.Id == overdue.Line.Id);
            Assert.Contains(scheduler.RoutingLinesToPlan, r => r.Id == due.Routing.Id);

            // the overdue line planned and saved ("Zapisz": Schedule.Save, WorkOrder.Save), a gap added, then "Wczytaj" reloads the rows
            Ok(new Schedule { StartDate = start, FinishDate = start.AddHours(1), MachineId = overdue.Machine.Id, WorkCenterId = overdue.WorkCenter.Id,
                Item = overdue.Product, RoutingLine = overdue.Routing, PlanQty = 10 }.Save());
            // Putting the overdue order InPlan, with its schedule saved, is what brings its line
            // back into the rows despite its early date.
            overdue.WorkOrder.WorkOrderState = WorkOrderState.InPlan;
            Ok(overdue.WorkOrder.Save());
            var gap = new ScheduleEvent { Shortcut = "Awaria", Description = "przegląd", MachineId = overdue.Machine.Id, StartDate = start, FinishDate = start.AddHours(2) };
            Ok(gap.Save());
            // Reload re-queries the same rows collection, so the rows variable stays valid.
            rows.Reload();

            // the control draws a brick for each schedule of the rows, and SavePlan keeps the schedules of work orders with a brick
            var planned = Assert.Single(rows, l => l.Id == overdue.Line.Id);
            Assert.Equal(overdue.WorkOrder.Id, Assert.Single(planned.Schedules).WorkOrderId);
            Assert.Contains(scheduler.Gaps, g => g.Id == gap.Id);

            // released after "Zapisz", the order's line is still a row with its schedule, so SavePlan keeps it
            Ok(overdue.WorkOrder.ReleaseWorkOrder());
            rows.Reload();
            Assert.Single(Assert.Single(rows, l => l.Id == overdue.Line.Id).Schedules);
            // the gaps grid's "Powód" column, as the program's template binds it, shows the gap's text
            var column = TemplateProvider.GetTemplateFromSource(new ResourceTemplateProvider(new[] { new AssemblyResources(GetType().Assembly) })
                .GetTemplateFromResource("ScheduleControl")).GetContainer("Gaps").AllElements.OfType<UiDataGrid>().Single().Columns.Single(c => c.Text == "Powód");
            // The column's Binding names a ScheduleEvent property; read by reflection, it must
            // give the gap's text.
            Assert.Equal("przegląd", typeof(ScheduleEvent).GetProperty(column.Binding).GetValue(scheduler.Gaps.Single(g => g.Id == gap.Id)));
        }

        [Fact]
        public void SavePlan_StoresGapsAsScheduleEventsAndSchedulesOfRoutingLines()
        {
            var plant = new LaborPlant("SCH");
            var downtime = DbObject<Event>.All().Load().First(); // one of the downtime events the install creates
            // Every ScheduleEvent is deleted so that the Single below counts only this gap.
            DbObject<ScheduleEvent>.All().Delete();
            var start = new DateTime(2026, 3, 2, 6, 0, 0);
            var gap = new ScheduleEvent { Shortcut = downtime.Name, Description = "przegląd", MachineId = plant.Machine.Id,
                StartDate = start, FinishDate = start.AddHours(2), Event = downtime };
            Ok(gap.Save());
            // The schedule starts where the gap ends, two hours after start.
            var schedule = new Schedule { StartDate = start.AddHours(2), FinishDate = start.AddHours(3), MachineId = plant.Machine.Id,
                WorkCenterId = plant.WorkCenter.Id, Item = plant.Product, RoutingLine = plant.Routing, Process = plant.Process, PlanQty = 10 };
            Ok(schedule.Save());
            Ok(plant.WorkOrder.Save());

            var stored = Assert.Single(DbObject<ScheduleEvent>.All().Load());
            // The stored gap keeps the event's name as its code, the event's id, the machine, and
            // an end two hours after start.
            Assert.Equal((downtime.Name, downtime.Id, plant.Machine.Id, start.AddHours(2)), (stored.Shortcut, stored.EventId.Value, stored.MachineId.Value, stored.FinishDate));
            var loaded = Assert.Single(Schedule.Load(plant.Machine));
            Assert.Equal((plant.Routing.Id, 10m), (loaded.RoutingLineId.Value, loaded.PlanQty));
            Ok(loaded.SetSuspended());
            Assert.Equal(LineState.Suspended, DbObject<Schedule>.Where(s => s.Id == loaded.Id).Get().LineState);

            // SavePlan's DeleteRemovedSchedules: a schedule with recorded labour stays
            Ok(new WorkOrderLabor { WorkOrderLine = plant.Line, RoutingLine = plant.Routing, Schedule = loaded, LaborQty = 1, StartDate = start }.Save());
            // Labour recorded against the schedule makes Delete fail, and the row count stays 1.
            Assert.True(DbObject<Schedule>.Where(s => s.Id == loaded.Id).Get().Delete().Fail);
            Assert.Equal(1, DbObject<Schedule>.Where(s => s.Id == loaded.Id).Count());
        }

        [Fact]
        public void GapReason_IsStoredUnchangedThroughSaveAndLoad()
        {
            var plant = new LaborPlant("SCG");
            var downtime = DbObject<Event>.All().Load().First();
            var start = new DateTime(2031, 5, 5, 6, 0, 0);
            var stored = new ScheduleEvent { Shortcut = downtime.Name, Description = "przegląd", MachineId = plant.Machine.Id,
                StartDate = start, FinishDate = start.AddHours(2), Event = downtime };
            Ok(stored.Save());
            // Two round trips show that the text survives each save of a new gap.
            for (var save = 0; save < 2; save++)
            {
                // "Wczytaj" (LoadScheduleEvents) draws the stored gap; "Zapisz" (SaveScheduleEvents) stores it anew with its text
                var gap = Gap.FromEvent(null, DbObject<ScheduleEvent>.Where(e => e.Id == stored.Id).Get());
                // The old gap is deleted and a new one saved on each pass, so stored ends up as
                // the latest copy.
                Ok(stored.Delete());
                stored = new ScheduleEvent { Shortcut = gap.EventType.Name, Description = gap.Text, MachineId = plant.Machine.Id,
                    StartDate = gap.Start, FinishDate = gap.End, Event = gap.EventType };
                Ok(stored.Save());
            }
            Assert.Equal("przegląd", DbObject<ScheduleEvent>.Where(e => e.Id == stored.Id).Get().Description);
        }

        [Fact]
        public void ScheduleAndGap_WithoutMachineOrRoutingOrCode_AreRefused()
        {
            // Machine id 0 is refused.
            Assert.True(new ScheduleEvent { Shortcut = "X", MachineId = 0 }.Save().Fail);
            // A missing code is refused.
            Assert.True(new ScheduleEvent { MachineId = 1 }.Save().Fail);
            // A schedule without a machine is refused.
            Assert.True(new Schedule { RoutingLineId = 1, WorkCenterId = 1 }.Save().Fail);
            // No schedule with machine id 0 was stored by any of these attempts.
            Assert.Equal(0, DbObject<Schedule>.Where(s => s.MachineId == 0).Count());
        }

        [Fact]
        public void Calendars_AreSavedWithPeriodsHolidaysAndTemplates_AndGiveWorkingTime()
        {
            // CalendarTemplatesControl: two new templates, each with its own event, saved together
            var day = new CalendarTemplate { Name = "Zmiana dzienna" };
            day.Events.Add(new CalendarEvent { StartTime = TimeSpan.FromHours(6), Duration = TimeSpan.FromHours(8), DaysOfWeek = DaysOfWeek.WorkDays });
            var night = new CalendarTemplate { Name = "Zmiana nocna" };
            night.Events.Add(new CalendarEvent { StartTime = TimeSpan.FromHours(22), Duration = TimeSpan.FromHours(8), DaysOfWeek = DaysOfWeek.All });
            Ok(day.Save());
            Ok(night.Save());
            Assert.Equal(1, CalendarEvent.Where(e => e.TemplateId == day.Id).Count());
            Assert.Equal(1, CalendarEvent.Where(e => e.TemplateId == night.Id).Count());

            // CalendarsControl: a new calendar, a period filled in the grid, a holiday
            var calendar = new Calendar { Name = "Firma" };
            // The period is built empty and filled after it is added, as the grid does.
            var period = new CalendarPeriod(null, null, null);
            calendar.Periods.Add(period);
            period.StartDate = new DateTime(2026, 1, 5, 13, 0, 0);
            period.Template = day;
            calendar.Holidays.Add(new CalendarHoliday(new DateTime(2026, 1, 6)));
            Ok(calendar.Save());

            var loaded = DbObject<Calendar>.Where(c => c.Name == "Firma").Get();
            var week = new Period(new DateTime(2026, 1, 5), new DateTime(2026, 1, 10));
            var working = loaded.GetOccurrences(week).ToList();
            // The range holds five workdays; the holiday removes one, leaving 4.
            Assert.Equal(4, working.Count);
            Assert.DoesNotContain(working, p => p.Start.Day == 6);
            // Every occurrence runs 6 to 14, including the first day's, although the period starts
            // at 13:00.
            Assert.All(working, p => Assert.Equal((6, 14), (p.Start.Hour, p.End.Hour)));

            // deleting the night template removes its events; deleting the calendar removes its periods
            Ok(night.Delete());
            Assert.Equal(0, CalendarEvent.Where(e => e.TemplateId == night.Id).Count());
            // Deleting a calendar also deletes its periods.
            Ok(loaded.Delete());
            Assert.Equal(0, CalendarPeriod.Where(p => p.CalendarId == loaded.Id).Count());
        }

        [Fact]
        public void PeriodHolidayAndTemplateEvent_RemovedInTheControlsAndSaved_AreDeleted()
        {
            var template = new CalendarTemplate { Name = "Zmiana usuwana" };
            template.Events.Add(new CalendarEvent { StartTime = TimeSpan.FromHours(6), Duration = TimeSpan.FromHours(8), DaysOfWeek = DaysOfWeek.WorkDays });
            template.Events.Add(new CalendarEvent { StartTime = TimeSpan.FromHours(14), Duration = TimeSpan.FromHours(8), DaysOfWeek = DaysOfWeek.WorkDays });
            Ok(template.Save());
            var calendar = new Calendar { Name = "Usuwany" };
            calendar.Periods.Add(new CalendarPeriod(null, null, null) { StartDate = new DateTime(2026, 1, 5), Template = template });
            calendar.Holidays.Add(new CalendarHoliday(new DateTime(2026, 1, 6)));
            Ok(calendar.Save());

            // CalendarsControl.DelPeriod/DelExclusion and Save on the calendars it loaded (Init)
            var loaded = DbObject<Calendar>.All().Load().Single(c => c.Id == calendar.Id);
            loaded.Periods.Remove(loaded.Periods.Single());
            loaded.Holidays.Remove(loaded.Holidays.Single());
            Ok(loaded.Save());
            // CalendarTemplatesControl.DelEvent and Save
            var loadedTemplate = DbObject<CalendarTemplate>.All().Load().Single(t => t.Id == template.Id);
            // The earlier event (06:00) is kept and the later one (14:00) removed, so saving must
            // delete only the removed child.
            var kept = loadedTemplate.Events.OrderBy(e => e.StartTime).First();
            loadedTemplate.Events.Remove(loadedTemplate.Events.OrderBy(e => e.StartTime).Last());
            Ok(loadedTemplate.Save());

            Assert.Equal(0, CalendarPeriod.Where(p => p.CalendarId == calendar.Id).Count());
            Assert.Equal(0, CalendarHoliday.Where(h => h.CalendarId == calendar.Id).Count());
            Assert.Equal(kept.Id, CalendarEvent.Where(e => e.TemplateId == template.Id).Load().Single().Id);
        }
    }
}
