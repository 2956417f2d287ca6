/*
 * Implements a validate command. The constructor requires item or attr and lowercases attribute
 * names, so matching is case-insensitive. It accepts "attr…" prefixes for the attribute and
 * "desc…" or "mes…" prefixes for a custom message. Hl resolves the target item and fails when that
 * item is missing. When an attribute name is set, Hl also fails if the item's w count for that
 * attribute is not positive or LDC.P holds for its value. A failure throws an LVE with code
 * "rsb:validate", or the code attribute's value when given, and the message "The <attr or item>
 * setting is required.", or the custom message when given.
 */
using System;
using dxo110O;
namespace dxo150O
{
	internal sealed class LCZ : Lxs
	{
		protected internal Lkm E;

		protected internal LfN r = null;

		protected internal LfN v = null;

		protected internal LfN U = null;

		protected internal LfN C = null;

		public LCZ(Lkm node)
		{
			E = node;
			LGU enumerator = E.cbb.b();
			while (enumerator.He())
			{
				Lkk attribute = (Lkk)enumerator.HX();
				string name = attribute.O();
				string value = attribute.g();
				name = name.ToLower();
				if (name.Equals("item"))
				{
					r = new LfN(value, E);
				}
				else
				{
					if (name.StartsWith("attr"))
					{
						v = new LfN(value, E);
					}
					else
					{
						if (name.Equals("code"))
						{
							U = new LfN(value, E);
						}
						else
						{
							if (name.StartsWith("desc") || name.StartsWith("mes"))
							{
								C = new LfN(value, E);
							}
							else
							{
								throw new LVE("rsb:validate", "Unknown attribute " + name + ".", E);
							}
						}
					}
				}
			}
			if (v == null && r == null)
			{
				throw new LVE("rsb:validate", "Attribute 'item' or 'attr' must be specified for rsb:validate.", E);
			}
		}

		public void Hl(LOW context)
		{
			context.i();
			context.Va(E.cbd);
			bool valid = true;
			string attr = "";
			string item = "";
			LVs target = null;
			int dot;
			// An explicit item is looked up with context.F, but a dotted attr below replaces it.
			if (r != null)
			{
				item = r.d(context);
				target = context.F(item);
			}
			if (v != null)
			{
				attr = v.d(context);
				// For example, "in.user" gives item "in" and attribute "user", and the default
				// message becomes "The user setting is required."
				if ((dot = attr.IndexOf('.')) >= 0)
				{
					item = LNG.M(attr, 0, dot);
					target = context.F(item);
					attr = LNG.F(attr, dot + 1);
				}
				else
				{
					if (r == null)
					{
						// A plain attr with no item is checked against context.g().
						target = context.g();
					}
				}
			}
			if (valid && target == null)
			{
				valid = false;
			}
			// The attribute tests run only when LDC.P(attr) is false. Otherwise only the target's
			// existence is checked.
			if (valid && !LDC.P(attr) && (target.w(attr) <= 0 || (valid && LDC.P(target.g(attr)))))
			{
				valid = false;
			}
			if (!valid)
			{
				string code = "rsb:validate";
				if (U != null)
				{
					code = U.d(context);
				}
				string message = "The ";
				if (LDC.P(attr))
				{
					message += item;
				}
				else
				{
					message += attr;
				}
				message += " setting is required.";
				if (C != null)
				{
					message = C.d(context);
				}
				throw new LVE(code, message, E);
			}
		}
	}
}
