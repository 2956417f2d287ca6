/*
 * Holds a DER SET (tag 49) of DIc attribute elements. Reading loops until content.N() is true;
 * writing emits the elements in list order after a type check.
 */
using System;

namespace rgo150m
{
	internal sealed class AttributeSet : DuI
	{

		internal TYv Attributes = new TYv();

		public AttributeSet()
		{
			this.P = 49;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			for (int index = 0; index < this.Attributes.u(); index++)
			{
				// A non-DIc entry throws TwK code 222, and because output.a is never reached, none
				// of the entries already encoded into content leave this method.
				if (!(this.Attributes.o(index) is DIc))
				{
					throw new TwK(222, "Type validation error in SetOfAttributeValues.");
				}
				((DIc)this.Attributes.o(index)).ih(content);
			}
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			// The list is replaced rather than appended to, so decoding the same object twice
			// keeps only the second result.
			this.Attributes = new TYv();
			while (!content.N())
			{
				DIc attribute = new DIc();
				attribute.y(false);
				attribute.iA(content);
				this.Attributes.Add(attribute);
			}
			content.m();
		}
	}
}
