/*
 * Tests how roles and per-user entries decide rights on permission numbers, using SecuredPart,
 * which needs permission 1500. A role with only Read on 1500 lets the user read but makes a
 * SecuredPart save fail. Adding a system role then lets the same save succeed. A user's own entry
 * for a permission replaces the rights that the user's role gives.
 */
using Worm;
using Worm.Authentication;
using Xunit;

namespace Manufacture.Tests.Worm.Core2
{
    [Collection("Core2")]
    public class PermissionTests
    {
        public PermissionTests(Core2Database db) { }

        /// <summary>
        /// Logs on with password "x", which every user in this class is saved with, and fails the
        /// test if the log-on fails. It returns the session's logged user, whose rights are read at
        /// log-on.
        /// </summary>
        private static IUser LogOn(string login)
        {
            Assert.True(new TestUser().LogOn(login, "x").Succeed);
            return Session.LoggedUser;
        }

        [Fact]
        public void Role_WithoutARight_IsRefusedIt()
        {
            var role = new Role { Name = "Magazyn" };
            // The role grants only Read on 1500, so Create is missing for SecuredPart.
            role.Permissions.Add(new RolePermission { Permission = 1500, Rights = AccessRights.Read });
            Assert.True(role.Save().Succeed);
            var user = new TestUser { LoginName = "ola", Password = "x" };
            user.UserRoles.Add(new UserRole { Role = role });
            Assert.True(user.Save().Succeed);

            var logged = LogOn("ola");
            try
            {
                Assert.True(logged.HasAccess(1500, AccessRights.Read));
                Assert.False(logged.HasAccess(1500, AccessRights.Create));
                // The save is refused for lack of Create, and the count below shows no row was
                // written.
                var refused = new SecuredPart { Code = "S1" }.Save();
                Assert.True(refused.Fail);
                Assert.Equal(0, DbObject<SecuredPart>.All().Count());
            }
            finally
            {
                // Logging out in finally keeps the static session from leaking into the next test.
                logged.LogOut();
            }

            // IsSystem marks the role as a system role. The user's 1500 entry is still only Read,
            // yet the save below succeeds.
            var admins = new Role { Name = "Administratorzy", IsSystem = true };
            Assert.True(admins.Save().Succeed);
            user.UserRoles.Add(new UserRole { Role = admins });
            Assert.True(user.Save().Succeed);
            // The user logs on again so the session picks up the newly added role.
            logged = LogOn("ola");
            try
            {
                Assert.True(logged.IsInSystemRole);
                Assert.True(new SecuredPart { Code = "S2" }.Save().Succeed);
            }
            finally
            {
                logged.LogOut();
            }
        }

        [Fact]
        public void UsersOwnEntry_ReplacesTheRoleRights()
        {
            var role = new Role { Name = "Produkcja" };
            role.Permissions.Add(new RolePermission { Permission = 1600, Rights = AccessRights.All });
            role.Save();
            var user = new TestUser { LoginName = "piotr", Password = "x" };
            user.UserRoles.Add(new UserRole { Role = role });
            // The user's own entry for 1600 is Read, while the role grants All.
            user.UserRolePermissions.Add(new RolePermission { Permission = 1600, Rights = AccessRights.Read });
            Assert.True(user.Save().Succeed);

            var logged = LogOn("piotr");
            try
            {
                // The effective rights are exactly Read: the user's entry replaces the role's All
                // rather than being combined with it, so Delete is refused.
                Assert.Equal(AccessRights.Read, logged.Permissions[1600]);
                Assert.False(logged.HasAccess(1600, AccessRights.Delete));
            }
            finally
            {
                logged.LogOut();
            }
        }
    }
}
