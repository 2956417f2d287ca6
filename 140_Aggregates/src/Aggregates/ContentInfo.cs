/*
 * Pairs a content-type node with an octet-string payload. Encode nests both before appending them.
 * Decode reads them in order and returns the current offset if either member's X stays false; H
 * runs only after both succeed.
 */
namespace Aggregates{
	/**
		* ContentInfo ::= SEQUENCE {
		* contentType ContentType,
		* content
		* [0] EXPLICIT ANY DEFINED BY contentType OPTIONAL }
		*/
	internal sealed class ContentInfo : Asn1Element{
		internal Asn1GenericNode ContentType = new Asn1GenericNode ();
		internal FennoNixctets ContentPayload = new FennoNixctets ();
		public ContentInfo (){
			k = 48;
		}
		
		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			this.ContentType.Encode (inner);
			this.ContentPayload.Encode (inner);
			inner.H (k);
			writer.a (inner.nu());
		}
		
		protected internal override int Decode(byte[] data, int offset) {
			offset = this.ContentType.DecodeInto (data, offset);
			if (!this.ContentType.X)
				return offset;
			offset = this.ContentPayload.DecodeInto (data, offset);
			if (!this.ContentPayload.X)
				return offset;
			offset = H (data, offset);
			return offset;
		}
	}
}
