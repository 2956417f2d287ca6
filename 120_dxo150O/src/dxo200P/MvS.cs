/*
 * Holds one string that is never null: setting null stores an empty string, and h resets it to
 * empty.
 */
using System;

namespace dxo200P
{
	sealed class MvS
	{
        public MvS()
        {
        }
		
		public int Y()
		{
			return value.Length;
		}
		
		public int h()
		{
			value = "";
			return 0;
		}
		
		public System.String r()
		{
			return value;
		}

        public int Y(string text)
		{
			value = (text == null) ? "" : text;
			return 0;
		}
		
		private System.String value = "";
	}
}
