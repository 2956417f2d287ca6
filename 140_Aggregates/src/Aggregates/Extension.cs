/*
 * Encodes and decodes an extension as an OID, an optional Critical element and an octet-string
 * value. CheckCriticalTag decides once per instance whether Critical is present, by looking at the
 * value c gives right after the OID. It records that answer with Critical.D, and both Encode and
 * Decode then consult Critical.M() to include or skip it.
 */
namespace Aggregates{
	/**
		* an individual extension
		*<pre>
		* Extension ::= SEQUENCE {
		*     extnID OBJECT IDENTIFIER,
		*     critical BOOLEAN DEFAULT FALSE,
		*     extnValue OCTET STRING }
		*</pre>
		*/
	internal sealed class Extension : Asn1Element{
		internal ObjectIdentifierElement ExtnId = new ObjectIdentifierElement (); //extnID OBJECT IDENTIFIER,
		internal Asn1Element Critical = new Asn1Element ();//critical BOOLEAN DEFAULT FALSE,
		internal OctetStringElement ExtnValue = new OctetStringElement ();//extnValue OCTET STRING
		/// <summary>
		/// Set by the first Decode that reaches the check; later Decode calls on the same instance
		/// reuse that decision.
		/// </summary>
		private bool criticalChecked = false;

		public Extension () {
			k = 48;
			Critical.F (1);
		}
		
		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			this.ExtnId.Encode (inner);
			if(Critical.M())
			{
				this.Critical.Encode (inner);
			}
			this.ExtnValue.Encode (inner);
			inner.H (k);
			writer.a (inner.nu());
		}
		
		protected internal override int Decode(byte[] data, int offset) {
			offset = this.ExtnId.DecodeInto (data, offset);
			if (!this.ExtnId.X)
				return offset;
			if (!criticalChecked) {
				// When the OID ends exactly at the end of the data, Decode returns without
				// deciding about Critical and without applying H.
				if (offset >= data.Length)
					return offset;
				CheckCriticalTag (data, offset);
			}
			if (Critical.M ()) {
				offset = this.Critical.DecodeInto (data, offset);
			}
			offset = this.ExtnValue.DecodeInto (data,offset);
			if(!this.ExtnValue.X)
			{
				return offset;
			}
			offset = H (data, offset);
			return offset;
		}
		private void CheckCriticalTag(byte[] data, int offset) {
			if (c (data, offset) == 1) {
				Critical.D (true);
			} else {
				Critical.D (false);
			}
			this.criticalChecked = true;
		}

	}
}
