using System;

namespace soltabex
{
	/// <summary>
	/// The HEqualsAction class represents the <u>rsb:equals</u> action and its related processes.
	/// 
	/// Here is an example of how <u>rsb:equals</u> is used to compare an attribute with a value:
	/// 
	/// <SAMP>
	/// &lt;rsb:equals attr="State" value="NJ"&gt;<BR>
	///		&lt;text&gt;The person is from NJ.&lt;/text&gt;<BR>
	///	&lt;/rsb:equals&gt;
	/// </SAMP>
	/// 
	/// <B>Notes</B>
	/// 
	/// There is an optional attribute, 'case', that will cause the comparison
	/// to be case-insensitive.
	/// 
	/// Here is how it is used:
	/// 
	/// <SAMP>
	/// &lt;rsb:equals attr="State" value="NJ" case="ignore"&gt;<BR>
	///		&lt;text&gt;The person is from NJ.&lt;/text&gt;<BR>
	///	&lt;/rsb:equals&gt;
	/// </SAMP>
	///	
	/// Alternate values that can be plugged into the 'case' are: 
	/// 
	/// <UL>
	/// <LI>ignore
	/// <LI>insensitive
	/// </UL>
	/// 
	/// <P>
	/// Other attributes that can be used with the rsb:equals action are
	/// 
	/// <UL>
	/// 
	/// <LI>'item'</LI>
	/// <P>
	/// This may be used to specify a sub item. A typical situation would be a request variable is 
	/// available with the name 'Ingredient' and multiple ingredients may be passed in the request.
	/// (such as is created from a multiple select).  item= can then be used to specify the 
	/// item of interest. So, for a multiple select request variable Ingredient, you can have an 
	/// rsb:if statement to check if it equals vinegar like this:
	/// <SAMP>
	/// &lt;rsb:if attr="Ingredient" item="Vinegar"&gt;
	/// </SAMP>
	/// </P>
	/// This would allow you to take a desired action if the step had been built
	/// with a step that included an equals and thus was multiple.  Remember, a text
	/// action which doesn't qualify the name with an attribute or qualifies
	/// it with a step attribute exports the entire variable.
	/// 
	/// <P>For more information on item, see "Working with Multiple Selections".</P>
	/// 
	///</LI></UL></P>
	/// </summary>
	internal sealed class HLv : HLa
	{
		public HLv(HwB element)
		{
			S = element;
			g = null;
			HTF ai = S.l.l();
			while(ai.MP())
			{
				Hwj attr = (Hwj) ai.MQ();
				string attrname = attr.N();
				string val = attr.g();
				if(Hex.W(attrname,  "attr"))
					s = new HvP(val, S);
				else if(Hex.W(attrname, "action"))
					p = val;
				else if(Hex.W(attrname, "item"))
				{
					// 'item' narrows a multi-valued variable to one entry before comparing.
					Y = new HvP(val, S);
				}
				else if(Hex.W(attrname, "value"))
				{
					// 'value' is parsed as an expression like 'attr', so both sides are evaluated
					// at run time.
					n = new HvP(val, S);
				}
				else if(Hex.W(attrname, "case"))
				{
					caseOption = val;
				}
				else 
					throw new HOM("rsb:equals", "Unknown attribute " + attrname + ".", S);
			}
			// Exact comparison is the default; a recognised 'case' option switches it below.
			V = "equals";

            // Only "ignore" or "insensitive", in any letter case, turn on case-insensitive
            // comparison. Any other 'case' value is accepted silently and keeps the exact
            // comparison.
            if (caseOption != null && (caseOption.ToLower().Equals("ignore") || caseOption.ToLower().Equals("insensitive")))
                V = "equalsignorecase";

            // Both operands are required, so a missing 'attr' or 'value' fails when the element is
            // built rather than when the script runs.
            if (s == null || n == null)
                throw new HOM("rsb:equals", "Attribute 'attr' and 'value' must be specified for rsb:equal.", S);

		}

        private string caseOption = null;
	}
}
