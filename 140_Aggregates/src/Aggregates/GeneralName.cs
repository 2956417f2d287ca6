/*
 * Converts one GeneralName choice between its string Value and its encoding. Encode picks the
 * content by the low four bits of k. DecodeInto picks the element type by the low four bits of
 * c(data, offset), decodes it and turns its content back into Value.
 */
using System;

namespace Aggregates{
	/**
		*<pre>
		* GeneralName ::= CHOICE {
		*      otherName                   [0]     OtherName,
		*      rfc822Name                  [1]     IA5String,
		*      dNSName                     [2]     IA5String,
		*      x400Address                 [3]     ORAddress,
		*      directoryName               [4]     Name,
		*      ediPartyName                [5]     EDIPartyName,
		*      uniformResourceIdentifier   [6]     IA5String,
		*      iPAddress                   [7]     OCTET STRING,
		*      registeredID                [8]     OBJECT IDENTIFIER
		*      }
		*</pre>
		*/
	internal sealed class GeneralName : Asn1Element{
		internal string Value = "";
		internal int Tag = 0;

		public GeneralName () {
			k = 160;
		}
		
		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			inner.H (k);
			// The choice number is the low nibble; for example, k = 0xA7 (167) gives choice and
			// Tag 7.
			Tag = k & 0x0F;
			switch (k & 0x0F)
			{
				case 0x01:
				case 0x02:
				case 0x06:
				{
					inner.u (Asn1Utils.nc (Value));
					break;
				}
				case 0x07:
				{
					string[] parts = Asn1Utils.nQ (Value, ".");
					if (parts.Length != 4)
						throw new Asn1Exception (Value + " not supported");
					byte[] address = new byte[4];
					address [0] = (byte)(int.Parse (parts [0]) & 0xFF);
					address [1] = (byte)(int.Parse (parts [1]) & 0xFF);
					address [2] = (byte)(int.Parse (parts [2]) & 0xFF);
					address [3] = (byte)(int.Parse (parts [3]) & 0xFF);
					inner.u (address);
					break;
				}
				default:
					throw new Asn1Exception ("SubjectAltName:" + k + " not supported.");
			}
			writer.a (inner.nu());
		}
		
		public override int DecodeInto(byte[] data, int offset) {
			// At or past the end of the data, the offset comes back unchanged and Value and Tag
			// keep their previous values.
			if (offset >= data.Length)
				return offset;
			int start = offset;
			Asn1Element element = null;
			// Decoding handles choices 0, 1, 2, 6 and 7. For other tags nothing is decoded and the
			// starting offset is returned.
			int tag = c (data, offset) & 0x0F;
			Tag = tag;
			switch (tag)
			{
				case 0x00:				
					element = new OtherName ();
					break;
				case 0x01:
				case 0x02:
				case 0x06:
				{
					element = new Ia5StringElement ();
					break;
				}
				case 0x07:
				{
					element = new OctetStringElement ();
					break;
				}
				default:
					return start;
			}
			// k is rebuilt from the choice with bit 0x80 set; for example, choice 2 gives 0x82
			// (130).
			k = tag | 0x80;
			element.F (c (data, offset));
			offset = element.DecodeInto (data, offset);
			// A failed inner decode returns start, so the caller sees no bytes consumed.
			if (!element.X)
				return start;
			if (tag == 0x00 && ((OtherName)element).TypeId.Identifier.Equals ("1.3.6.1.4.1.311.20.2.3")) {
				byte[] bytes = ((OtherName)element).Value.F.gas;
				int length;
				// The text stops at the first zero byte, or at the array's end if there is none;
				// for example, bytes 61 62 00 63 give a length of 2.
				for (length = 0; length < bytes.Length && bytes [length] != 0; length++) ;
				Value = Asn1Utils.j (bytes, 0, length);
			} else if (tag == 0x07) {
				// The dotted form uses each byte's unsigned value, so 0xC0 becomes 192.
				if (element.gas.Length != 4)
					throw new Asn1Exception (446, "Error decoding.");
				Value =
					(element.gas [0] & 0xFF) + "." +
					(element.gas [1] & 0xFF) + "." +
					(element.gas [2] & 0xFF) + "." +
					(element.gas [3] & 0xFF);
			} else {
				Value = Asn1Utils.nW (element.gas);
			}
			L = element.L;
			this.f = element.f;
			offset = H (data, offset);
			return offset;
		}

	}
}
