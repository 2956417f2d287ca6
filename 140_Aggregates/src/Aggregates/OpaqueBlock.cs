/*
 * Decode sets X and advances the offset by f without reading any of the bytes it passes over.
 */
namespace Aggregates{
	/**
		* encapsulates an Octet string
		*/
	internal sealed class OpaqueBlock : Asn1Element{
		public OpaqueBlock(){
			k = 4;
		}

		protected internal override int Decode(byte[] data, int offset) {
			this.X = true;
			offset = offset + this.f;
			return offset;
		}
	}
}
