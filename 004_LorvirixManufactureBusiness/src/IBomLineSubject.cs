/*
 * Subject that can be listed as a BOM line's target, exposing a shortcut and a name.
 */
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
  public interface IBomLineSubject : ISubject
  {
    string Shortcut { get; set; }
    string Name { get; set; }
  }
}
