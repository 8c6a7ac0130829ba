// Replacement for the MsgPack library's BoxingPacker (boxed object graphs <-> MessagePack bytes), built on the MessagePack package's reader/writer.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using MessagePack;

namespace MsgPack
{
	// Unpack: array -> object[], map -> Dictionary<object,object>, str and bin -> byte[], nil -> null,
	// integers -> int when they fit, else long (or ulong above long.MaxValue), float32 -> float, float64 -> double.
	public class BoxingPacker
	{
		public byte[] Pack(object o)
		{
			var buffer = new ArrayBufferWriter<byte>();
			var writer = new MessagePackWriter(buffer);
			Write(ref writer, o);
			writer.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		public object Unpack(byte[] buf)
		{
			var reader = new MessagePackReader(new ReadOnlyMemory<byte>(buf));
			return Read(ref reader);
		}

		static void Write(ref MessagePackWriter w, object o)
		{
			switch (o)
			{
				case null: w.WriteNil(); break;
				case string s: w.Write(s); break;
				case byte[] b: w.Write(b); break;
				case bool v: w.Write(v); break;
				case int v: w.Write(v); break;
				case uint v: w.Write(v); break;
				case short v: w.Write(v); break;
				case ushort v: w.Write(v); break;
				case long v: w.Write(v); break;
				case ulong v: w.Write(v); break;
				case byte v: w.Write(v); break;
				case sbyte v: w.Write(v); break;
				case char v: w.Write((ushort)v); break;
				case float v: w.Write(v); break;
				case double v: w.Write(v); break;
				case Enum e: w.Write(Convert.ToInt64(e)); break;
				case IDictionary d:
					w.WriteMapHeader(d.Count);
					foreach (DictionaryEntry e in d) { Write(ref w, e.Key); Write(ref w, e.Value); }
					break;
				case IList l:
					w.WriteArrayHeader(l.Count);
					foreach (var e in l) Write(ref w, e);
					break;
				default: throw new ArgumentException("BoxingPacker cannot pack " + o.GetType());
			}
		}

		static object Read(ref MessagePackReader r)
		{
			switch (r.NextMessagePackType)
			{
				case MessagePackType.Nil: r.ReadNil(); return null;
				case MessagePackType.Boolean: return r.ReadBoolean();
				case MessagePackType.Integer:
					if (r.NextCode == MessagePackCode.UInt64)
					{
						ulong u = r.ReadUInt64();
						if (u <= int.MaxValue) return (int)u;
						if (u <= long.MaxValue) return (long)u;
						return u;
					}
					long n = r.ReadInt64();
					if (n >= int.MinValue && n <= int.MaxValue) return (int)n;
					return n;
				case MessagePackType.Float:
					if (r.NextCode == MessagePackCode.Float32) return r.ReadSingle();
					return r.ReadDouble();
				case MessagePackType.String: return r.ReadStringSequence().Value.ToArray();
				case MessagePackType.Binary: return r.ReadBytes().Value.ToArray();
				case MessagePackType.Array:
				{
					var a = new object[r.ReadArrayHeader()];
					for (int i = 0; i < a.Length; i++) a[i] = Read(ref r);
					return a;
				}
				case MessagePackType.Map:
				{
					int count = r.ReadMapHeader();
					var m = new Dictionary<object, object>(count);
					for (int i = 0; i < count; i++) { var k = Read(ref r); m[k] = Read(ref r); }
					return m;
				}
				default:
				{
					var ext = r.ReadExtensionFormat();
					return ext.Data.ToArray();
				}
			}
		}
	}
}
