/*
 * Pairs an Asn1Version with an Asn1Payload, written in that order into a nested writer and then
 * appended to the caller's writer. Decode reads the version and then the payload, returning the
 * current offset if either X is false.
 */
using System;

namespace Aggregates{
	internal sealed class VersionedPair : Asn1Element{
		internal Asn1Version Version = new Asn1Version ();
		internal Asn1Payload Payload = new Asn1Payload ();

		public VersionedPair () {
			k = 48;
		}
		
		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			this.Version.Encode (inner);
			this.Payload.Encode (inner);
			inner.H (k);
			writer.a (inner.nu());
		}
		
		protected internal override int Decode(byte[] data, int offset) {
			offset = this.Version.DecodeInto (data, offset);
			if (!this.Version.X)
				return offset;
			offset = this.Payload.DecodeInto (data, offset);
			if (!this.Payload.X)
				return offset;
			offset = H (data, offset);
			return offset;
		}
	}
}
