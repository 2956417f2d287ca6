/*
 * Builds an equality condition from a tag's attributes. Each attribute name is matched through
 * BAB.l and stored on an inherited field, and any unknown name aborts construction. The mode t
 * ends up as "equals" or "equalsignorecase", and both attr and value must be present.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using rs0150c;
using rs2150c;
using System.Security.Cryptography;
namespace rno150c
{
	internal sealed class BuR : Bup
	{
		/// <summary>
		/// Raw text of the case attribute. It stays null when the attribute is absent, which leaves
		/// the mode at "equals".
		/// </summary>
		private string caseMode = null;

		public BuR(BCu tag)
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
				else if (BAB.l(localName, "value"))
				{
					L = new Bug(value, boh);
				}
				else if (BAB.l(localName, "case"))
				{
                    this.caseMode = value;
				}
				else
				{
					throw new BYv("rsb:equals", "Unknown attribute " + localName + ".", boh);
				}
			}

			this.t = "equals";

            // The test ignores letter case: case="Ignore" lowers to "ignore" and selects
            // "equalsignorecase", while any other text keeps "equals".
            if (this.caseMode != null && (this.caseMode.ToLower().Equals("ignore") || this.caseMode.ToLower().Equals("insensitive")))
            {
                this.t = "equalsignorecase";
            }

			// The check runs after the loop, so attribute order never matters.
			if (y == null || L == null)
			{
				throw new BYv("rsb:equals", "Attribute 'attr' and 'value' must be specified for rsb:equal.", boh);
			}
		}
	}
}
