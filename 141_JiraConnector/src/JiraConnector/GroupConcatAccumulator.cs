/*
 * Builds a delimited string from appended values. Each item is turned into text, a separator taken
 * from the first extra argument goes between items, and RawValue exposes the buffer. The buffer is
 * created on the first append, so the result stays null until then, and a reset empties it without
 * making it null again.
 */
namespace JiraConnector
{
    internal sealed class GroupConcatAccumulator : AccumulatorBase
    {
        private TextBuffer buffer;

        // True when the buffer was emptied by a reset and no item has been appended since.
        private bool emptied;

        public GroupConcatAccumulator() : base(null)
        {
        }

        /// <summary>
        /// Null values give null, string-typed values return their raw string, and anything else
        /// goes through the context's formatter.
        /// </summary>
        private string FormatItem(IValue item, IEvalContext context)
        {
            if (item.IsNull())
            {
                return null;
            }

            if (item.GetValueType() == ValueBase.ValueKinds.String.GetTypeId())
            {
                return (string)item.RawValue();
            }

            return context.GetFormatter(true).Format(item.RawValue());
        }

        /// <summary>
        /// No separator precedes the first item ever appended or the first item after a reset.
        /// Otherwise the separator is the formatted first argument, falling back to a comma when
        /// there are no arguments or the argument formats to null. For example, items a and b with
        /// argument '; ' give a; b, and with no arguments give a,b.
        /// </summary>
        public void AppendItem(IValue item, EntryList<IValue> arguments, IEvalContext context)
        {
            string text = FormatItem(item, context);
            if (buffer == null)
            {
                buffer = new TextBuffer();
            }
            else if (emptied)
            {
                emptied = false;
            }
            else
            {
                string separator = null;
                if (arguments != null && arguments.Size() > 0)
                {
                    IValue separatorValue = arguments.GetAt(0);
                    separator = FormatItem(separatorValue, context);
                    if (separator == null)
                    {
                        separator = ",";
                    }
                }

                buffer.Append(separator == null ? "," : separator);
            }

            buffer.Append(text);
        }

        /// <summary>
        /// Copies the buffered text and the emptied flag; an accumulator that never received an
        /// item clones as still null.
        /// </summary>
        protected override AccumulatorBase CloneEmpty()
        {
            GroupConcatAccumulator copy = new GroupConcatAccumulator();
            if (buffer != null)
            {
                copy.buffer = new TextBuffer();
                copy.buffer.Append(buffer.ToString());
                copy.emptied = emptied;
            }

            return copy;
        }

        /// <summary>
        /// Keeps the buffer object, so after a reset RawValue returns an empty string rather than
        /// null.
        /// </summary>
        protected override void ResetState()
        {
            if (buffer != null)
            {
                buffer.SetLength(0);
                emptied = true;
            }
        }

        public override bool IsNull()
        {
            return buffer == null;
        }

        /// <summary>
        /// Ignored, because the value lives only in the buffer.
        /// </summary>
        public override void SetRaw(object value)
        {
        }

        public override object RawValue()
        {
            return IsNull() ? null : buffer.ToString();
        }
    }
}
