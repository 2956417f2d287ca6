/*
 * Builds an rsb:notequals condition: the 'attr', 'value', 'item' and 'action' attributes fill
 * inherited Maz fields, and M is set to "notequals".
 */
namespace dto150U
{
	using System;

	internal sealed class MIK : Maz
	{
		public MIK(MHH node)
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
				else if (MwB.k(name, "value"))
				{
					this.I = new Max(value, bpn);
				}
				else if (MwB.k(name, "item"))
				{
					B = new Max(value, bpn);
				}
				else if (MwB.k(name, "action"))
				{
					this.f = value;
				}
				else
				{
					throw new MfY("rsb:notequals", "Unknown attribute " + name + ".", bpn);
				}
			}
			M = "notequals";
			// Both 'attr' and 'value' are required; 'item' and 'action' are optional.
			if ((this.D == null) || (this.I == null))
			{
				throw new MfY("rsb:notequals", "Attribute 'attr' and 'value' must be specified for rsb:notequal.", bpn);
			}
		}
	}
}
