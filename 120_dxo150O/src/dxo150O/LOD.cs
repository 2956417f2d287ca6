/*
 * Builds a "notequals" condition from an element's attributes, storing attr, value and item as
 * expressions and action as plain text in the inherited fields.
 */
using System;
namespace dxo150O
{
	internal sealed class LOD : LfP
	{
		public LOD(Lkm element) : base()
		{
			q = element;
			g = null;
			for (LGU iterator = q.cbb.b(); iterator.He(); )
			{
				Lkk attribute = (Lkk) iterator.HX();
				string name = attribute.O();
				string text = attribute.g();
				if (LNG.b(name, "attr"))
				{
					a = new LfN(text, q);
				}
				else if (LNG.b(name, "value"))
				{
					this.U = new LfN(text, q);
				}
				else if (LNG.b(name, "item"))
				{
					W = new LfN(text, q);
				}
				else if (LNG.b(name, "action"))
				{
					n = text;
				}
				else
				{
					throw new LVE("rsb:notequals", "Unknown attribute " + name + ".", q);
				}
			}

			this.T = "notequals";

			// Unlike the null and notnull forms, item cannot stand in for attr here; both attr and
			// value are required.
			if (a == null || this.U == null)
			{
				throw new LVE("rsb:notequals", "Attribute 'attr' and 'value' must be specified for rsb:notequal.", q);
			}
		}
	}
}
