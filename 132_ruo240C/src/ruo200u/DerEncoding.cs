/*
 * Result of Finish: encoded bytes plus the offset used for indefinite-length content.
 */
namespace ruo200u {
	internal sealed class DerEncoding {
		internal byte[] Data;
		internal int IndefiniteOffset = 0;
		public DerEncoding() {
		}
	}
}
