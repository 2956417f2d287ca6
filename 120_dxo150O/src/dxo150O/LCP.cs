/*
 * Implements an unset command. The constructor reads item, attr and ns expressions, and Hl
 * resolves the target item into g. Hl then either removes one attribute through nu, or deletes the
 * whole item through context.P when only item is given. A dotted attr such as "in.x" overrides the
 * item, so the item becomes "in" and the attribute "x". A namespace is applied through vr before
 * the removal. Items whose names begin with "_" cannot be deleted this way.
 */
using System;
using dxo110O;
namespace dxo150O
{
	internal sealed class LCP : Lxs
	{
		private LfN attrName;

		internal string t;

		private LfN itemName;

		private Lkm node;

		private LfN nsName;

		/// <summary>
		/// Item resolved by the latest Hl. t holds the attribute name after any dot split.
		/// </summary>
		internal LVs g = null;

		public LCP(Lkm source)
		{
			node = source;
			LGU enumerator = node.cbb.b();
			while (enumerator.He())
			{
				Lkk attribute = (Lkk)enumerator.HX();
				string name = attribute.O();
				string value = attribute.g();
				// Names are compared with LNG.b here rather than string.Equals as in LCB.
				if (LNG.b(name, "item"))
				{
					itemName = new LfN(value, node);
				}
				else
				{
					if (LNG.b(name, "attr"))
					{
						attrName = new LfN(value, node);
					}
					else
					{
						if (LNG.b(name, "ns"))
						{
							nsName = new LfN(value, node);
						}
						else
						{
							throw new LVE("rsb:unset", "Unknown attribute \"" + name + "\".", node);
						}
					}
				}
			}
		}

		public void Hl(LOW context)
		{
			context.i();
			context.Va(node.cbd);
			int dot;
			LDG ns;
			if (itemName != null)
			{
				g = context.F(itemName.d(context));
			}
			else
			{
				g = context.Z();
			}
			if (attrName != null)
			{
				t = attrName.d(context);
				if ((dot = t.IndexOf('.')) != -1)
				{
					g = context.F(LNG.M(t, 0, dot));
					t = LNG.F(t, dot + 1);
				}
			}
			if (nsName != null)
			{
				ns = new LDG(nsName.d(context));
				if (ns != null)
				{
					if (g != null)
					{
						g.vr(ns.r, ns.U);
					}
				}
				else
				{
					throw new LVE("rsb:unset", "Invalid namespace declaration: " + nsName.d(context), node);
				}
			}
			// With an attribute, only that attribute is removed. With no attribute, the whole item
			// is deleted, but only when item was given explicitly.
			if (g != null)
			{
				if (t != null)
				{
					g.nu(t);
				}
				else
				{
					if (itemName != null)
					{
						if (itemName.d(context).StartsWith("_"))
						{
							throw new LVE("rsb:unset", "You cannot delete an item whose name start with _ :" + itemName.d(context), node);
						}
						context.P(itemName.d(context));
					}
				}
			}
		}
	}
}
