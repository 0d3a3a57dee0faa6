/*
 * Persisted labor record tied to an employee, with a start date, an optional finish date and a
 * shift string.
 */
using System;
using Worm;

namespace Lorvirix.Manufacture.Business
{
  public interface IEmployeeLabor : IDbObject
  {
    [DbField]
    DateTime StartDate { get; set; }

    [DbField]
    DateTime? FinishDate { get; set; }

    Employee Employee { get; set; }

    [DbField(60)]
    string Shift { get; set; }
  }
}
