/*
 * Adds persisted decimal quantity, scrap quantity and cost fields to an employee labor record.
 */
using Worm;

namespace Lorvirix.Manufacture.Business
{
  public interface IManufactureLabor : IEmployeeLabor
  {
    [DbField(22, 6)]
    decimal Quantity { get; set; }

    [DbField(22, 6)]
    decimal ScrapQty { get; set; }

    [DbField(20, 4)]
    decimal Cost { get; set; }    
  }
}
