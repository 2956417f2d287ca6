using System;

namespace soltabex
{
	/// <summary>
	/// The HNotNullAction class represents the <u>rsb:notnull</u> action.  If an attribute is 
	/// defined (has length>0) then it is not null.
	/// 
	/// Here is an example of how rsb:notnull is used:
	/// 
	/// <SAMP>
	/// &lt;rsb:notnull attr="State"&gt;<BR>
	///		&lt;text&gt;The state was entered.&lt;/text&gt;<BR>
	///	&lt;/rsb:notnull&gt;
	/// </SAMP>
	/// 
	/// Attributes that can be used in rsb:notnull include:
	/// 
	/// <UL>
	/// <LI>item<LI>
	/// 
	///	<P>This may be used to specify a sub item. A typical situation would be a 
	///	request variable is available with the name 'Ingredient' and multiple 
	///	ingredients may be passed in the requeSt.  item= can then be used to specify 
	///	the	item of interest. So, for a multiple select request variable Ingredient, 
	///	you can have an rsb:if statement to check if not null like this:</P>
	///	<SAMP>
	///	&lt;rsb:if attr="Ingredient" item="Vinegar"&gt;
	///	</SAMP>
	///	<P>This would allow you to take a desired action if the step had been built.
	///	Remember, a text action which doesn't qualify the name with an attribute or 
	///	qualifies	it with a step attribute exports the entire variable.
	///	
	///	For more information on item, see <I>Working with Multiple Selections</I>.
	/// </LI>
	/// </UL>
	/// </summary>
	internal sealed class HLL : HLa
	{
		public HLL(HwB element)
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
					// 'item' selects one entry of a multi-valued variable for the presence test.
					Y = new HvP(val, S);
				}
				else 
					throw new HOM("rsb:notnull", "Unknown attribute " + attrname + ".", S);
			}
			// Like rsb:check, the test mode is fixed after parsing, so attribute order has no
			// effect.
			V = "notnull";

            // Either 'attr' or 'item' satisfies this check, despite the message, so an element
            // with only 'item' is accepted.
            if ((s == null) && (Y == null))
                throw new HOM("rsb:notnull", "Attribute 'attr' must be specified for rsb:notnull.", S);
        }
	}
}
