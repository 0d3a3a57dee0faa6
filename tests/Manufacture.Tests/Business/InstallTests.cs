using Xunit;

namespace Manufacture.Tests.Business
{
    [Collection("Business")]
    public class InstallTests
    {
        private readonly BusinessDatabase _db;

        public InstallTests(BusinessDatabase db) { _db = db; }

        [Fact]
        public void NewDatabaseInstalls()
        {
            Assert.True(_db.InstallResult.Succeed, _db.InstallResult.ToString());
        }
    }
}
