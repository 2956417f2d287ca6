/*
 * One recipient of EnvelopedData: a SEQUENCE (tag 48) of a version, the issuer and serial number
 * of the recipient's certificate, the key encryption algorithm and the encrypted key bytes. The
 * fields are handled strictly in this order, and none of them is optional here.
 */
using System;

namespace rgo150m
{
	internal sealed class RecipientInfo : DuI
	{

		internal CmsVersion Version = new CmsVersion();

		internal IssuerAndSerialNumber IssuerAndSerial = new IssuerAndSerialNumber();

		internal KeyEncryptionAlgorithmIdentifier KeyEncryptionAlgorithm = new KeyEncryptionAlgorithmIdentifier();

		internal EncryptedKey EncryptedKey = new EncryptedKey();

		public RecipientInfo()
		{
			this.P = 48;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Version.ih(content);
			this.IssuerAndSerial.ih(content);
			this.KeyEncryptionAlgorithm.ih(content);
			this.EncryptedKey.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Version.iA(content);
			this.IssuerAndSerial.iA(content);
			this.KeyEncryptionAlgorithm.iA(content);
			this.EncryptedKey.iA(content);
			content.m();
		}
	}
}
