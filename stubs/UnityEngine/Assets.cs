// Stand-in for the Unity engine's assets (Texture2D, AudioClip, TextAsset, AnimationClip), Resources and AssetBundle: blank placeholders for missing art and prefabs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public sealed class Texture2D : Texture
	{
		// A valid 1x1 transparent PNG.
		internal static readonly byte[] BlankPng = Convert.FromHexString(
			"89504E470D0A1A0A0000000D49484452000000010000000108060000001F15C4890000000A49444154789C63000100000500010D0A2DB40000000049454E44AE426082");

		Texture2D() { }
		public byte[] EncodeToPNG() => (byte[])BlankPng.Clone();
	}

	public sealed class AudioClip : Object
	{
		AudioClip() { }
		public float length { get; internal set; }
	}

	public class TextAsset : Object
	{
		public TextAsset() : this("") { }
		public TextAsset(string text) { this.text = text ?? ""; }
		public string text { get; }
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class Resources
	{
		internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!cache.TryGetValue((path, systemTypeInstance), out Object o) || !o)
				cache[(path, systemTypeInstance)] = o = Placeholder(path, systemTypeInstance);
			return o;
		}

		// A placeholder named after the last part of the path: a GameObject asset by default, else an asset of the requested type.
		internal static Object Placeholder(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(Object) || type == typeof(GameObject)) return Placeholders.Asset(name);
			if (typeof(Component).IsAssignableFrom(type)) return Placeholders.Asset(name).GetComponent(type);
			return Placeholders.NewAsset(type, name);
		}

		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}

	public sealed class AssetBundle : Object
	{
		Object main;

		public Object mainAsset => main ??= Placeholders.Asset("mainAsset");
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects && main is not null) main.isDestroyed = true;
			isDestroyed = true;
		}

		// The bytes are not read: the bundle's main asset is a placeholder.
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) =>
			new AssetBundleCreateRequest { assetBundle = new AssetBundle { name = "AssetBundle" } };
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}
}
