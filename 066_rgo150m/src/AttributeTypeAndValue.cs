/*
 * Pairs an AttributeType with an untyped DuI value inside a SEQUENCE (tag 48). Both directions
 * handle the type before the value, so the two must stay in this order.
 */
using System;

namespace rgo150m
{
	internal sealed class AttributeTypeAndValue : DuI
	{

		internal AttributeType Type = new AttributeType();

		internal DuI Value = new DuI();

		public AttributeTypeAndValue()
		{
			this.P = 48;
			this.Value.y(false);
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Type.ih(content);
			this.Value.ih(content);
			content.uC();
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Type.iA(content);
			this.Value.iA(content);
			this.Value.m(content);
			content.m();
		}
	}
}
