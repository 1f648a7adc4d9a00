// Stands in for InnovativeSolutions.Encryption: AES text encryption, key derived from the key string, Base64 text.
using System;
using System.Security.Cryptography;
using System.Text;

namespace InnovativeSolutions.Encryption
{
	public class Encrypt
	{
		private readonly byte[] key;
		private readonly byte[] iv;

		public Encrypt(string key)
		{
			byte[] secret = Encoding.UTF8.GetBytes(key);
			using (SHA256 sha = SHA256.Create())
			using (MD5 md5 = MD5.Create())
			{
				this.key = sha.ComputeHash(secret);
				this.iv = md5.ComputeHash(secret);
			}
		}

		public string EncryptText(string text, CipherMode mode)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			using (Aes aes = this.Create(mode))
			using (ICryptoTransform t = aes.CreateEncryptor())
			{
				return Convert.ToBase64String(t.TransformFinalBlock(data, 0, data.Length));
			}
		}

		public string DecryptText(string text, CipherMode mode)
		{
			byte[] data = Convert.FromBase64String(text);
			using (Aes aes = this.Create(mode))
			using (ICryptoTransform t = aes.CreateDecryptor())
			{
				return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 0, data.Length));
			}
		}

		private Aes Create(CipherMode mode)
		{
			Aes aes = Aes.Create();
			aes.Mode = mode;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = this.key;
			aes.IV = this.iv;
			return aes;
		}
	}
}
