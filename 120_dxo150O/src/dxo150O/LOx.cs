/*
 * Builds a "null" condition from the attr, item and action attributes, and rejects any other
 * attribute name.
 */
using System;
namespace dxo150O
{
	internal sealed class LOx : LfP
	{
		public LOx(Lkm element) : base()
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
					throw new LVE("rsb:notexist", "Unknown attribute " + name + ".", q);
				}
			}

			this.T = "null";

			// Either attr or item satisfies the check, though the message names only attr.
			if (a == null && W == null)
			{
				throw new LVE("rsb:null", "Attribute 'attr' must be specified for rsb:null.", q);
			}
		}
	}
}
