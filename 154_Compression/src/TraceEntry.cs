/*
 * Models one level of the trace stack as a node that links only upward, to its parent. AddChild
 * creates a node that points at this one, and TracingWriter walks back up through GetParentCopy
 * when a level ends. ToString renders the ordinal text, followed by the bracketed description and
 * the operation's text when they are present. NamedSource exposes a stored name.
 */
namespace Compression
{
    sealed class TraceEntry
    {
        public TraceEntry(IOperation operation, string description, int ordinal) : this(operation, description, null, ordinal)
        {
        }

        private TraceEntry(IOperation operation, string description, TraceEntry parent, int ordinal)
        {
            this.operation = operation;
            this.description = description;
            this.parent = parent;
            this.ordinal = ordinal;
        }

        public int GetOrdinal()
        {
            int result = ordinal;

            return result;
        }

        public string GetOrdinalText()
        {
            string result = StringUtil.Pk(ordinal);

            return result;
        }

        public string GetDescription()
        {
            string result = description;

            return result;
        }

        public TraceEntry GetParent()
        {
            TraceEntry result = parent;

            return result;
        }

        public TraceEntry AddChild(IOperation operation, string description, int ordinal)
        {
            // The parent keeps no list of its children; the new node is reachable only through the
            // returned reference.
            TraceEntry result = new TraceEntry(operation, description, this, ordinal);

            return result;
        }

        public TraceEntry GetParentCopy()
        {
            TraceEntry result = parent;

            return result;
        }

        public override string ToString()
        {
            string query = operation != null ? operation.ToString() : "";
            string text;
            bool isEmpty;

            // Example: ordinal text T with description 'load' and no operation gives 'T: [load]'.
            // An operation adds a carriage return, a line feed, a tab and '(query): ' before its
            // text.
            text = GetOrdinalText();

            isEmpty = StringUtil.Ts(description);

            if (!isEmpty)
            {
                text = text + ": [" + description + "]";
            }

            isEmpty = StringUtil.Ts(query);

            if (!isEmpty)
            {
                text = text + "\r\n\t(query): " + query;
            }

            return text;
        }

        private TraceEntry parent;
        private IOperation operation;
        private int ordinal;
        private string description;
    }

    class NamedSource : PZb
    {
        public string GetName()
        {
            string result = name;

            return result;
        }

        private string name;
    }
}
