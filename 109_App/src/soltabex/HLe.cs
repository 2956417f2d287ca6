/*
 * Registers a library import with the runtime context. The constructor parses and checks the lib,
 * prefix and ns attributes. MB evaluates them on each run and hands them to the context's eR call.
 */
using System;
using System.Web;

namespace soltabex
{
	/// <summary>
	/// Represents the rsb:import action.
	/// </summary>
	internal sealed class HLe : HOs
	{
		public HLe(HwB ele)
		{
            I = ele;
			HLy.p(ele.v());
			HTF ai = I.l.l();
			while(ai.MP())
			{
				Hwj e1 = (Hwj) ai.MQ();
				string attrname = e1.N();
				string val = e1.g();
				if(Hex.W(attrname, "lib"))
					libExpr = new HvP(val, I);
				else if(Hex.W(attrname, "prefix"))
					prefixExpr = new HvP(val, I);
				else if(Hex.W(attrname, "ns"))
					nsExpr = new HvP(val, I);
				else 
					throw new HOM("rsb:import", "Unknown attribute " + attrname + ".", I);
			}

			if(libExpr == null)
                throw new HOM("rsb:import", "Attribute 'lib' must be specified for rsb:import.", I);
            // A prefix is accepted only together with ns, while ns may appear on its own.
            if ((prefixExpr != null) && (nsExpr == null))
                throw new HOM("rsb:import", "Attribute 'ns' must be specified with the 'prefix' attribute in rsb:import.", I);
		}

		public void MB(HLC cd) 
		{
			HQQ cc = cd.N();
			// When ns or prefix is absent, null is passed in its place.
			cc.eR(libExpr.Y(cd), ((nsExpr != null) ? nsExpr.Y(cd) : null), ((prefixExpr != null) ? prefixExpr.Y(cd) : null));
		}

        private HvP libExpr;
        protected internal HwB I;
        private HvP prefixExpr;
        private HvP nsExpr;
    }
}
