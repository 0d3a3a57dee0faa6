using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ClientCenter
{
    // AES-256-CBC with a random IV and an HMAC-SHA256 tag over IV and cipher text (encrypt-then-MAC).
    public static class Crypter
    {
        /// <summary>
        /// IvSize is one AES block; TagSize is the length of an HMAC-SHA256 output.
        /// </summary>
        private const int IvSize = 16, TagSize = 32;
        /// <summary>
        /// Serves as both password and salt for the settings keys, so without machine binding every
        /// install derives the same keys.
        /// </summary>
        private const string SettingsPassword = "ClientCenter.Settings";

        // Two 32-byte keys (AES, HMAC) derived from the password by PBKDF2-SHA256, salted by the hash of salt.
        public static byte[][] GetKeys(string password, string salt)
        {
            // Hashing the salt gives PBKDF2 a 32-byte salt whatever the salt's length.
            var bytes = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password),
                SHA256.HashData(Encoding.UTF8.GetBytes(salt)), 100000, HashAlgorithmName.SHA256, 64);
            // Bytes 0 to 31 form the AES key and bytes 32 to 63 the HMAC key.
            return new[] { bytes[..32], bytes[32..] };
        }

        /// <summary>
        /// Output is IV (16) | cipher text | tag (32). The input is read from its current position,
        /// and the returned stream starts at 0.
        /// </summary>
        public static Stream EncryptStream(Stream input, byte[][] keys)
        {
            var plain = ReadAll(input);
            using (var aes = Aes.Create())
            {
                aes.Key = keys[0];
                var iv = RandomNumberGenerator.GetBytes(IvSize);
                var data = Join(iv, aes.EncryptCbc(plain, iv));
                return new MemoryStream(Join(data, HMACSHA256.HashData(keys[1], data)));
            }
        }

        public static Stream DecryptStream(Stream input, byte[][] keys)
        {
            var data = ReadAll(input);
            // At least 64 bytes: the IV, one padded AES block (16) and the tag.
            if (data.Length < IvSize + 16 + TagSize)
                throw new CryptographicException("Za krótkie dane zaszyfrowane.");
            var body = data[..^TagSize];
            // The tag is compared in constant time before any decryption, so altered data or a
            // wrong key fails here.
            if (!CryptographicOperations.FixedTimeEquals(HMACSHA256.HashData(keys[1], body), data[^TagSize..]))
                throw new CryptographicException("Dane zaszyfrowane są uszkodzone albo klucz jest inny.");
            using (var aes = Aes.Create())
            {
                aes.Key = keys[0];
                return new MemoryStream(aes.DecryptCbc(body[IvSize..], body[..IvSize]));
            }
        }

        public static void CopyStream(Stream input, Stream output, long bufferSize)
        {
            var buffer = new byte[bufferSize];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                output.Write(buffer, 0, read);
        }

        // machineBound: only this computer (by its name) can decrypt the text again.
        public static string Encrypt(string text, bool machineBound)
        {
            // Null and empty pass through unchanged, and Decrypt does the same.
            if (string.IsNullOrEmpty(text)) return text;
            using (var encrypted = EncryptStream(new MemoryStream(Encoding.UTF8.GetBytes(text)), SettingsKeys(machineBound)))
                return Convert.ToBase64String(ReadAll(encrypted));
        }

        public static string Decrypt(string text, bool machineBound)
        {
            if (string.IsNullOrEmpty(text)) return text;
            using (var decrypted = DecryptStream(new MemoryStream(Convert.FromBase64String(text)), SettingsKeys(machineBound)))
                return Encoding.UTF8.GetString(ReadAll(decrypted));
        }

        // Digits only: drops separators and a country prefix such as "PL".
        public static string CleanVatRegNo(string vatRegNo)
        {
            var digits = new StringBuilder();
            // Null gives an empty string.
            foreach (var c in vatRegNo ?? "")
                if (c >= '0' && c <= '9') digits.Append(c);
            return digits.ToString();
        }

        private static byte[][] SettingsKeys(bool machineBound)
        {
            // With machineBound the machine name joins the password, so renaming the computer
            // makes earlier text undecryptable.
            return GetKeys(machineBound ? SettingsPassword + "/" + Environment.MachineName : SettingsPassword, SettingsPassword);
        }

        private static byte[] ReadAll(Stream input)
        {
            using (var buffer = new MemoryStream())
            {
                input.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private static byte[] Join(byte[] first, byte[] second)
        {
            var result = new byte[first.Length + second.Length];
            first.CopyTo(result, 0);
            second.CopyTo(result, first.Length);
            return result;
        }
    }
}
