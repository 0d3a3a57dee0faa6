/*
 * Maps a LorvirixUser subclass onto the table named UsabilityUser.
 */
using Worm;
using Worm.Ui.Core;

namespace Manufacture.Tests.Usability
{
    [DbTable("UsabilityUser")]
    public class UsabilityUser : LorvirixUser<UsabilityUser> { }
}
