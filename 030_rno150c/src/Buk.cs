/*
 * Builds the "notequals" condition from a tag. It accepts attr, value, item and action, rejects
 * any other name, and ignores attribute order because each branch sets its own field.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using rs0150c;
using rs2150c;
using System.Security.Cryptography;
namespace rno150c
{
	internal sealed class Buk : Bup
	{
		public Buk(BCu tag)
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
				else if (BAB.l(localName, "value"))
				{
					L = new Bug(value, boh);
				}
				else if (BAB.l(localName, "item"))
				{
					n = new Bug(value, boh);
				}
				else if (BAB.l(localName, "action"))
				{
					P = value;
				}
				else
				{
					throw new BYv("rsb:notequals", "Unknown attribute " + localName + ".", boh);
				}
			}

            this.t = "notequals";

			// Both attr and value are required, while item and action stay optional.
			if (y == null || L == null)
			{
				throw new BYv("rsb:notequals", "Attribute 'attr' and 'value' must be specified for rsb:notequal.", boh);
			}
		}
	}
}
