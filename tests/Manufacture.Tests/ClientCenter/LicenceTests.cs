/*
 * Tests how Licence.Get treats a cached grant when the caller supplies a response string. It uses
 * the same temporary-file setup and restore as CacherTests, within the shared "Licence cache"
 * collection.
 */
using System;
using System.IO;
using ClientCenter;
using Xunit;

namespace Manufacture.Tests.ClientCenter
{
    [Collection("Licence cache")]
    public class LicenceTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cxm");
        private readonly string _storageFile = Cacher.StorageFile;

        public LicenceTests()
        {
            Cacher.StorageFile = _file;
            Cacher.Clear();
        }

        public void Dispose()
        {
            File.Delete(_file);
            Cacher.StorageFile = _storageFile;
        }

        [Fact]
        public void Get_RefusalAfterResponseString_DropsCachedGrant()
        {
            // A grant valid for 30 more days is cached for the same three keys that are asked for
            // below.
            Cacher.Add(new Licence { PId = 2013, CId = "5260250995", FId = "12345", Quantity = 5, Expire = DateTime.Now.AddDays(30) });
            var asked = false;

            // The callback is invoked even though a valid grant is cached, and the string it
            // returns makes the licence refuse to run.
            var licence = Licence.Get(2013, "5260250995", "12345", () => { asked = true; return "ODPOWIEDZ-1234"; });

            Assert.True(asked);
            Assert.False(licence.CanRun);
            // The refusal also removes the cached grant, so a later Get cannot use it.
            Assert.Null(Cacher.Get(2013, "5260250995", "12345"));
        }
    }
}
