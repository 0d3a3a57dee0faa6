/*
 * Tests the notification table that records object changes between programs. The constructor
 * subscribes the Part adapter to insert, update and delete. One test checks the row written by a
 * local save. The other writes rows as if from another workstation, polls, and checks that the
 * adapter's ObjectChanged event fires and that the remote lock blocks a local lock.
 * Notifier.IsEnabled is static, so each test resets it in a finally block.
 */
using System;
using Worm;
using Worm.Notification;
using Xunit;

namespace Manufacture.Tests.Worm.Core2
{
    [Collection("Core2")]
    public class NotificationTests
    {
        public NotificationTests(Core2Database db)
        {
            // xUnit creates a new instance for each test, so this registration runs before every
            // test in the class.
            Notifier.RegisterAdapters(OperationType.Insert | OperationType.Update | OperationType.Delete, new[] { DbObject<Part>.Adapter });
        }

        [Fact]
        public void Save_RaisesANotification()
        {
            Notifier.IsEnabled = true;
            // NotificationInfo builds each row's Info text. For a part with Id 7 it yields "<test>
            // [7]".
            Notifier.NotificationInfo = n => "<test> [" + n.ObjectId + "]";
            try
            {
                var part = new Part { Code = "N1" };
                Assert.True(part.Save().Succeed);
                string type = typeof(Part).FullName;
                // Notifications are keyed by the object's full type name and its Id.
                var n = DbObject<Notification>.Get(x => x.ObjectType == type && x.ObjectId == part.Id);
                Assert.NotNull(n);
                Assert.Equal(OperationType.Insert, n.Operation);
                // A local save stamps the row with this program's Factory.WorkstationId, which is
                // what tells local rows from remote ones.
                Assert.Equal(Factory.WorkstationId, n.WorkstationId);
                Assert.Equal("<test> [" + part.Id + "]", n.Info);
            }
            finally
            {
                Notifier.IsEnabled = false;
            }
        }

        [Fact]
        public void OtherProgramsChange_ReachesTheAdapter_AndItsLockKeepsThisOneOut()
        {
            Notifier.IsEnabled = true;
            var part = new Part { Code = "N2" };
            part.Save();
            // Polling before the handler is attached means the part's own insert is processed
            // while nothing listens for it.
            Notifier.Poll();
            ObjectChangedEventArgs seen = null;
            // The handler keeps only events flagged IsRemote, so only rows from the other
            // workstation count.
            ObjectChangedEventHandler handler = (s, e) => { if (e.IsRemote) seen = e; };
            DbObject<Part>.Adapter.ObjectChanged += handler;
            try
            {
                string type = typeof(Part).FullName;
                // The workstation "inna:1" differs from this program's, so polling treats this
                // update row as another program's change.
                new Notification { ObjectType = type, ObjectId = part.Id, Operation = OperationType.Update, WorkstationId = "inna:1", Created = DateTime.Now }.Save();
                var remoteLock = new Notification { ObjectType = type, ObjectId = part.Id, Operation = OperationType.Lock, WorkstationId = "inna:1", Created = DateTime.Now };
                remoteLock.Save();
                Assert.True(Notifier.Poll().Succeed);
                Assert.NotNull(seen);
                Assert.Equal(part.Id, seen.DbObjectId);
                Assert.Equal(OperationType.Update, seen.Operation);

                // While the other workstation's lock row exists, the part counts as remotely
                // locked and a local Lock is refused.
                Assert.True(Notifier.IsRemotelyLocked(part));
                Assert.False(Notifier.Lock(part));
                // Once the remote lock row is deleted, this program can take the lock. Its own
                // lock does not count as remote.
                remoteLock.Delete();
                Assert.True(Notifier.Lock(part));
                Assert.False(Notifier.IsRemotelyLocked(part));
                Assert.True(Notifier.Unlock(part));
                Assert.Null(Notifier.GetRemoteLock(part, true));
            }
            finally
            {
                DbObject<Part>.Adapter.ObjectChanged -= handler;
                Notifier.IsEnabled = false;
            }
        }
    }
}
