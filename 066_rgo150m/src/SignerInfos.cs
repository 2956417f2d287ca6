/*
 * A SET (tag 49) of SignerInfo entries that closes a SignedData. Writing type-checks each entry
 * and throws TwK 222 on a mismatch before output is reached. Reading makes a new list, decoding
 * entries until content.N() is true.
 */
using System;

namespace rgo150m
{
	internal sealed class SignerInfos : DuI
	{

		internal TYv Signers = new TYv();

		public SignerInfos()
		{
			this.P = 49;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			for (int index = 0; index < this.Signers.u(); index++)
			{
				if (!(this.Signers.o(index) is SignerInfo))
				{
					throw new TwK(222, "Type validation error in SignerInfos.");
				}
				((SignerInfo)this.Signers.o(index)).ih(content);
			}
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Signers = new TYv();
			while (!content.N())
			{
				SignerInfo signer = new SignerInfo();
				signer.iA(content);
				this.Signers.Add(signer);
			}
			content.m();
		}
	}
}
