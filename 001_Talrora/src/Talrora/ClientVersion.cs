/*
 * Holds the app version numbers that the version check compares with the server's values.
 */
using UnityEngine;

namespace Talrora
{
	public static class ClientVersion
	{
		//現在のバージョン
		public static readonly uint CurrentVersion = 9;
		public static readonly uint iOSVersion = 9;
		public static readonly uint AndroidVersion = 3;
	}
}
