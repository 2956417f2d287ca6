using System;

namespace fpp240k {
	internal class NZs : MessageType {

		NZs(String s) : base(s) {
		}

		protected internal NZs(byte c) : base(c) {
		}

		public override String ToString() {
			String s = H[0][f()];
			return s;
		}

		public static NZs r = new NZs("0");
		/// <summary>
		/// Several messages share code 0; StartUp, SSLHandshake and CancelRequest compare equal,
		/// and only ToString tells them apart.
		/// </summary>
		public static NZs Y = new NZs((byte)0);
		public static NZs n = new NZs("Q");
		public static NZs B = new NZs("P");
		public static NZs v = new NZs("p");
		/// <summary>
		/// A subclass so ToString gives its own name instead of the StartUp entry at code 0.
		/// </summary>
		public static NZs L = new Jt();
		public static NZs F = new NZs("S");
		public static NZs s = new NZs("H");
		public static NZs K = new NZs("B");
		public static NZs g = new NZs("D");
		public static NZs U = new NZs("E");
		public static NZs m = new NZs("C");
		public static NZs p = new NZs("d");
		public static NZs D = new NZs("c");
		public static NZs o = new NZs("f");
		public static NZs C = new NZs("X");

		// Indicator of the "AzureADTokenResponse" message.
		public static NZs E = new NZs("i");

		sealed class Jt : NZs {

			public Jt() : base((byte)0) {
			}

			public override string ToString() {
				String s = "(->) SSLHandshake";
				return s;
			}
		}

		public static NZs h = new Jb();

		sealed class Jb : NZs {

			public Jb() : base((byte)0) {
			}

			public override String ToString() {
				String s = "(->) CancelRequest";
				return s;
			}
		}
	}
}
