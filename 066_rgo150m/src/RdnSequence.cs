/*
 * A SEQUENCE (tag 48) of RelativeDistinguishedName sets, the body of a Name. AddRdn appends one.
 * Writing throws TwK 222 on a non-RDN item before output sees anything. Reading replaces the list
 * and decodes RDNs until content.N() is true, keeping their order.
 */
using System;

namespace rgo150m
{
	internal sealed class RdnSequence : DuI
	{

		internal TYv Rdns = new TYv();

		public RdnSequence()
		{
			this.P = 48;
		}

		public void AddRdn(RelativeDistinguishedName rdn)
		{
			this.Rdns.Add(rdn);
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			for (int index = 0; index < this.Rdns.u(); index++)
			{
				if (!(this.Rdns.o(index) is RelativeDistinguishedName))
				{
					throw new TwK(222, "Type validation error in RDNSequence.");
				}
				((RelativeDistinguishedName)this.Rdns.o(index)).ih(content);
			}
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Rdns = new TYv();
			while (!content.N())
			{
				RelativeDistinguishedName rdn = new RelativeDistinguishedName();
				rdn.iA(content);
				this.Rdns.Add(rdn);
			}
			content.m();
		}
	}
}
