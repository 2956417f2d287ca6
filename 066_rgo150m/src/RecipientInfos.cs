/*
 * A SET (tag 49) of RecipientInfo entries used by EnvelopedData. Writing type-checks each entry
 * and throws TwK 222 on a mismatch before output is touched. Reading builds a new list, decoding
 * entries until content.N() is true.
 */
using System;

namespace rgo150m
{
	internal sealed class RecipientInfos : DuI
	{

		internal TYv Recipients = new TYv();

		public RecipientInfos()
		{
			this.P = 49;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			for (int index = 0; index < this.Recipients.u(); index++)
			{
				if (!(this.Recipients.o(index) is RecipientInfo))
				{
					throw new TwK(222, "Type validation error in RDNSequence.");
				}
				((RecipientInfo)this.Recipients.o(index)).ih(content);
			}
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Recipients = new TYv();
			while (!content.N())
			{
				RecipientInfo recipient = new RecipientInfo();
				recipient.iA(content);
				this.Recipients.Add(recipient);
			}
			content.m();
		}
	}
}
