using UnityEngine;
using System;
using System.Security.Cryptography;

/// <summary>
/// ファイルハッシュ生成クラス.
/// </summary>
public class MD5Hash {
	/// <summary>
	/// ファイルハッシュ生成.
	/// </summary>
	/// <returns>The hash.</returns>
	/// <param name="datas">Bytes.</param>
	public static string ComputeHash(byte[] datas)
	{
        MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();
        byte[] hash = md5CryptoServiceProvider.ComputeHash(datas);
        // Example: digest bytes 0A 1B become "0A-1B" from BitConverter and then "0a1b"; a full
        // 16-byte digest yields 32 lower-case hex characters.
        return BitConverter.ToString(hash).ToLower().Replace("-", string.Empty);
	}

	/// <summary>
	/// ファイルハッシュ生成.
	/// </summary>
	/// <returns>The hash.</returns>
	/// <param name="str">String.</param>
	public static string ComputeHash(string str)
	{
		// Encoding.Unicode is UTF-16 little-endian, so "A" is hashed as bytes 41 00 and differs
		// from an MD5 of UTF-8 text. A null string throws.
		return MD5Hash.ComputeHash(System.Text.Encoding.Unicode.GetBytes(str));
	}
}
