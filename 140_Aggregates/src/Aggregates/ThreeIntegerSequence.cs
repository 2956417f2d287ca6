/*
 * Encodes the RawIntegerElement members First, Second and Third in that order inside a nested
 * writer, and decodes them in the same order. Decode returns the offset reached as soon as one
 * member's X is false, leaving the later members in their initial state.
 */
namespace Aggregates{
	internal sealed class ThreeIntegerSequence : Asn1Element{
		internal RawIntegerElement First = new RawIntegerElement ();
		internal RawIntegerElement Second = new RawIntegerElement ();
		internal RawIntegerElement Third = new RawIntegerElement ();
		public ThreeIntegerSequence () {
			k = 48;
		}
		
		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			this.First.Encode (inner);
			this.Second.Encode (inner);
			this.Third.Encode (inner);
			inner.H (k);
			writer.a (inner.nu());
		}
		
		protected internal override int Decode(byte[] data, int offset) {
			offset = this.First.DecodeInto (data, offset);
			if (!this.First.X)
				return offset;
			offset = this.Second.DecodeInto (data, offset);
			if (!this.Second.X)
				return offset;
			offset = this.Third.DecodeInto (data, offset);
			if (!this.Third.X)
				return offset;
			offset = H (data, offset);
			return offset;
		}
	}
}
