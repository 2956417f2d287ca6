/*
 * Boolean field with a third, unset state: 0 means no value, 1 means true and 2 means false.
 * Parsing reads only the first character, so "Tuesday" becomes true. Output is "true", "false" or
 * an empty string.
 */
namespace QuickBooksAdapter
{
    internal sealed class TriStateField : FieldDescriptor
    {
        private int value = 0;
        private int originalValue = 0;

        internal TriStateField()
        {
        }

        internal TriStateField(object owner, int initialValue, string name, string tagName, int access, int kind, int flags) : base(owner, name, tagName, access, kind, flags)
        {
            this.value = initialValue;
            this.originalValue = initialValue;
        }

        /// <summary>
        /// Values outside 0 to 2 raise code 0x68. Otherwise the change flag follows IsModified, so
        /// it is set for 1 or 2 and cleared for 0.
        /// </summary>
        internal void SetState(int state)
        {
            if ((state < 0) || (state >= 3))
            {
                throw new RequestException(0x68, "Illegal value " + state + " for enumerated field " + this.GetTagName());
            }
            this.value = state;
            this.SetChanged(this.IsModified());
        }

        internal override void ParseValue(string text)
        {
            // Null or empty text resets the field to unset instead of keeping the previous state.
            if ((text == null) || (text.Length == 0))
            {
                this.value = 0;
            }
            else
            {
                switch (text[0])
                {
                    case '1':
                    case 'T':
                    case 't':
                        this.value = 1;
                        break;

                    case '0':
                    case 'F':
                    case 'f':
                        this.value = 2;
                        break;

                    default:
                        throw new RequestException(0x6b, "Failure to parse " + text + " as boolean (must be 'true' or 'false')");
                }
            }
        }

        internal override string GetRawValue()
        {
            switch (this.value)
            {
                case 0:
                    return "";

                case 1:
                    return "true";

                case 2:
                    return "false";
            }
            return "";
        }

        internal int GetState() => 
            this.value;

        /// <summary>
        /// Any set state counts as modified, whatever the original value was.
        /// </summary>
        internal override bool IsModified() => 
            this.value > 0;

        /// <summary>
        /// The element is always written, and it is empty when the field is unset.
        /// </summary>
        internal override string ToXmlElement() => 
            ("<" + this.GetTagName() + ">" + this.GetRawValue() + "</" + this.GetTagName() + ">");
    }
}
