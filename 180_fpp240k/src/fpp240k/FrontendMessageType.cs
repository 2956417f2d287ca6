using System;

namespace fpp240k {
	internal class FrontendMessageType : MessageType {

		FrontendMessageType(String s) : base(s) {
		}

		protected internal FrontendMessageType(byte c) : base(c) {
		}

		public override String ToString() {
			return H[0][f()];
		}

		public static FrontendMessageType r = new FrontendMessageType("0");
		/// <summary>
		/// Several messages share code 0; StartUp, SSLHandshake and CancelRequest compare equal,
		/// and only ToString tells them apart.
		/// </summary>
		public static FrontendMessageType Y = new FrontendMessageType(0);
		public static FrontendMessageType n = new FrontendMessageType("Q");
		public static FrontendMessageType B = new FrontendMessageType("P");
		public static FrontendMessageType v = new FrontendMessageType("p");
		/// <summary>
		/// A subclass so ToString gives its own name instead of the StartUp entry at code 0.
		/// </summary>
		public static FrontendMessageType L = new SslHandshakeType();
		public static FrontendMessageType F = new FrontendMessageType("S");
		public static FrontendMessageType s = new FrontendMessageType("H");
		public static FrontendMessageType K = new FrontendMessageType("B");
		public static FrontendMessageType g = new FrontendMessageType("D");
		public static FrontendMessageType U = new FrontendMessageType("E");
		public static FrontendMessageType m = new FrontendMessageType("C");
		public static FrontendMessageType p = new FrontendMessageType("d");
		public static FrontendMessageType D = new FrontendMessageType("c");
		public static FrontendMessageType o = new FrontendMessageType("f");
		public static FrontendMessageType C = new FrontendMessageType("X");

		// Indicator of the "AzureADTokenResponse" message.
		public static FrontendMessageType E = new FrontendMessageType("i");

		sealed class SslHandshakeType : FrontendMessageType {

			public SslHandshakeType() : base(0) {
			}

			public override string ToString() {
				return "(->) SSLHandshake";
			}
		}

		public static FrontendMessageType h = new CancelRequestType();

		sealed class CancelRequestType : FrontendMessageType {

			public CancelRequestType() : base(0) {
			}

			public override String ToString() {
				return "(->) CancelRequest";
			}
		}
	}
}
