using System;

namespace soltabex
{
	/// <summary>
	/// The HNotEqualsAction class represents the <u>rsb:notequals</u> action and its related processes.
	/// 
	/// Here is an example of how <u>rsb:notequals</u> is used to compare an attribute with a value:
	/// 
	/// <SAMP>
	/// &lt;rsb:notequals attr="State" value="NJ"&gt;<BR>
	///		&lt;text&gt;The person isn't from NJ.&lt;/text&gt;<BR>
	///	&lt;/rsb:notequals&gt;
	/// </SAMP>
	/// 
	/// <P><u>'item'</u>
	/// This may be used to specify a sub item. A typical situation would be a request variable is available with the
	///	name 'Ingredient' and multiple ingredients may be passed in the request.  item= can then 
	///	be used to specify the item of interest. So, for a multiple select request variable
	///	Ingredient, you can have an rsb:if statement to check if it equals vinegar like this:
	/// <SAMP>
	///	&lt;rsb:if attr="Ingredient" item="Vinegar"&gt;
	/// </SAMP>
	///	This would allow you to take a desired action if the step had been built.  Remember, a 
	///	text action which doesn't qualify the name with an attribute or qualifies
	///	it with a step attribute exports the entire variable.
	///	
	///	For more information on item, see Working with Multiple Selections.
	/// 
	///	In the example
	/// 
	/// Action = 'rsb:notequals attr="State" value="NJ"&gt;
	/// 
	/// attr can be either the name of a request variable or a property of the current
	/// document.
	/// </summary>
    internal sealed class HLQ : HLa
    {
        public HLQ(HwB element)
        {
            S = element;
            g = null;
            HTF ai = S.l.l();
            while (ai.MP())
            {
                Hwj attr = (Hwj)ai.MQ();
                string attrname = attr.N();
                string val = attr.g();
                if (Hex.W(attrname, "attr"))
                {
                    s = new HvP(val, S);
                }
                else if (Hex.W(attrname, "value"))
                {
                    // 'value' is an expression evaluated at run time, not a literal.
                    n = new HvP(val, S);
                }
                else if (Hex.W(attrname, "item"))
                {
                    // 'item' picks one entry of a multi-valued request variable to compare.
                    Y = new HvP(val, S);
                }
                else if (Hex.W(attrname, "action"))
                {
                    p = val;
                }
                else
                    throw new HOM("rsb:notequals", "Unknown attribute " + attrname + ".", S);
            }
            // Unlike rsb:equals, this action has no 'case' attribute, so the comparison is always
            // in the exact mode.
            V = "notequals";
            // Both operands are required at build time, so a malformed element fails before any
            // script output is produced.
            if (s == null || n == null)
                throw new HOM("rsb:notequals", "Attribute 'attr' and 'value' must be specified for rsb:notequal.", S);
        }
    }
}
