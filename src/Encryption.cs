using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace MailRadar
{
	public class Encryption
	{
		private const string password = "<ENCRYPTION_PASSWORD>";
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
			// Generate an MD5 hash based on password
			// The MD5 is used as the key for 3DES
			MD5CryptoServiceProvider md5Hasher=new MD5CryptoServiceProvider();
			byte[] hashedBytes;
			ASCIIEncoding encoder = new ASCIIEncoding();
			hashedBytes=md5Hasher.ComputeHash(encoder.GetBytes(password));
			md5Hasher=null;

			// Create a new TripleDES service provider and set the key and the 
			// mode
			TripleDESCryptoServiceProvider tdesProvider = new TripleDESCryptoServiceProvider();
			tdesProvider.Key=hashedBytes;
			tdesProvider.Mode=CipherMode.ECB;

			// Set up the encryptor and the streams that will be used and 
			// encrypt the data
			byte[] inputBytes=encoder.GetBytes(this.original);

			encrypted=Convert.ToBase64String(tdesProvider.CreateEncryptor().TransformFinalBlock(inputBytes,0,inputBytes.Length));
			return encrypted;
		}

		public string decrypt(string enc, byte[] pwdhash)
		{
			this.encrypted = enc;
			byte[] inputBytes=Convert.FromBase64String(this.encrypted);

			// Create a new TripleDES service provider and set the key and the 
			// mode
			TripleDESCryptoServiceProvider tdesProvider = new TripleDESCryptoServiceProvider();
			tdesProvider.Key=pwdhash;
			tdesProvider.Mode=CipherMode.ECB;

			// Set up the decryptor and decrypt the data
			ASCIIEncoding encoder = new ASCIIEncoding();
			this.decrypted=encoder.GetString(tdesProvider.CreateDecryptor().TransformFinalBlock(inputBytes, 0, inputBytes.Length));

			tdesProvider=null;
			
			return decrypted;
		}

		public Encryption(string Original)
		{
			this.original = Original;
		}

		public Encryption()
		{
		}
	}
}
