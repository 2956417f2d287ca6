/*
 * Raises a script error whose code, message and details come from attributes. Each attribute is an
 * expression, evaluated when the directive runs. Only code is required; message and details
 * default to empty expressions.
 */
namespace DataAccess
{
    internal sealed class ThrowElement : Directive
    {
        private ScriptExpression codeExpression;
        private ScriptExpression detailsExpression;
        private ScriptExpression messageExpression;
        private EvalContext node;

        public ThrowElement(EvalContext node)
        {
            this.node = node;
            int count = 0;
            KeyEnumerator attributes = this.node.Attributes.Enumerate();
            while (attributes.HasNext())
            {
                NameValuePair pair = (NameValuePair)attributes.Next();
                string key = pair.GetName(), value = pair.GetValue();
                if (key.Equals("code"))
                {
                    codeExpression = new ScriptExpression(value, this.node);
                }
                else if (key.StartsWith("desc") || key.StartsWith("mes"))
                {
                    // Prefix match: any key starting with desc or mes sets the message, and any
                    // starting with details sets the details. A later matching attribute replaces
                    // an earlier one.
                    this.messageExpression = new ScriptExpression(value, this.node);
                }
                else if (key.StartsWith("details"))
                {
                    detailsExpression = new ScriptExpression(value, this.node);
                }
                else
                {
                    throw new ScriptException("rsb:throw", "Unknown attribute " + key + ".", this.node);
                }
                count++;
            }
            if (codeExpression == null)
            {
                throw new ScriptException("rsb:throw", "Attribute code must be specified.", this.node);
            }
            if (this.messageExpression == null)
            {
                this.messageExpression = new ScriptExpression("", this.node);
            }
            if (detailsExpression == null)
            {
                detailsExpression = new ScriptExpression("", this.node);
            }
        }
        
        public void Execute(ScriptContext context)
        {
            context.CheckState();
            context.SetLine(node.LineNumber);
            // All three expressions are evaluated on every run, so one directive can raise
            // different codes and messages; the exception carries this node for its location.
            ScriptException exception = new ScriptException(codeExpression.Evaluate(context), this.messageExpression.Evaluate(context), node);
            exception.SetDetails(detailsExpression.Evaluate(context));
            throw exception;
        }
    }
}
