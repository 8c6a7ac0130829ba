using System;

namespace Talrora.Net
{
	/// <summary>
	/// No caller reads the picture book's entries, so only the class code is kept.
	/// </summary>
	public class roc_picture_book_list : IMsgPack
	{
		public int class_code;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
		}

		public void Init()
		{
		}
	}
}
