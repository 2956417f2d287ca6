/*
 * Applies a block of "name = value" lines as a series of set operations, reporting errors under
 * the code rsb:setm. The constructor accepts only item and ns attributes and keeps the element's
 * text as the code. ExecuteSetCode splits that text into lines. It hands each pair to
 * SetElement.ApplySet through a new SetElement built from the item, the name as attr, the value
 * and the namespace.
 */
namespace DataAccess
{
    internal sealed class SetCodeBlockElement : Directive
    {
        private string itemName;
        private string namespaceName;
        private string code;
        private EvalContext node;

        public SetCodeBlockElement(EvalContext node)
        {
            this.node = node;
            string item = null, text = this.node.GetText(), ns = null;
            int count = 0;
            KeyEnumerator attributes = this.node.Attributes.Enumerate();
            while (attributes.HasNext())
            {
                NameValuePair pair = (NameValuePair)attributes.Next();
                string key = pair.GetName(), value = pair.GetValue();
                if (key.Equals("item"))
                {
                    item = value;
                }
                else if (key.Equals("ns"))
                {
                    ns = value;
                }
                else
                {
                    // Any attribute other than item and ns is rejected when the script is built,
                    // not when it runs.
                    throw new ScriptException("rsb:setm", "Unknown attribute \"" + key + "\".", this.node);
                }
                count++;
            }
            this.Initialize(item, text, ns);
        }

        private void Initialize(string item, string text, string ns)
        {
            this.itemName = item;
            code = text;
            namespaceName = ns;
        }

        public void Execute(ScriptContext context)
        {
            context.CheckState();
            context.SetLine(node.LineNumber);
            ExecuteSetCode(this, context);
        }

        public static void ExecuteSetCode(SetCodeBlockElement element, ScriptContext context)
        {
            string newLine = "\r\n";
            // Lines are split on CRLF; bare LF line breaks are first turned into CRLF.
            string body = element.code == null ? null : element.code.Replace("\r\n", "\n").Replace("\n", newLine);
            string[] lines = StringHelper2.Split(body, newLine);
            if (lines != null)
            {
                for (int index = 0; index < lines.Length; index++)
                {
                    string line = lines[index];
                    if (StringHelper2.IsBlank(line))
                    {
                        continue;
                    }
                    int equalsPosition = line.IndexOf('=');
                    // A line with no '=', or one starting with '=' (an empty name), is an error.
                    // Only the first '=' splits, so "a = b=c" sets a to "b=c".
                    if (equalsPosition <= 0)
                    {
                        throw new ScriptException("rsb:setm", "Invalid set code: \"" + line + "\".", element.node);
                    }
                    string name = StringHelper.Substring(line, 0, equalsPosition).Trim(), value = StringHelper.SubstringFrom(line, equalsPosition + 1).Trim();
                    // A value opening with ''' may span lines: the following raw, untrimmed lines
                    // are joined with CRLF until one ends with '''. For "note = '''one" then
                    // "two'''" the value becomes "one\r\ntwo". Because index advances, joined
                    // lines are not parsed again as pairs. Without a closing ''', all remaining
                    // lines are swallowed and kept as they are.
                    if (value.StartsWith("'''"))
                    {
                        value = StringHelper.SubstringFrom(value, 3);
                        while (!value.EndsWith("'''") && index < lines.Length - 1)
                        {
                            value = value + newLine + lines[++index];
                        }
                        if (value.EndsWith("'''"))
                        {
                            value = StringHelper.Substring(value, 0, value.Length - 3);
                        }
                    }
                    else if (value.StartsWith("\""))
                    {
                        // A leading double quote is dropped, and a trailing one only if present;
                        // inner quotes stay. So "x" gives x, and "x also gives x.
                        value = StringHelper.SubstringFrom(value, 1);
                        if (value.EndsWith("\""))
                        {
                            value = StringHelper.Substring(value, 0, value.Length - 1);
                        }
                    }
                    try
                    {
                        // Each line is its own set, so earlier lines stay applied when a later one
                        // fails. The value is still an expression and is evaluated inside
                        // ApplySet, which also rejects a dotted name when item was given.
                        SetElement.ApplySet(new SetElement(element.itemName, name, value, element.namespaceName, null), context);
                    }
                    catch (ConversionException exception)
                    {
                        // Conversion failures are reported with the offending line; for a
                        // multi-line value this is only its first line.
                        throw new ScriptException("rsb:setm", "Failed to execute set code: \"" + line + "\". Error: " + StringHelper2.GetMessage(exception), element.node);
                    }
                }
            }
        }
    }
}
