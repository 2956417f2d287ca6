using System;

namespace fpp240k {
	internal sealed class NZT : MessageType {

		NZT(String s) : base(s) {
		}

		NZT(byte c) : base(c) {
		}

		public override String ToString() {
			String s = MessageType.H[1][f()];
			return s;
		}

		public static NZT T = new NZT("E");
		public static NZT x = new NZT("R");
		public static NZT i = new NZT("S");
		public static NZT E = new NZT("K");
		public static NZT Y = new NZT("n");
		public static NZT g = new NZT("N");
		public static NZT u = new NZT("I");
		public static NZT m = new NZT("t");
		public static NZT H = new NZT("T");
		public static NZT k = new NZT("D");
		public static NZT F = new NZT("C");
		public static NZT Q = new NZT("Z");
		public static NZT W = new NZT("1");
		public static NZT p = new NZT("2");
		public static NZT V = new NZT("3");
		public static NZT l = new NZT("s");
		public static NZT O = new NZT("G");
		public static NZT C = new NZT("z");
		/// <summary>
		/// Stands for SSL negotiation at code 1, a value no letter message uses.
		/// </summary>
		public static NZT r = new NZT((byte)1);
	}
}
