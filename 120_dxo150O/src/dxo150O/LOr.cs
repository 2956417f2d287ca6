/*
 * Builds an "equals" condition from the attr, value, item, action and case attributes, and
 * switches to "equalsignorecase" when case asks for it.
 */
using System;
namespace dxo150O
{
	internal sealed class LOr : LfP
	{
		private string caseMode = null;

		public LOr(Lkm element) : base()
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
				else if (LNG.b(name, "value"))
				{
					this.U = new LfN(text, q);
				}
				else if (LNG.b(name, "case"))
				{
					caseMode = text;
				}
				else
				{
					throw new LVE("rsb:equals", "Unknown attribute " + name + ".", q);
				}
			}

			this.T = "equals";

			// Only "ignore" or "insensitive", in any letter case, change T; any other case value
			// leaves plain "equals".
			if (caseMode != null && (caseMode.ToLower().Equals("ignore") || caseMode.ToLower().Equals("insensitive")))
			{
				this.T = "equalsignorecase";
			}

			// Both attr and value are required; item does not replace attr.
			if (a == null || this.U == null)
			{
				throw new LVE("rsb:equals", "Attribute 'attr' and 'value' must be specified for rsb:equal.", q);
			}
		}
	}
}
