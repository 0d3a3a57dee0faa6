/*
 * Checks that Crypter's string encryption round-trips a settings password and that the boolean
 * flag used to encrypt must match the one used to decrypt.
 */
using System.Security.Cryptography;
using ClientCenter;
using Xunit;

namespace Manufacture.Tests.ClientCenter
{
    public class CrypterTests
    {
        [Fact]
        public void SettingsPassword_IsEncryptedAndDecryptedBack()
        {
            // The flag true is the one the settings password uses.
            var encrypted = Crypter.Encrypt("tajne Hasło#1", true);

            Assert.DoesNotContain("tajne", encrypted);
            Assert.Equal("tajne Hasło#1", Crypter.Decrypt(encrypted, true));
        }

        [Fact]
        public void Decrypt_WithOtherFlag_IsRejected()
        {
            var encrypted = Crypter.Encrypt("tajne", true);

            // Decrypting with the other flag throws, so the two flags do not share keys.
            Assert.Throws<CryptographicException>(() => Crypter.Decrypt(encrypted, false));
        }

    }
}
