using System;

namespace soltabex
{
	/// <summary>
	/// The HCheckAction class represents the <u>rsb:check</u> action. <u>rsb:check</u> is
	/// used to validate variables and enable/disable paragraphs based on conditions. 
	/// Conditions can be arbitrarily nested <u>rsb:check</u> actions and also <u>rsb:equals</u> actions,
	/// <u>rsb:notnull</u>, actions, and <u>rsb:notequals</u> actions.
	/// 
	/// Here is how to use the <u>rsb:check</u> action:
	/// 
	/// <SAMP>
	/// &lt;rsb:check attr="ObjField1"&gt;<BR>
	///		&lt;rsb:check attr="ObjField2"&gt;<BR>
	///			&lt;text&gt;Text to display&lt;/text&gt;<BR>
	///		&lt;/rsb:check&gt;<BR>
	///	&lt;/rsb:check&gt;
	/// </SAMP>
	/// </summary>
	internal sealed class HLO : HLa  
	{
		public HLO(HwB element)
		{
			S = element;
			g = null;
			HTF ai = S.l.l();
			while(ai.MP())
			{
				Hwj attr = (Hwj) ai.MQ();
				string attrname = attr.N();
				string val = attr.g();
				if(Hex.W(attrname, "attr"))
				{
					s = new HvP(val, S);
				}
				else if(Hex.W(attrname, "item"))
				{
					Y = new HvP(val, S);
				}
				else if(Hex.W(attrname, "action"))
				{
					p = val;
				}
				else if(Hex.W(attrname, "value"))
				{
					valueExpr = new HvP(val, S);
				}				
				else 
					throw new HOM("rsb:check", "Unknown attribute " + attrname + ".", S);
			}
			// The test mode is set after the attribute loop, so no attribute can override it; this
			// action always runs as a has-value check.
			V = "hasvalue";

            // At least one of 'attr' or 'value' is required; 'item' alone is not enough for
            // rsb:check.
            if (s == null && valueExpr == null)
                throw new HOM("rsb:check", "Attribute 'attr' or 'value' must be specified for rsb:check.", S);
            // 'value' and 'attr' are mutually exclusive, because a 'value' check evaluates an
            // expression instead of looking up a variable.
            if (valueExpr != null && (s != null || j != null))
                throw new HOM("rsb:check", "If 'value' is specified 'attr' may not be specfied in rsb:check.", S);
        }

		/// <summary>
		/// Without 'value', the has-value test comes from the base class. With 'value', the
		/// expression result alone decides which content runs.
		/// </summary>
		public override void MB(HLC cd)
		{
            if (valueExpr == null)
                base.MB(cd);
            else
            {
                string val = valueExpr.Y(cd);
                // An empty result or "false" (compared through Hex.W) counts as false. Any other
                // text, such as "0" or "no", counts as true and runs the children.
                if (!(val.Equals("") || Hex.W(val, "false")))
                {
                    HTG cs = S.d();
                    HTF cdc = cs.l();
                    while (cdc.MP())
                    {
                        HwB childE = (HwB)cdc.MQ();
                        // Child elements with no action attached are skipped rather than treated
                        // as an error.
                        HOs childS = (HOs)childE.e;
                        if (childS != null)
                            childS.MB(cd);
                    }
                }
                else if (g != null)
                    g.MB(cd);
            }
        }
        // the expression given in the 'value' attribute
        private HvP valueExpr = null;
    }
}
