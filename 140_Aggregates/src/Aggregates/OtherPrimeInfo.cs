/*
 * Encodes and decodes three IntegerElement members in the order Prime, Exponent, CrtCoefficient.
 * Decode stops at the first member whose X is false and returns the offset reached, leaving the
 * later members undecoded. H is applied to the final offset only after all three succeed.
 */
namespace Aggregates{
	/**
		*<pre>
		* OtherPrimeInfo ::= SEQUENCE {
		*     prime INTEGER,
		*     exponent INTEGER,
		*     coefficient INTEGER }
		*</pre>
		*/
	internal sealed class OtherPrimeInfo : Asn1Element{
		internal IntegerElement Prime = new IntegerElement ();  //prime
		internal IntegerElement Exponent = new IntegerElement ();  //exponent
		internal IntegerElement CrtCoefficient = new IntegerElement ();  //coefficient
		public OtherPrimeInfo () {
			k = 48;
		}
		
		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			this.Prime.Encode (inner);
			this.Exponent.Encode (inner);
			this.CrtCoefficient.Encode (inner);
			inner.H (k);
			writer.a (inner.nu());
		}
		
		protected internal override int Decode(byte[] data, int offset) {
			offset = this.Prime.DecodeInto (data, offset);
			if (!this.Prime.X)
				return offset;
			offset = this.Exponent.DecodeInto (data, offset);
			if (!this.Exponent.X)
				return offset;
			offset = this.CrtCoefficient.DecodeInto (data, offset);
			if (!this.CrtCoefficient.X)
				return offset;
			offset = H (data, offset);
			return offset;
		}
	}
}
