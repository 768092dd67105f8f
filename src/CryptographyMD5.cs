using System.Security.Cryptography;
using System.Text;

/// <summary>
/// MD5 digest of a string's UTF-8 bytes.
/// </summary>
public class CryptographyMD5
{
	public static byte[] EncryptStringToByte(string text)
	{
		using (MD5 md5 = MD5.Create())
		{
			return md5.ComputeHash(Encoding.UTF8.GetBytes(text));
		}
	}
}
