using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// SHA1 digest of a string's UTF-8 bytes, as Base64 text.
/// </summary>
public class CryptographySHA1
{
	public static string EncryptStringToString(string text)
	{
		using (SHA1 sha1 = SHA1.Create())
		{
			return Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(text)));
		}
	}
}
