/*
 * Builds a "hasvalue" check that works in one of two forms. With attr, execution is left to the
 * base class fE. With value, fE evaluates that expression itself and then either runs the handlers
 * of the tag's children or calls E.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using rs0150c;
using rs2150c;
using System.Security.Cryptography;
namespace rno150c
{
	internal sealed class Buq : Bup
	{
		/// <summary>
		/// Set only by the value attribute. A non-null value alone selects the custom branch in fE.
		/// </summary>
		private Bug valueExpr = null;

		public Buq(BCu tag)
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
				else if (BAB.l(localName, "item"))
				{
					n = new Bug(value, boh);
				}
				else if (BAB.l(localName, "action"))
				{
					P = value;
				}
				else if (BAB.l(localName, "value"))
				{
					this.valueExpr = new Bug(value, boh);
				}
				else
				{
					throw new BYv("rsb:check", "Unknown attribute " + localName + ".", boh);
				}
			}

			this.t = "hasvalue";

			// One of the two forms must be given, and value may not be combined with attr.
			if (y == null && valueExpr == null)
			{
				throw new BYv("rsb:check", "Attribute 'attr' or 'value' must be specified for rsb:check.", boh);
			}
				
			if (valueExpr != null && (y != null || bog != null))
			{
				throw new BYv("rsb:check", "If 'value' is specified 'attr' may not be specfied in rsb:check.", boh);
			}
		}

		public override void fE(BDi context)
		{
			if (this.valueExpr == null) 
			{
				base.fE(context);
			} 
			else 
			{

				string strA = valueExpr.p(context);

				// Only "" and text matching "false" through BAB.l count as false. For example, "0"
				// or "no" are non-empty and still run the children.
				if (!strA.Equals("") && !BAB.l(strA, "false"))
				{
					Bvo enumerator = boh.A().V();
					while (enumerator.fP())
					{
						BCu child = (BCu)enumerator.fT();
						BiF handler = (BiF)child.u;
						// A child without a handler is skipped, and the remaining children still
						// run.
						if (handler != null)
						{
							handler.fE(context);
						}
					}
				}
				else
				{
					// When E is unset, a false value simply does nothing.
					if (this.E != null)
					{
						this.E.fE(context);
					}
				}
			}
		}
	}
}
