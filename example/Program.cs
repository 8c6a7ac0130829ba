// The start: runs the program from Scene_Boot against the game-server stand-in (TALRORA_SERVER).
// Arguments: taps, each "scene/target/handler" or "scene/target/handler=value" (see README.md).
using System;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (Array.Exists(args, a => a.Split('/', 3).Length < 3))
			{
				Console.WriteLine("usage: Example [scene/target/handler[=value] ...]   (see README.md)");
				return 1;
			}
			Host.Start();
			foreach (string arg in args)
			{
				string[] part = arg.Split('/', 3);
				string[] handler = part[2].Split('=', 2);
				if (!Host.Tap(part[0], part[1], handler[0], handler.Length > 1 ? handler[1] : null)) return 1;
			}
			string last = args.Length > 0 ? null : "Scene_Title";
			if (last != null) Host.RunUntilScene(last);
			EngineHost.RunFrames(300);
			Console.WriteLine("stopped in " + Application.loadedLevelName);
			return 0;
		}
	}
}
