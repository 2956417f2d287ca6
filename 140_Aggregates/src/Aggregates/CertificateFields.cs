/*
 * Decodes five required members in a fixed order, then tries a chain of optional ones. Each
 * optional one is taken only when B and c at the current offset give its expected value: 48, 1, 2,
 * 160 or 161. An optional member that is absent stays null.
 */
using System;


namespace Aggregates{
	internal sealed class CertificateFields : Asn1Element{
		internal OptionalTaggedPair OptionalHeader;
		internal RawIntegerElement SerialNumber;
		internal ExplicitTag0 Extensions0;
		internal ExplicitTag1 Extensions1;

		internal IntegerElement Version = new IntegerElement ();
		internal ObjectIdentifierElement SignatureAlgorithm = new ObjectIdentifierElement ();
		internal AlgorithmIdentifier SignatureInfo = new AlgorithmIdentifier ();
		internal RawIntegerElement Issuer = new RawIntegerElement ();
		internal TimeElement Validity = new TimeElement ();
		/// <summary>
		/// Set only by the branch where c gives 1; it keeps its false value when that branch does
		/// not run.
		/// </summary>
		internal bool versionMarked= false;

		public CertificateFields () {
			k = 48;
		}
		
		protected internal override int Decode(byte[] data, int offset) {
			offset = this.Version.DecodeInto (data, offset);
			offset = this.SignatureAlgorithm.DecodeInto (data, offset);
			offset = this.SignatureInfo.DecodeInto (data, offset);
			offset = this.Issuer.DecodeInto (data, offset);
			offset = this.Validity.DecodeInto (data, offset);
			// Each optional check runs once, in this order. If a 161 block comes before a 160
			// block, the 160 block is not read here.
			if (B (data, offset) && c (data, offset) == 48) {
				this.OptionalHeader = new OptionalTaggedPair ();
				offset = this.OptionalHeader.DecodeInto (data, offset);
			}
			// This branch moves past three bytes in all. It skips two, reads the third as the flag
			// (true only for 0xFF), and then steps past it.
			if(B(data, offset) &&c(data,offset) == 1){
				offset += 2;
				versionMarked = data[offset] == 0xFF;
				offset ++;
			}
			if (B (data, offset) && c (data, offset) == 2) {
				this.SerialNumber = new RawIntegerElement ();
				offset = this.SerialNumber.DecodeInto (data, offset);
			}
			if (B (data, offset) && c (data, offset) == 160) {
				this.Extensions0 = new ExplicitTag0 ();
				offset = this.Extensions0.DecodeInto (data, offset);
			}
			if (B (data, offset) && c (data, offset) == 161) {
				this.Extensions1 = new ExplicitTag1 ();
				offset = this.Extensions1.DecodeInto (data, offset);
			}
			offset = H (data, offset);
			int result = offset;
			return result;
		}
	}
}
