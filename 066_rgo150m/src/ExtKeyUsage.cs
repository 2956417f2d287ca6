/*
 * A SEQUENCE (tag 48) of OID purposes. AddPurpose appends a Dua, and writing type-checks each
 * entry, throwing TwK 222 before anything reaches output. Reading starts a new list and decodes
 * Dua values until content.N() is true.
 */
using System;

namespace rgo150m
{
	internal sealed class ExtKeyUsage : DuI
	{

		internal TYv Purposes = new TYv();

		public ExtKeyUsage()
		{
			this.P = 48;
		}

		public void AddPurpose(Dua purpose)
		{
			this.Purposes.Add(purpose);
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			for (int index = 0; index < this.Purposes.u(); index++)
			{
				if (!(this.Purposes.o(index) is Dua))
				{
					throw new TwK(222, "Type validation error in ExtKeyUsage.");
				}
				((Dua)this.Purposes.o(index)).ih(content);
			}
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Purposes = new TYv();
			while (!content.N())
			{
				Dua purpose = new Dua();
				purpose.iA(content);
				this.Purposes.Add(purpose);
			}
			content.m();
		}
	}
}
