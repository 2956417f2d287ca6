/*
 * Builds an rsb:notnull condition from element attributes, filling inherited Maz fields and
 * setting M to "notnull".
 */
namespace dto150U
{
	using System;

	internal sealed class MIn : Maz
	{
		public MIn(MHH node)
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
				else
				{
					throw new MfY("rsb:notnull", "Unknown attribute " + name + ".", bpn);
				}
			}
			M = "notnull";
			// Construction succeeds if either 'attr' or 'item' is present.
			if ((this.D == null) && (B == null))
			{
				throw new MfY("rsb:notnull", "Attribute 'attr' must be specified for rsb:notnull.", bpn);
			}
		}
	}
}
