using System.Collections.Generic;
using System.Linq;
using Lorvirix.Manufacture.Business.Schedules;
using Worm;
using Worm.Ui.Core;
using Worm.Ui.Core.Templates;

namespace Lorvirix.Manufacture.Schedule
{
  /// <summary>
  /// Registers the calendar tables the schedule edits beside the ones ManufactureModule registers
  /// (Calendar, Schedule, ScheduleEvent), and installs the schedule's view.
  /// </summary>
  public class ScheduleModule : WormModule
  {
    /// <summary>
    /// The view of the schedule (a template of the program's resources) and of its menu entry.
    /// </summary>
    public const string TemplateName = "ScheduleControl";

    public override IEnumerable<TableAdapter> RegisteredAdapters
    {
      get
      {
        yield return DbObject<CalendarPeriod>.Adapter;
        yield return DbObject<CalendarHoliday>.Adapter;
        yield return DbObject<CalendarTemplate>.Adapter;
        yield return DbObject<CalendarEvent>.Adapter;
      }
    }

    /// <summary>
    /// Stores the schedule's view and its menu entry when the database has none. It runs before the
    /// modules install because ManufactureModule's fixer (in its Install) rewrites this view, so on a new
    /// database the view tables are made here first.
    /// </summary>
    protected override Result BeforeInstall()
    {
      var result = new Result();
      foreach (var adapter in new TableAdapter[] { DbObject<UserView>.Adapter, DbObject<NavigationGroup>.Adapter, DbObject<NavigationItem>.Adapter })
        if (!adapter.TableExists())
          result.Append(adapter.UpdateTable());

      // As ManufactureModule's default templates: only a template the resources hold, when no view has its name.
      var provider = new ResourceTemplateProvider(TemplateModule.AssemblyResources);
      if (result.Fail || !provider.TemplateNames.Contains(TemplateName) || UserView.GetNames().Contains(TemplateName))
        return result;

      var template = TemplateProvider.GetTemplateFromSource(provider.GetTemplateFromResource(TemplateName));
      return result.Append(TemplateProvider.CurrentProvider.RestoreToFactory(template));
    }
  }
}
