/*
 * A SET (tag 49) of arbitrary DuI values. AddValue appends one, writing emits each entry in list
 * order, and reading builds a fresh list by decoding values until content.N() is true.
 */
using System;

namespace rgo150m
{
	internal sealed class AttributeValueSet : DuI
	{

		internal TYv Values = new TYv();

		public AttributeValueSet()
		{
			this.P = 49;
		}

		public void AddValue(DuI value)
		{
			this.Values.Add(value);
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			// Any entry that is not a DuI throws TwK code 222 before output is called, so a failed
			// write leaves output unchanged.
			for (int index = 0; index < this.Values.u(); index++)
			{
				if (!(this.Values.o(index) is DuI))
				{
					throw new TwK(222, "Type validation error in SetOfAttributeValues.");
				}
				((DuI)this.Values.o(index)).ih(content);
			}
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Values = new TYv();
			while (!content.N())
			{
				DuI value = new DuI();
				value.y(false);
				value.iA(content);
				value.F(content.u());
				this.Values.Add(value);
			}
			content.m();
		}
	}
}
