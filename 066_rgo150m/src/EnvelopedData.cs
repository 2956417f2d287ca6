/*
 * A SEQUENCE (tag 48) of a version, a SET of recipients and the EncryptedContentInfo, handled in
 * that order. ContentInfo builds one when its OID is 1.2.840.113549.1.7.3, and the recipients
 * decode through RecipientInfos.
 */
using System;

namespace rgo150m
{
	internal sealed class EnvelopedData : DuI
	{

		internal CmsVersion Version = new CmsVersion();

		internal RecipientInfos RecipientInfos = new RecipientInfos();

		internal EncryptedContentInfo EncryptedContentInfo = new EncryptedContentInfo();

		public EnvelopedData()
		{
			this.P = 48;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Version.ih(content);
			this.RecipientInfos.ih(content);
			this.EncryptedContentInfo.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Version.iA(content);
			this.RecipientInfos.iA(content);
			this.EncryptedContentInfo.iA(content);
			content.m();
		}
	}
}
