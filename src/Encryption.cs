/*
 * Encrypts and decrypts strings with 256-bit AES in CBC mode, using a key derived from a fixed
 * built-in password. encrypt reads Original and returns base64 of the 16-byte salt, then the
 * 16-byte IV, then the cipher text. decrypt splits the same layout back apart. Each call also
 * leaves its input and output in the instance fields. Text encrypted here decrypts only with this
 * class, since the password is fixed in the code.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace MailRadar
{
	public class Encryption
	{
		private const string password = "<ENCRYPTION_PASSWORD>";
		private const int SaltSize = 16;
		/// <summary>
		/// 16 bytes is the AES block size, which CBC requires for the IV.
		/// </summary>
		private const int IVSize = 16;
		private string original;
		private string encrypted;
		private string decrypted;

		public string Original
		{
			get {return original;}
			set {original = value;}
		}
		// Properties
		public string Encrypted
		{
			get {return encrypted;}
			set {encrypted = value;}
		}

		public string encrypt()
		{
			// A key derived from a hash of the password with a new random salt (PBKDF2), and AES
			// in CBC mode with a new random IV; the salt and the IV are kept before the cipher text,
			// so the same value never encrypts the same way twice
			byte[] salt = new byte[SaltSize];
			new RNGCryptoServiceProvider().GetBytes(salt);

			AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider();
			// The password's SHA-256 hash and the salt go through PBKDF2 to produce a 32-byte key.
			aesProvider.Key = Key(PasswordHash(), salt);
			aesProvider.Mode = CipherMode.CBC;
			aesProvider.GenerateIV();

			// Set up the encryptor and encrypt the data; UTF-8 keeps every character
			byte[] inputBytes = new UTF8Encoding().GetBytes(this.original);
			// With the default PKCS7 padding the cipher text is rounded up to whole 16-byte
			// blocks. A 5-byte password gives 16 bytes, 48 bytes in all, and 64 base64 characters.
			byte[] cipherBytes = aesProvider.CreateEncryptor().TransformFinalBlock(inputBytes, 0, inputBytes.Length);

			byte[] outputBytes = new byte[SaltSize + IVSize + cipherBytes.Length];
			salt.CopyTo(outputBytes, 0);
			aesProvider.IV.CopyTo(outputBytes, SaltSize);
			cipherBytes.CopyTo(outputBytes, SaltSize + IVSize);
			encrypted = Convert.ToBase64String(outputBytes);
			return encrypted;
		}

		public string decrypt(string enc, byte[] pwdhash)
		{
			this.encrypted = enc;
			// Malformed base64 throws FormatException, and fewer than 32 decoded bytes makes the
			// copies below throw. A wrong key or altered data usually fails the padding check with
			// CryptographicException.
			byte[] inputBytes=Convert.FromBase64String(this.encrypted);

			// The salt and the IV that encrypt kept before the cipher text
			byte[] salt = new byte[SaltSize];
			byte[] iv = new byte[IVSize];
			Array.Copy(inputBytes, 0, salt, 0, SaltSize);
			Array.Copy(inputBytes, SaltSize, iv, 0, IVSize);

			AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider();
			aesProvider.Key = Key(pwdhash, salt);
			aesProvider.Mode = CipherMode.CBC;
			aesProvider.IV = iv;

			// Set up the decryptor and decrypt the data
			this.decrypted = new UTF8Encoding().GetString(aesProvider.CreateDecryptor().TransformFinalBlock(inputBytes, SaltSize + IVSize, inputBytes.Length - SaltSize - IVSize));

			aesProvider = null;
			
			return decrypted;
		}

		// Decrypts what encrypt gave, with the same password
		public string decrypt(string enc)
		{
			// Uses the same hash as encrypt, so this is the counterpart of encrypt.
			return decrypt(enc, PasswordHash());
		}

		private static byte[] PasswordHash()
		{
			return new SHA256Managed().ComputeHash(new UTF8Encoding().GetBytes(password));
		}

		// The AES key for a password hash and a salt
		private static byte[] Key(byte[] pwdhash, byte[] salt)
		{
			// This Rfc2898DeriveBytes constructor runs PBKDF2 with HMAC-SHA1 for 10000 iterations.
			return new Rfc2898DeriveBytes(pwdhash, salt, 10000).GetBytes(32);
		}

		public Encryption(string Original)
		{
			// A null Original makes encrypt throw when it encodes the text. Account.Password
			// avoids this by not encrypting null.
			this.original = Original;
		}

		public Encryption()
		{
		}
	}
}
