// Stand-in for the middleware's MeldavelMC.Unity helpers: MCSystem (caches folder under the engine host's data folder, unix time, server time gap) and ListHelper (stack/queue calls on a List).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace MeldavelMC.Unity
{
	public static class MCSystem
	{
		public static DateTime UnixEpoch { get; } = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		// Server time minus device time in seconds; the code sets it after login / the server-time request.
		public static long ServerTimeGap { get; set; }

		// <data folder>/Caches, created on first use.
		public static string CachesDirectoryPath
		{
			get
			{
				var path = Path.Combine(EngineHost.DataFolder, "Caches");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static ulong GetUnixTimeFrom(DateTime time)
		{
			return (ulong)(time.ToUniversalTime() - UnixEpoch).TotalSeconds;
		}

		public static ulong GetUnixTimeNow()
		{
			return GetUnixTimeFrom(DateTime.UtcNow);
		}

		public static uint GetUnixTimeServerTime()
		{
			return (uint)((long)GetUnixTimeNow() + ServerTimeGap);
		}
	}

	// Push/Pop use the end of the list (stack); Enqueue adds at the end, Dequeue takes the front. Pop/Dequeue on an empty list give default.
	public static class ListHelper
	{
		public static void Push<T>(List<T> list, T item)
		{
			list.Add(item);
		}

		public static T Pop<T>(List<T> list)
		{
			if (list.Count == 0) return default(T);
			var item = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			return item;
		}

		public static void Enqueue<T>(this List<T> list, T item)
		{
			list.Add(item);
		}

		public static T Dequeue<T>(this List<T> list)
		{
			if (list.Count == 0) return default(T);
			var item = list[0];
			list.RemoveAt(0);
			return item;
		}
	}
}
