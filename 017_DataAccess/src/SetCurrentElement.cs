/*
 * Variant of rsb:set, reported as rsb:setc, whose value is obtained without calling Evaluate. It
 * uses the node's text when there is no value attribute, and otherwise the value expression's
 * ToString.
 */
namespace DataAccess
{
    internal sealed class SetCurrentElement : SetElement
    {
        public SetCurrentElement(EvalContext node) : base(node)
        {
        }

        protected internal override string ElementName()
        {
            string name = "rsb:setc";
            return name;
        }

        protected internal override string ResolveValue(ScriptContext context)
        {
            // Stays empty when there is neither a value attribute nor a node.
            string result = ""; 
            if(ValueExpression==null && Node != null)
            {
                result = Node.GetText();
            }
            else if(ValueExpression != null)
            {
                result = ValueExpression.ToString();
            }
            string value = result;
            return value;
        }
    }
}
