/*
 * Typed-value packet using tag 12, readable and writable only as bytes.
 */
namespace QueryRewriting
{
	internal sealed class TrustPacket : TypedValuePacket {
		/**
		* Initialize 
		*/
		public TrustPacket() {
			Initialize(12, VALUE_BYTES);
		}
	}
}
