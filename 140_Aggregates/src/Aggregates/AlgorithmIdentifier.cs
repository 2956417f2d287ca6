/*
 * Encodes and decodes an object identifier followed by an octet-string parameter. Encode writes
 * both into a nested Asn1Writer and then appends that writer's bytes to the caller's writer.
 * Decode reads the two members in the same order.
 */
namespace Aggregates{
	internal sealed class AlgorithmIdentifier : Asn1Element{
		internal Asn1ObjectId Algorithm = new Asn1ObjectId ();
		internal OctetStringElement Parameters = new OctetStringElement ();

		public AlgorithmIdentifier () {
			k = 48;
		}

		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			this.Algorithm.Encode (inner);
			this.Parameters.Encode (inner);
			inner.H (k);
			writer.a (inner.nu());
		}

		protected internal override int Decode(byte[] data, int offset) {
			offset = this.Algorithm.DecodeInto (data, offset);
			offset = this.Parameters.DecodeInto (data, offset);
			offset = H (data, offset);
			int result = offset;
			return result;
		}
	}
}
