using UnityEngine;

/// <summary>
/// Debug trace output, one line per call.
/// </summary>
public static class DebugTraceLine
{
	public static void TraceLine(string message)
	{
		Debug.Log(message);
	}
}
