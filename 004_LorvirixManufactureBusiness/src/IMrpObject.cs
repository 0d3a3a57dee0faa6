/*
 * Base contract for MRP objects that are persisted, editable and attachable, with shortcut, name,
 * description and state.
 */
using Worm;
using Worm.Attachments;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
  public interface IMrpObject : IAttachable, IDbObject, IEditable
  {
    string Shortcut { get; set; }

    string Name { get; set; }

    string Description { get; set; }

    ObjectState State { get; set; }
  }
}
