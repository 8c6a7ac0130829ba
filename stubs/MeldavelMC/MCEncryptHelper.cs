// Stand-in for the middleware's crypto helpers (MeldavelMC.Unity.IO.MCEncryptHelper: Triple DES; DesCrypt: DES), doing real ciphers from System.Security.Cryptography.
using System;
using System.Security.Cryptography;
using System.Text;

namespace MeldavelMC.Unity.IO
{
	// Key rule (one fixed way, shared with the game-server stand-in): the key bytes (for a string key, its UTF-8 bytes)
	// are zero-padded or truncated to 24 bytes (Triple DES) or 8 bytes (DES); CBC mode, IV = 8 zero bytes,
	// PKCS7 padding on encrypt. Decrypt removes a valid PKCS7 pad and otherwise returns the raw blocks.
	// .NET refuses weak keys (e.g. a Triple DES key of 8 bytes or fewer, whose last two thirds are equal).
	public static class MCEncryptHelper
	{
		public static byte[] EncryptData(string key, byte[] data)
		{
			using (var tdes = TripleDES.Create())
			{
				tdes.Key = CryptKey.Fit(Encoding.UTF8.GetBytes(key), 24);
				return tdes.EncryptCbc(data, new byte[8], PaddingMode.PKCS7);
			}
		}

		public static byte[] DecryptData(string key, byte[] data)
		{
			using (var tdes = TripleDES.Create())
			{
				tdes.Key = CryptKey.Fit(Encoding.UTF8.GetBytes(key), 24);
				return CryptKey.Unpad(tdes.DecryptCbc(data, new byte[8], PaddingMode.None));
			}
		}
	}

	static class CryptKey
	{
		public static byte[] Fit(byte[] key, int length)
		{
			var k = new byte[length];
			Array.Copy(key, k, Math.Min(length, key.Length));
			return k;
		}

		public static byte[] Unpad(byte[] plain)
		{
			int n = plain.Length > 0 ? plain[plain.Length - 1] : 0;
			if (n < 1 || n > 8 || n > plain.Length) return plain;
			for (int i = plain.Length - n; i < plain.Length; i++)
				if (plain[i] != n) return plain;
			return plain.AsSpan(0, plain.Length - n).ToArray();
		}
	}
}

public static class DesCrypt
{
	public static byte[] Encrypt(byte[] key, byte[] data)
	{
		using (var des = DES.Create())
		{
			des.Key = MeldavelMC.Unity.IO.CryptKey.Fit(key, 8);
			return des.EncryptCbc(data, new byte[8], PaddingMode.PKCS7);
		}
	}

	public static byte[] Decrypt(byte[] key, byte[] data)
	{
		using (var des = DES.Create())
		{
			des.Key = MeldavelMC.Unity.IO.CryptKey.Fit(key, 8);
			return MeldavelMC.Unity.IO.CryptKey.Unpad(des.DecryptCbc(data, new byte[8], PaddingMode.None));
		}
	}
}
