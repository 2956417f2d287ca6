/*
 * Builds the "null" condition from a tag. It reads attr, item and action, and any other attribute
 * name aborts construction. At least one of attr or item must be present.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using rs0150c;
using rs2150c;
using System.Security.Cryptography;
namespace rno150c
{
	internal sealed class Buh : Bup
	{
		public Buh(BCu tag)
		{
			boh = tag;
			E = null;

			Bvo enumerator = boh.s.V();

			while (enumerator.fP())
			{
				BCY attribute = (BCY)enumerator.fT();

				string localName = attribute.U();

				string value = attribute.O();

				if (BAB.l(localName, "attr"))
				{
					y = new Bug(value, boh);
				}
				else if (BAB.l(localName, "action"))
				{
					P = value;
				}
				else if (BAB.l(localName, "item"))
				{
					n = new Bug(value, boh);
				}
				else
				{
					throw new BYv("rsb:notexist", "Unknown attribute " + localName + ".", boh);
				}
			}

			this.t = "null";

			// item alone passes this check, even though the message names only attr.
			if (y == null && n == null)
			{
				throw new BYv("rsb:null", "Attribute 'attr' must be specified for rsb:null.", boh);
			}
		}
	}
}
