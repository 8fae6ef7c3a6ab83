using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES encryption of the save file and the remote settings. The key is derived from the shared
/// secret; the output is one line of Base64 holding the IV and the cipher text.
/// </summary>
public static class SimpleAES
{
	private static readonly byte[] Salt = Encoding.ASCII.GetBytes("TowerClimbSalt01");

	private static byte[] DeriveKey(string sharedSecret)
	{
		return Rfc2898DeriveBytes.Pbkdf2(sharedSecret, Salt, 1000, HashAlgorithmName.SHA256, 32);
	}

	public static string EncryptStringAES(string plainText, string sharedSecret)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = DeriveKey(sharedSecret);
			aes.GenerateIV();
			using (MemoryStream ms = new MemoryStream())
			{
				ms.Write(aes.IV, 0, aes.IV.Length);
				byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
				ms.Write(cipher, 0, cipher.Length);
				return Convert.ToBase64String(ms.ToArray());
			}
		}
	}

	/// <summary>
	/// Throws when the text is not Base64 or was not encrypted with the same secret.
	/// </summary>
	public static string DecryptStringAES(string cipherText, string sharedSecret)
	{
		byte[] data = Convert.FromBase64String(cipherText.Trim());
		using (Aes aes = Aes.Create())
		{
			aes.Key = DeriveKey(sharedSecret);
			byte[] iv = new byte[16];
			Array.Copy(data, iv, 16);
			return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), iv));
		}
	}
}
