using System;

namespace Talrora.Net
{
	/// <summary>
	/// One template table: its file name (without extension) and the IMsgPack class it is parsed into.
	/// </summary>
	public class TemplateInfo
	{
		public string Name { get; private set; }
		public Type Type { get; private set; }

		public TemplateInfo( string name, Type type )
		{
			Name = name;
			Type = type;
		}
	}
}
