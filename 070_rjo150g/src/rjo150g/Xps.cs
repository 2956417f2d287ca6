/*
 * Declares twelve short flags, each a distinct single bit from 0x0001 to 0x0800, so they can be
 * combined with bitwise OR and tested with AND. Each instance also creates eight yml lists.
 */
namespace rjo150g
{
	internal class Xps
	{
		private yml _list1 = new yml();
		private yml _list2 = new yml();
		private yml _list3 = new yml();
		private yml _list4 = new yml();
		private yml _list5 = new yml();
		private yml _list6 = new yml();
		private yml _list7 = new yml();
		private yml _list8 = new yml();

		public Xps()
		{
		}

		public static short b = 0x0001;

		public static short U = 0x0002;

		public static short n = 0x0004;

		public static short S = 0x0008;

		public static short V = 0x0010;

		public static short D = 0x0020;

		public static short g = 0x0040;

		public static short A = 0x0080;

		public static short E = 0x0100;

		public static short o = 0x0200;

		public static short H = 0x0400;

		public static short f = 0x0800;
	}
}
