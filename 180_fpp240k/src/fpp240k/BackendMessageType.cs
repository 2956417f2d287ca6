using System;

namespace fpp240k {
	internal sealed class BackendMessageType : MessageType {

		BackendMessageType(String s) : base(s) {
		}

		BackendMessageType(byte c) : base(c) {
		}

		public override String ToString() {
			return MessageType.H[1][f()];
		}

		public static BackendMessageType T = new BackendMessageType("E");
		public static BackendMessageType x = new BackendMessageType("R");
		public static BackendMessageType i = new BackendMessageType("S");
		public static BackendMessageType E = new BackendMessageType("K");
		public static BackendMessageType Y = new BackendMessageType("n");
		public static BackendMessageType g = new BackendMessageType("N");
		public static BackendMessageType u = new BackendMessageType("I");
		public static BackendMessageType m = new BackendMessageType("t");
		public static BackendMessageType H = new BackendMessageType("T");
		public static BackendMessageType k = new BackendMessageType("D");
		public static BackendMessageType F = new BackendMessageType("C");
		public static BackendMessageType Q = new BackendMessageType("Z");
		public static BackendMessageType W = new BackendMessageType("1");
		public static BackendMessageType p = new BackendMessageType("2");
		public static BackendMessageType V = new BackendMessageType("3");
		public static BackendMessageType l = new BackendMessageType("s");
		public static BackendMessageType O = new BackendMessageType("G");
		public static BackendMessageType C = new BackendMessageType("z");
		/// <summary>
		/// Stands for SSL negotiation at code 1, a value no letter message uses.
		/// </summary>
		public static BackendMessageType r = new BackendMessageType(1);
	}
}
