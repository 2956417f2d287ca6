/*
 * Builds a "notnull" condition from an element's attr, item and action attributes, and rejects any
 * other attribute name.
 */
using System;
namespace dxo150O
{
	internal sealed class LOL : LfP
	{
		public LOL(Lkm element) : base()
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
				else if (LNG.b(name, "action"))
				{
					n = text;
				}
				else if (LNG.b(name, "item"))
				{
					W = new LfN(text, q);
				}
				else
				{
					throw new LVE("rsb:notnull", "Unknown attribute " + name + ".", q);
				}
			}

			this.T = "notnull";

			// Either attr or item satisfies this check, although the error message mentions only
			// attr.
			if (a == null && W == null)
			{
				throw new LVE("rsb:notnull", "Attribute 'attr' must be specified for rsb:notnull.", q);
			}
		}
	}
}
