/*
 * Decodes a CertificateFields body, then keeps the array that Body.G returns for the input.
 * GetEncoded hands back that same array, which is null until Decode has run.
 */
namespace Aggregates{
	internal sealed class CertificateWrapper : Asn1Element{
		internal CertificateFields Body = new CertificateFields ();
		private byte[] encoded = null;

		public CertificateWrapper () {
			k = 4;
		}
		
		protected internal override int Decode(byte[] data, int offset) {
			offset = this.Body.DecodeInto (data,offset);

			offset = H (data, offset);
			this.encoded = this.Body.G (data);
			int result = offset;
			return result;
		}
		public byte[] GetEncoded()
		{
			byte[] result = this.encoded;
			return result;
		}
	}
}
