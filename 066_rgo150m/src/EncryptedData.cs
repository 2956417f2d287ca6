/*
 * A SEQUENCE (tag 48) of a version followed by an EncryptedContentInfo. ContentInfo reads one for
 * the encrypted-data OID, and both fields are handled in this order.
 */
using System;

namespace rgo150m
{
	internal sealed class EncryptedData : DuI
	{

		internal CmsVersion Version = new CmsVersion();

		internal EncryptedContentInfo EncryptedContentInfo = new EncryptedContentInfo();

		public EncryptedData()
		{
			this.P = 48;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Version.ih(content);
			this.EncryptedContentInfo.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Version.iA(content);
			this.EncryptedContentInfo.iA(content);
			content.m();
		}
	}
}
