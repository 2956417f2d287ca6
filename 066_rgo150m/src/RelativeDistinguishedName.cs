/*
 * A SET (tag 49) of AttributeTypeAndValue pairs, one element of an RdnSequence. AddAttribute
 * appends a pair, and writing emits the pairs in list order, throwing TwK 222 on any other type
 * with nothing reaching output. Reading clears the list and decodes pairs until content.N() is
 * true, so a multi-valued RDN keeps every pair.
 */
using System;

namespace rgo150m
{
	internal sealed class RelativeDistinguishedName : DuI
	{

		internal TYv Attributes = new TYv();

		public RelativeDistinguishedName()
		{
			this.P = 49;
		}

		public void AddAttribute(AttributeTypeAndValue attribute)
		{
			this.Attributes.Add(attribute);
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			for (int index = 0; index < this.Attributes.u(); index++)
			{
				if (!(this.Attributes.o(index) is AttributeTypeAndValue))
				{
					throw new TwK(222, "Type validation error in RDNSequence.");
				}
				((AttributeTypeAndValue)this.Attributes.o(index)).ih(content);
			}
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Attributes = new TYv();
			while (!content.N())
			{
				AttributeTypeAndValue attribute = new AttributeTypeAndValue();
				attribute.iA(content);
				this.Attributes.Add(attribute);
			}
			content.m();
		}
	}
}
