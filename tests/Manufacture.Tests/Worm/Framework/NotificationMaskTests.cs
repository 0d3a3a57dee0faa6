/*
 * Checks that the notifier records only the operations in an adapter's mask: with only Delete
 * registered for SecuredPart, an insert writes no notification and a delete writes one.
 */
using Worm;
using Worm.Notification;
using Manufacture.Tests.Worm.Core2;
using Xunit;

namespace Manufacture.Tests.Worm.Framework
{
    [Collection("Core2")]
    public class NotificationMaskTests
    {
        public NotificationMaskTests(Core2Database db) { }

        [Fact]
        public void OnlyTheOperationsOfTheMaskAreNotified()
        {
            Notifier.RegisterAdapters(OperationType.Delete, new[] { DbObject<SecuredPart>.Adapter });
            Notifier.IsEnabled = true;
            try
            {
                var part = new SecuredPart { Code = "M1" };
                Assert.True(part.Save().Succeed);
                string type = typeof(SecuredPart).FullName;
                // The Id is copied to a local before the delete, and the queries use that local.
                int id = part.Id;
                // The insert is outside the mask, so no row exists yet for this object.
                Assert.Equal(0, DbObject<Notification>.Where(n => n.ObjectType == type && n.ObjectId == id).Count());
                Assert.True(part.Delete().Succeed);
                Assert.Equal(OperationType.Delete, DbObject<Notification>.Get(n => n.ObjectType == type && n.ObjectId == id).Operation);
            }
            finally
            {
                Notifier.IsEnabled = false;
            }
        }
    }
}
