/*
 * Pairs a PkcsBagHeader with a bag OID and a bit-string member, encoded in that order into a
 * nested writer. Decode reads the three in the same order. It returns the offset reached at the
 * first member whose X is false, and applies H only after all succeed.
 */
namespace Aggregates{
	internal sealed class PkcsBagEntry : Asn1Element{
		internal PkcsBagHeader Header = new PkcsBagHeader ();
		internal Asn1ObjectId BagOid = new Asn1ObjectId ();
		internal BitStringElement Attributes = new BitStringElement ();
		public PkcsBagEntry () {
			k = 48;
		}
		
		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			this.Header.Encode (inner);
			this.BagOid.Encode (inner);
			this.Attributes.Encode (inner);
			inner.H (k);
			writer.a (inner.nu());
		}
		
		protected internal override int Decode(byte[] data, int offset) {
			offset = this.Header.DecodeInto (data, offset);
			if (!this.Header.X)
				return offset;
			offset = this.BagOid.DecodeInto (data, offset);
			if (!this.BagOid.X)
				return offset;
			offset = this.Attributes.DecodeInto (data, offset);
			if (!this.Attributes.X)
				return offset;
			offset = H (data, offset);
			return offset;
		}
	}
}
