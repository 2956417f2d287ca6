/*
 * A bag made of a type OID followed by a value under tag 160 ([0] constructed). Only the X.509
 * certificate type OID 1.2.840.113549.1.9.22.1 is accepted, and its value is then read into a new
 * CertBagValue.
 */
using System;

namespace rgo150m
{
	internal sealed class CertBag : DuI
	{

		internal CertBagId CertId = new CertBagId();

		internal ExplicitTag CertValue = new ExplicitTag(160);

		public CertBag()
		{
			this.P = 48;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.CertId.ih(content);
			this.CertValue.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.CertId.iA(content);
			TwK error = null;
			if (this.CertId.Y.Equals("1.2.840.113549.1.9.22.1"))
			{
				this.CertValue.ReadContent(content, new CertBagValue());
			}
			else
			{
				// For any other OID the error is only recorded here and is thrown after
				// content.m() has run.
				error = new TwK(224, "Unrecognized Content-Type object identifier " + this.CertId.Y);
			}
			content.m();
			if (error != null)
			{
				throw error;
			}
		}
	}
}
