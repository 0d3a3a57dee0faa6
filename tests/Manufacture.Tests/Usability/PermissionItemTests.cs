/*
 * Saves object and menu permissions for roles and users through the permission item classes, then
 * reads them back from fresh loads. The constructor creates the UsabilityUser table once, tracked
 * by a static flag, makes sure the master user exists and logs it on; Dispose logs out whoever is
 * logged on. Roles and users get random suffixes so their rows do not clash with those of other
 * tests in the shared database.
 */
using System;
using System.Linq;
using Manufacture.Tests.Worm;
using Manufacture.Tests.Worm.Core2;
using Worm;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Usability;
using Xunit;

namespace Manufacture.Tests.Usability
{
    /// <summary>Object and menu permission rows of a role and of a user, saved as the permission screens save them.</summary>
    [Collection("Core2")]
    public class PermissionItemTests : IDisposable
    {
        /// <summary>
        /// Static, so the table is recreated only for the first test of the class in a process.
        /// </summary>
        private static bool _tableReady;
        /// <summary>
        /// The object permission id that every test reads and writes.
        /// </summary>
        private const int Permission = 1017;
        private readonly NavigationItem _menuItem = new NavigationItem { Name = "Zlecenia", TemplateName = "WorkOrder", ViewName = "Lista zleceń" };

        public PermissionItemTests(Core2Database db)
        {
            if (!_tableReady)
            {
                Assert.True(TestDatabase.Fresh<UsabilityUser>(Core2Database.Schema).CreateTable().Succeed);
                _tableReady = true;
            }
            var result = new Result();
            LorvirixUser<UsabilityUser>.GetOrCreateMasterUser(result);
            Assert.True(result.Succeed, result.ToString());
            Assert.True(new UsabilityUser().LogOn(LorvirixUser<UsabilityUser>.MasterLogin, "admin").Succeed);
        }

        /// <summary>
        /// Logging out after each test leaves no session behind for the next test in the
        /// collection.
        /// </summary>
        public void Dispose() => Session.LoggedUser?.LogOut();

        private static Role NewRole(string name)
        {
            var role = new Role { Name = name };
            Assert.True(role.Save().Succeed);
            return role;
        }

        private static UsabilityUser NewUser(string login, Role role = null)
        {
            var user = new UsabilityUser { LoginName = login, Password = "x" };
            if (role != null) user.UserRoles.Add(new UserRole { Role = role });
            Assert.True(user.Save().Succeed);
            return user;
        }

        [Fact]
        public void RoleObjectPermission_SavedWithTheRole_IsReadBack()
        {
            var role = NewRole("Technolog " + Guid.NewGuid().ToString("N").Substring(0, 6));
            // Two separate items for the same role and permission each add one right, and
            // role.Save stores both in the same entry.
            new PermissionItem(role) { Permission = Permission }.HasCreateRight = true;
            new PermissionItem(role) { Permission = Permission }.HasReadRight = true;
            Assert.True(role.Save().Succeed);

            // A freshly loaded role shows only the two rights set, so delete stays false.
            var read = new PermissionItem(DbObject<Role>.Get(r => r.Id == role.Id)) { Permission = Permission };
            Assert.True(read.HasReadRight);
            Assert.True(read.HasCreateRight);
            Assert.False(read.HasDeleteRight);
        }

        [Fact]
        public void UserObjectPermission_EqualToTheRoles_DropsTheUsersOwnEntry()
        {
            var role = NewRole("Magazynier " + Guid.NewGuid().ToString("N").Substring(0, 6));
            role.Permissions.Add(Permission, new RolePermission { Rights = AccessRights.Read });
            Assert.True(role.Save().Succeed);
            var user = NewUser("mag" + Guid.NewGuid().ToString("N").Substring(0, 6), role);

            // Read and Update differ from the role's Read, so the user gets a RolePermission row
            // of its own.
            UserPermissionHelper.SetUserPerm(user, Permission, UserPermissionHelper.GetUserPermission(user, Permission), AccessRights.Read | AccessRights.Update);
            Assert.True(user.Save().Succeed);
            var read = new UserObjectPermissionItem(UsabilityUser.Get(user.Id)) { Permission = Permission };
            Assert.True(read.HasReadRight && read.HasUpdateRight);
            Assert.Single(DbObject<RolePermission>.Where(rp => rp.UserId == user.Id).Load());

            var again = UsabilityUser.Get(user.Id);
            // Setting it back to exactly the role's Read removes the user's own row, and the user
            // then inherits Read without Update.
            UserPermissionHelper.SetUserPerm(again, Permission, UserPermissionHelper.GetUserPermission(again, Permission), AccessRights.Read);
            Assert.True(again.Save().Succeed);
            Assert.Empty(DbObject<RolePermission>.Where(rp => rp.UserId == user.Id).Load());
            read = new UserObjectPermissionItem(UsabilityUser.Get(user.Id)) { Permission = Permission };
            Assert.True(read.HasReadRight && !read.HasUpdateRight);
        }

        [Fact]
        public void UserMenuPermission_SavedWithTheUser_IsReadBack()
        {
            var user = NewUser("menu" + Guid.NewGuid().ToString("N").Substring(0, 6));
            // The menu right is stored as a RolePermission row for the user under the navigation
            // item's PermissionId.
            new UserMenuPermissionItem(user, _menuItem).Right = AccessRights.All;
            Assert.True(user.Save().Succeed);

            var read = new UserMenuPermissionItem(UsabilityUser.Get(user.Id), _menuItem);
            Assert.Equal(AccessRights.All, read.Right);
            Assert.Equal(_menuItem.PermissionId, DbObject<RolePermission>.Where(rp => rp.UserId == user.Id).Load().Single().Permission);
        }
    }
}
