using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// DES (CBC, PKCS7) for save text: UTF8 text in, base-64 text out. Key and IV are both the first
/// 8 ASCII bytes of the password, padded with zero bytes.
/// </summary>
public static class DESEncryption
{
	public static string Encrypt(string a_sText, string a_sPassword)
	{
		using (DES oDES = CreateDES(a_sPassword))
		using (ICryptoTransform oEncryptor = oDES.CreateEncryptor())
		{
			byte[] byteText = Encoding.UTF8.GetBytes(a_sText);
			return Convert.ToBase64String(oEncryptor.TransformFinalBlock(byteText, 0, byteText.Length));
		}
	}

	public static bool TryDecrypt(string a_sText, string a_sPassword, out string a_sResult)
	{
		a_sResult = string.Empty;
		if (a_sText == null)
		{
			return false;
		}

		try
		{
			byte[] byteCipher = Convert.FromBase64String(a_sText);
			using (DES oDES = CreateDES(a_sPassword))
			using (ICryptoTransform oDecryptor = oDES.CreateDecryptor())
			{
				a_sResult = Encoding.UTF8.GetString(oDecryptor.TransformFinalBlock(byteCipher, 0, byteCipher.Length));
			}
			return true;
		}
		catch (FormatException)
		{
			return false;
		}
		catch (CryptographicException)
		{
			return false;
		}
	}

	static DES CreateDES(string a_sPassword)
	{
		byte[] byteKey = new byte[8];
		byte[] bytePassword = Encoding.ASCII.GetBytes(a_sPassword);
		Array.Copy(bytePassword, byteKey, Math.Min(bytePassword.Length, byteKey.Length));

		DES oDES = DES.Create();
		oDES.Mode = CipherMode.CBC;
		oDES.Padding = PaddingMode.PKCS7;
		oDES.Key = byteKey;
		oDES.IV = byteKey;
		return oDES;
	}
}
