using System;
using System.Security.Cryptography;
using System.Text;

namespace Worm.Tools {
	/// <summary>AES encryption of texts stored in the database, with a key made from a passphrase; the random IV leads the cipher text.</summary>
	public class AesCrypto {
		private const string DefaultPassphrase = "Worm.Tools.AesCrypto";
		private readonly byte[] _key;

		public AesCrypto() : this(DefaultPassphrase) { }

		public AesCrypto(string passphrase) {
			_key = SHA256.HashData(Encoding.UTF8.GetBytes(passphrase));
		}

		public string EncryptToBase64String(string text) {
			if (text == null)
				return null;
			using (Aes aes = Aes.Create()) {
				aes.Key = _key;
				aes.GenerateIV();
				byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
				var data = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(data, 0);
				cipher.CopyTo(data, aes.IV.Length);
				return Convert.ToBase64String(data);
			}
		}

		/// <summary>The text, or null for an empty input.</summary>
		public string DecryptBase64String(string base64) {
			if (string.IsNullOrEmpty(base64))
				return null;
			byte[] data = Convert.FromBase64String(base64);
			using (Aes aes = Aes.Create()) {
				aes.Key = _key;
				int ivLength = aes.BlockSize / 8;
				return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(ivLength), data.AsSpan(0, ivLength)));
			}
		}
	}
}
