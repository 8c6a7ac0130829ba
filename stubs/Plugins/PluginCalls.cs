// Record of what the SDK stand-ins in this folder were asked (no SDK behind them); each call is also reported to EngineHost.Trace.
using System.Collections.Generic;
using UnityEngine;

public static class PluginCalls
{
	// One entry per call, e.g. "Line.SendText(hello)".
	public static readonly List<string> Calls = new List<string>();

	internal static void Record(string call, params object[] args)
	{
		var entry = call + "(" + string.Join(", ", args) + ")";
		lock (Calls) Calls.Add(entry);
		EngineHost.Note("plugin " + entry);
	}
}
