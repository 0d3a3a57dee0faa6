/*
 * Tests TestUser log-on against the Core2 database. A saved password is stored only as a hash, a
 * wrong password fails with one message, and a correct one opens a Session row that log-out
 * removes. Another test checks the simple-hash mode, and a third that log-on is refused once
 * MaxSessions rows already exist. Static settings changed by a test are restored in finally
 * blocks.
 */
using System;
using System.Linq;
using Worm;
using Worm.Authentication;
using Worm.Resource;
using Xunit;

namespace Manufacture.Tests.Worm.Core2
{
    [Collection("Core2")]
    public class UserTests
    {
        public UserTests(Core2Database db) { }

        [Fact]
        public void User_LogsOnWithItsHashedPassword_AndAWrongPasswordIsRefused()
        {
            var user = new TestUser { LoginName = "jan", Name = "Jan", Password = "tajne" };
            Assert.True(user.Save().Succeed);
            var stored = DbObject<TestUser>.Get(user.Id);
            // The stored hash neither contains the plain password nor equals a new hash of the
            // same password.
            Assert.DoesNotContain("tajne", stored.PasswordHash);
            Assert.NotEqual(UserBase<TestUser>.HashPassword("tajne"), stored.PasswordHash);

            var wrong = new TestUser().LogOn("jan", "zle");
            Assert.True(wrong.Fail);
            // A wrong password yields exactly one message, the shared wrong-login-or-password
            // text, and no user is logged on.
            Assert.Equal(Strings.WrongLoginOrPassword, wrong.Messages.Single().Text);
            Assert.False(Session.IsUserLogged);

            var logged = new TestUser().LogOn("jan", "tajne");
            Assert.True(logged.Succeed, logged.ToString());
            Assert.Equal(user.Id, Session.LoggedUser.Id);
            // A log-on writes a Session row that carries the user's Id and the current session's
            // Id.
            Assert.Contains(DbObject<Session>.All().Load(), s => s.UserId == user.Id && s.Id == Session.Current.Id);

            Session.LoggedUser.LogOut();
            Assert.False(Session.IsUserLogged);
            // Logging out deletes that user's Session row.
            Assert.DoesNotContain(DbObject<Session>.All().Load(), s => s.UserId == user.Id);
        }

        [Fact]
        public void SimpleHash_IsCheckedToo()
        {
            // The flag is static, so it is switched back in finally.
            UserBase<TestUser>.UseSimpleHashing = true;
            try
            {
                string hash = UserBase<TestUser>.HashPassword("admin");
                Assert.True(UserBase<TestUser>.VerifyPassword("admin", hash));
                // Verification is case-sensitive: "Admin" does not match the hash of "admin".
                Assert.False(UserBase<TestUser>.VerifyPassword("Admin", hash));
            }
            finally
            {
                UserBase<TestUser>.UseSimpleHashing = false;
            }
        }

        [Fact]
        public void LogOn_IsRefused_WhenMaxSessionsAreOpen()
        {
            new TestUser { LoginName = "ewa", Password = "x" }.Save();
            // This row stands for a session on another machine and belongs to no saved user.
            var other = new Session { UserId = -1, MachineName = "inna", WorkstationId = "inna:1", Created = DateTime.Now };
            Assert.True(other.Save().Succeed);
            // The limit is set to the number of sessions already open. With two rows open, for
            // example, MaxSessions is 2 and the new log-on would be a third, so it is refused.
            Session.MaxSessions = DbObject<Session>.All().Count();
            try
            {
                var result = new TestUser().LogOn("ewa", "x");
                Assert.True(result.Fail);
                Assert.False(Session.IsUserLogged);
            }
            finally
            {
                // int.MaxValue lifts the limit again for the other tests.
                Session.MaxSessions = int.MaxValue;
                other.Delete();
            }
        }
    }
}
