/*
 * Turns an rsb:check element into a condition: its attributes fill the inherited Maz fields and M
 * becomes "hasvalue". At run time oE either uses the base evaluation or, when 'value' was given,
 * evaluates that expression and runs the child tags if the result counts as true, or P if it does
 * not.
 */
namespace dto150U
{
	using System;

	internal sealed class MIE : Maz
	{
		/// <summary>
		/// Set only by the 'value' attribute; when non-null, oE skips the base evaluation entirely.
		/// </summary>
		private Max valueExpr = null;

		public MIE(MHH node)
		{
			bpn = node;
			this.P = null;
			Mxl attributes = bpn.cgk.V();
			// Each attribute goes to one field; any name other than the four handled here aborts
			// construction with MfY.
			while (attributes.GT())
			{
				MHv attribute = (MHv)attributes.Gj();
				string name = attribute.d();
				string value = attribute.l();
				if (MwB.k(name, "attr"))
				{
					this.D = new Max(value, bpn);
				}
				else if (MwB.k(name, "item"))
				{
					B = new Max(value, bpn);
				}
				else if (MwB.k(name, "action"))
				{
					this.f = value;
				}
				else if (MwB.k(name, "value"))
				{
					valueExpr = new Max(value, bpn);
				}
				else
				{
					throw new MfY("rsb:check", "Unknown attribute " + name + ".", bpn);
				}
			}
			M = "hasvalue";
			// At least one of 'attr' or 'value' is required, but the next check rejects having
			// both.
			if ((this.D == null) && (valueExpr == null))
			{
				throw new MfY("rsb:check", "Attribute 'attr' or 'value' must be specified for rsb:check.", bpn);
			}
			if ((valueExpr != null) && ((this.D != null) || (this.c != null)))
			{
				throw new MfY("rsb:check", "If 'value' is specified 'attr' may not be specfied in rsb:check.", bpn);
			}
		}

		public override void oE(MIw context)
		{
			if (valueExpr == null)
			{
				base.oE(context);
			}
			else
			{
				string text = valueExpr.W(context);
				// Empty text, or text matching "false" under MwB.k, counts as false; any other
				// result, e.g. "0", runs the children.
				if (!text.Equals("") && !MwB.k(text, "false"))
				{
					MxU children = bpn.X();
					Mxl enumerator = children.V();
					while (enumerator.GT())
					{
						MHH child = (MHH)enumerator.Gj();
						MQt tag = (MQt)child.cgo;
						// Children with no MQt attached in cgo are skipped.
						if (tag != null)
						{
							tag.oE(context);
						}
					}
				}
				else if (this.P != null)
				{
					// P is nulled in the constructor, so while it stays null a false value does
					// nothing.
					this.P.oE(context);
				}
			}
		}
	}
}
