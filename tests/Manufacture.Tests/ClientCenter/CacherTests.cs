/*
 * Tests the licence cache's encrypted storage file. The constructor points Cacher at a fresh
 * temporary file and fills it with one valid and one expired licence. Dispose deletes that file
 * and puts back the program's storage path. The class shares the "Licence cache" collection with
 * LicenceTests because both change Cacher's static state.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using ClientCenter;
using Xunit;

namespace Manufacture.Tests.ClientCenter
{
    [Collection("Licence cache")]
    public class CacherTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cxm");
        /// <summary>
        /// The program's own storage path is kept so Dispose can restore it.
        /// </summary>
        private readonly string _storageFile = Cacher.StorageFile;

        public CacherTests()
        {
            Cacher.StorageFile = _file;
            Cacher.Clear();
            Cacher.Add(new Licence { PId = 1, CId = "111", FId = "A", Quantity = 3, Expire = DateTime.Now.AddDays(1) });
            // This licence expired a day ago, so Save should leave it out.
            Cacher.Add(new Licence { PId = 2, CId = "222", FId = "B", Quantity = 4, Expire = DateTime.Now.AddDays(-1) });
            Cacher.Save();
        }

        public void Dispose()
        {
            File.Delete(_file);
            Cacher.StorageFile = _storageFile;
        }

        [Fact]
        public void Save_WritesEncryptedFile_WithoutExpiredEntries()
        {
            // The XML root element's name does not appear in the file's bytes, showing that the
            // XML is not written as plain text.
            Assert.DoesNotContain("CacheStorage", Encoding.UTF8.GetString(File.ReadAllBytes(_file)));

            CacheStorage storage;
            // Opening the file the way Cacher's format expects: decrypting with keys from GetKeys,
            // given the file path for both arguments, and then reading the XML.
            using (var file = File.OpenRead(_file))
            using (var plain = Crypter.DecryptStream(file, Crypter.GetKeys(_file, _file)))
                storage = (CacheStorage)new XmlSerializer(typeof(CacheStorage)).Deserialize(plain);

            // Only the unexpired licence is stored.
            var licence = Assert.Single(storage);
            Assert.Equal(1, licence.PId);
            Assert.Equal(3, licence.Quantity);
            // The expired entry cannot be read from the cache either.
            Assert.Null(Cacher.Get(2, "222", "B"));
        }

        [Fact]
        public void TamperedFile_IsRejected()
        {
            var bytes = File.ReadAllBytes(_file);
            // Flipping one bit inside the encrypted data is detected: decryption throws instead of
            // returning altered XML.
            bytes[20] ^= 1;

            Assert.Throws<CryptographicException>(() => Crypter.DecryptStream(new MemoryStream(bytes), Crypter.GetKeys(_file, _file)));
        }
    }
}
