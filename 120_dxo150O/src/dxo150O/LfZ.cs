/*
 * Builds a "hasvalue" condition; when a value attribute is given, Hl evaluates it directly and
 * runs either the element's child handlers or g, bypassing the base evaluation.
 */
using System;
namespace dxo150O
{
	internal sealed class LfZ : LfP
	{
		private LfN valueExpression = null;

		public override void Hl(LOW context)
		{
			if (valueExpression == null)
			{
				base.Hl(context);
			}
			else
			{
				string value = valueExpression.d(context);
				// Any value other than empty or one matched by LNG.b against "false" counts as
				// true; for example, "yes" runs the children and "" runs g.
				if (!(value.Equals("")) && !LNG.b(value, "false"))
				{
					LGY children = q.Y();
					for (LGU iterator = children.b(); iterator.He(); )
					{
						Lkm child = (Lkm) iterator.HX();
						// Children without a handler are skipped.
						Lxs handler = child.u;
						if (handler != null)
							handler.Hl(context);
					}
				}
				else
				{
					if (g != null)
						g.Hl(context);
				}
			}
		}

		public LfZ(Lkm element) : base()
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
				else if (LNG.b(name, "item"))
				{
					W = new LfN(text, q);
				}
				else if (LNG.b(name, "action"))
				{
					n = text;
				}
				else if (LNG.b(name, "value"))
				{
					valueExpression = new LfN(text, q);
				}
				else
				{
					throw new LVE("rsb:check", "Unknown attribute " + name + ".", q);
				}
			}

			this.T = "hasvalue";

			if (a == null && valueExpression == null)
			{
				throw new LVE("rsb:check", "Attribute 'attr' or 'value' must be specified for rsb:check.", q);
			}

			// A value attribute excludes both attr and bjc, so the two forms of the check never
			// mix.
			if (valueExpression != null && (a != null || bjc != null))
			{
				throw new LVE("rsb:check", "If 'value' is specified 'attr' may not be specfied in rsb:check.", q);
			}
		}
	}
}
