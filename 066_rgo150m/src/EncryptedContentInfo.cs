/*
 * A SEQUENCE (tag 48) of the content type, the content encryption algorithm and the possibly empty
 * encrypted content, in that fixed order. The constructor passes 128 to EncryptedContent.F; in
 * DER, 128 is the byte for a context-specific primitive [0] tag.
 */
namespace rgo150m
{
	internal sealed class EncryptedContentInfo : DuI
	{

		internal ContentType ContentType = new ContentType();

		internal ContentEncryptionAlgorithmIdentifier ContentEncryptionAlgorithm = new ContentEncryptionAlgorithmIdentifier();

		internal EncryptedContent EncryptedContent = new EncryptedContent();

		public EncryptedContentInfo()
		{
			this.P = 48;
			this.EncryptedContent.F(128);
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.ContentType.ih(content);
			this.ContentEncryptionAlgorithm.ih(content);
			this.EncryptedContent.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.ContentType.iA(content);
			this.ContentEncryptionAlgorithm.iA(content);
			this.EncryptedContent.iA(content);
			content.m();
		}
	}
}
