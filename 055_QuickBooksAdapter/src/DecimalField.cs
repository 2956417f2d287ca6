/*
 * Keeps a decimal amount as the caller's own text and uses float parsing only to reject text that
 * is not a number. Because the text itself is stored and compared, IsModified treats "1.0" and "1"
 * as different.
 */
namespace QuickBooksAdapter
{
    using System;
    internal sealed class DecimalField : FieldDescriptor
    {
        protected internal string value;
        protected internal string originalValue;

        internal DecimalField()
        {
        }

        internal DecimalField(object owner, string initialValue, string name, string tagName, int access, int kind, int flags) : base(owner, name, tagName, access, kind, flags)
        {
            this.value = initialValue;
            this.originalValue = initialValue;
        }

        /// <summary>
        /// Sets the base change flag before parsing, so the flag stays set even when the text is
        /// rejected.
        /// </summary>
        internal void Assign(string text)
        {
            this.SetChanged(true);
            this.SetValue(text);
        }

        /// <summary>
        /// Null or empty text clears the value to "". float.Parse uses the current culture, so the
        /// accepted separators depend on machine settings. Rejected text leaves the previous value
        /// in place.
        /// </summary>
        internal override void ParseValue(string text)
        {
            if ((text == null) || text.Equals(""))
            {
                this.value = "";
            }
            else
            {
                try
                {
                    float parsed = float.Parse(text);
                }
                catch (FormatException)
                {
                    throw new RequestException(0x6c, "Internal Error: Failure to parse float " + text);
                }
                this.value = text;
            }
        }

        internal void SetValue(string text)
        {
            this.ParseValue(text);
        }

        internal string GetValue() => 
            this.value;

        internal string GetOriginalValue() => 
            this.originalValue;

        internal override string GetRawValue() => 
            this.value;

        internal override bool IsModified() => 
            !this.value.Equals(this.originalValue);

        internal override string ToXmlElement() => 
            ("<" + this.GetTagName() + ">" + this.value + "</" + this.GetTagName() + ">");
    }
}
