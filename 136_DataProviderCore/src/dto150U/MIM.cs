/*
 * Builds an rsb:equals condition from element attributes, filling inherited Maz fields and setting
 * M to "equals", or to "equalsignorecase" when the 'case' attribute asks for it.
 */
namespace dto150U
{
	using System;

	internal sealed class MIM : Maz
	{
		/// <summary>
		/// Raw 'case' text, read only in the constructor.
		/// </summary>
		private string caseMode = null;

		public MIM(MHH node)
		{
			bpn = node;
			this.P = null;
			Mxl attributes = bpn.cgk.V();
			while (attributes.GT())
			{
				MHv attribute = (MHv)attributes.Gj();
				string name = attribute.d();
				string value = attribute.l();
				if (MwB.k(name, "attr"))
				{
					this.D = new Max(value, bpn);
				}
				else if (MwB.k(name, "action"))
				{
					this.f = value;
				}
				else if (MwB.k(name, "item"))
				{
					B = new Max(value, bpn);
				}
				else if (MwB.k(name, "value"))
				{
					this.I = new Max(value, bpn);
				}
				else if (MwB.k(name, "case"))
				{
					caseMode = value;
				}
				else
				{
					throw new MfY("rsb:equals", "Unknown attribute " + name + ".", bpn);
				}
			}
			M = "equals";
			// The value is lowered before comparing, so "Ignore" or "INSENSITIVE" select the
			// ignore-case mode; any other value, e.g. "sensitive", keeps "equals".
			if ((caseMode != null) && (caseMode.ToLower().Equals("ignore") || caseMode.ToLower().Equals("insensitive")))
			{
				M = "equalsignorecase";
			}
			if ((this.D == null) || (this.I == null))
			{
				throw new MfY("rsb:equals", "Attribute 'attr' and 'value' must be specified for rsb:equal.", bpn);
			}
		}
	}
}
