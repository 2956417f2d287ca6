/*
 * Holds an integer followed by two optional integers marked with 128 and 129. Decode reads each of
 * them only when B and c at the current offset give 2, 128 or 129. It creates the optional members
 * when needed, so absent ones stay null. Encode writes IntegerValue and then whichever optional
 * members are non-null.
 */
namespace Aggregates{
	internal sealed class OptionalTaggedPair : Asn1Element{
		internal IntegerElement Tag128Value;
		internal IntegerElement Tag129Value;
		internal IntegerElement IntegerValue = new IntegerElement ();

		public OptionalTaggedPair () {
			k = 48;
		}

		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			this.IntegerValue.Encode (inner);
			if (this.Tag128Value != null) {
				// F is called with the same values Decode uses, so optional members assigned from
				// outside are treated the same way before encoding.
				this.Tag128Value.F (128);
				this.Tag128Value.Encode (inner);
			}
			if (this.Tag129Value != null) {
				this.Tag129Value.F (129);
				this.Tag129Value.Encode (inner);
			}
			inner.H (k);
			writer.a (inner.nu());
		}

		protected internal override int Decode(byte[] data, int offset) {
			if (B (data, offset) && c (data, offset) == 2) {
				offset = this.IntegerValue.DecodeInto (data, offset);
			}
			if (B (data, offset) && c (data, offset) == 128) {
				this.Tag128Value = new IntegerElement ();
				this.Tag128Value.F (128);
				offset = this.Tag128Value.DecodeInto (data, offset);
			}
			if (B (data, offset) && c (data, offset) == 129) {
				this.Tag129Value = new IntegerElement ();
				this.Tag129Value.F (129);
				offset = this.Tag129Value.DecodeInto (data, offset);
			}
			offset = H (data, offset);
			int result = offset;
			return result;
		}
	}
}
