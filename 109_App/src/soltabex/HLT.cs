using System;

namespace soltabex
{
	/// <summary>
	/// The HNullAction class represents the <u>rsb:null</u> action.
	/// 
	/// Here is an example of how rsb:null is used to verify that the 
	/// request does not contain an entry for the state:
	///
	/// <SAMP>
	/// &lt;rsb:null attr="state"&gt;<BR>
	///		&lt;text&gt;Please enter a state.&lt;/text&gt;<BR>
	///	&lt;/rsb:null&gt;
	/// </SAMP>
	/// 
	/// When used with single value request variables, rsb:null checks that the variables has no value, 
	/// making it especially suitable as a quick check to identify forms entries left blank, since all
	/// form entries are typically available as request variables.
	/// 
	/// For more advanced use with the results of multiple-selection request variables, see 
	/// “Working with Multiple Selections”.
	/// </summary>
	internal sealed class HLT : HLa
	{
		public HLT(HwB element)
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
				else if(Hex.W(attrname, "action"))
				{
					p = val;
				}
				else if(Hex.W(attrname, "item"))
				{
					Y = new HvP(val, S);
				}
				else 
					throw new HOM("rsb:notexist", "Unknown attribute " + attrname + ".", S);
			}
			// The test mode is fixed as "null" after parsing, so the content runs only when the
			// variable is absent or empty.
			V = "null";
            // Either 'attr' or 'item' satisfies this requirement, so an element with only 'item'
            // is accepted.
            if ((s == null) && (Y == null))
                throw new HOM("rsb:null", "Attribute 'attr' must be specified for rsb:null.", S);
        }
	}
}
