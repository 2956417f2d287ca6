/*
 * Groups a version, an algorithm id, an attribute list and a value whose k the constructor sets to
 * 160. Encode and Decode handle these in that fixed order. Tag160Value has no presence check:
 * Decode attempts it whenever the first three succeed and returns the current offset if its X is
 * false.
 */
using System;

namespace Aggregates{
	internal sealed class PkcsBagHeader : Asn1Element{
		internal Asn1Version Version = new Asn1Version ();
		internal Asn1AlgorithmId AlgorithmId = new Asn1AlgorithmId();
		internal Asn1AttributeList AttributeList = new Asn1AttributeList();
		internal Asn1TaggedValue Tag160Value = new Asn1TaggedValue ();

		public PkcsBagHeader () {
			k = 48;
			this.Tag160Value.k = 160;
		}

		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			this.Version.Encode (inner);
			this.AlgorithmId.Encode (inner);
			this.AttributeList.Encode (inner);
			this.Tag160Value.Encode (inner);
			inner.H (k);
			writer.a (inner.nu());
		}
		
		protected internal override int Decode(byte[] data, int offset) {
			offset = this.Version.DecodeInto (data, offset);
			if (!this.Version.X)
				return offset;
			offset = this.AlgorithmId.DecodeInto (data, offset);
			if (!this.AlgorithmId.X)
				return offset;
			offset = this.AttributeList.DecodeInto (data, offset);
			if (!this.AttributeList.X)
				return offset;
			offset = this.Tag160Value.DecodeInto (data, offset);
			if (!this.Tag160Value.X)
				return offset;
			offset = H (data, offset);
			return offset;
		}
	}
}
