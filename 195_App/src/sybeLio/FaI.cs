/*
 * Declares three nested value-type structs inside FaI, each bundling two public fields.
 */
namespace sybeLio {
	internal partial class FaI {
		public struct xU {
			public FaI.zJ L;
			public FaI.zJ N;
		}
		public struct xa {
			public int A;
			public FaI.zg X;
		}
		public struct xx {
			public FaI.Va P;
			public bool A;
		}
	}
}
