/*
 * Handles an import element: the constructor validates the lib, prefix and ns attributes, and Hl
 * evaluates them against the context and passes them to the importer from context.O(), with null
 * for an absent ns or prefix.
 */
using System;
namespace dxo150O
{
	internal sealed class LOV : Lxs
	{
		private LfN libExpression;
		protected internal Lkm G;
		private LfN namespaceExpression;
		private LfN prefixExpression;

		public void Hl(LOW context)
		{
			LCD importer = context.O();
			importer.pS(this.libExpression.d(context), namespaceExpression != null ? namespaceExpression.d(context) : null, prefixExpression != null ? prefixExpression.d(context) : null);
		}

		public LOV(Lkm node)
		{
			G = node;
			// Runs before any attribute is read, so it happens even when the element is later
			// rejected.
			LOq.R(node.w());
			for (LGU iterator = G.cbb.b(); iterator.He(); )
			{
				Lkk attribute = (Lkk) iterator.HX();
				string name = attribute.O();
				string text = attribute.g();
				if (LNG.b(name, "lib"))
				{
					this.libExpression = new LfN(text, G);
				}
				else if (LNG.b(name, "prefix"))
				{
					prefixExpression = new LfN(text, G);
				}
				else if (LNG.b(name, "ns"))
				{
					namespaceExpression = new LfN(text, G);
				}
				else
				{
					throw new LVE("rsb:import", "Unknown attribute " + name + ".", G);
				}
			}

			if (this.libExpression == null)
			{
				throw new LVE("rsb:import", "Attribute 'lib' must be specified for rsb:import.", G);
			}

			// A prefix without ns is rejected at construction, while ns alone is accepted.
			if (prefixExpression != null && namespaceExpression == null)
			{
				throw new LVE("rsb:import", "Attribute 'ns' must be specified with the 'prefix' attribute in rsb:import.", G);
			}
		}
	}
}
