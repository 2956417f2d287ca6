/*
 * Base string field holding the current and original text, an optional length limit where 0 means
 * unlimited, and wasSet, which keeps an empty value in the XML output. Caller input and parsed
 * input both go through SetLimitedValue, which subclasses override to add format checks.
 */
namespace QuickBooksAdapter
{
    using System;
    internal class StringField : FieldDescriptor
    {
        protected internal string value;
        protected internal string originalValue;
        protected internal int maxLength;
        internal bool wasSet;

        internal StringField()
        {
        }

        internal StringField(object owner, string initialValue, string name, string tagName, int access, int kind, int flags) : base(owner, name, tagName, access, kind, flags)
        {
            this.value = initialValue;
            this.originalValue = initialValue;
            this.maxLength = 0;
            this.wasSet = true;
        }

        internal StringField(object owner, string initialValue, string name, string tagName, int access, int kind, int flags, int maxLength) : base(owner, name, tagName, access, kind, flags)
        {
            this.value = initialValue;
            this.originalValue = initialValue;
            this.maxLength = maxLength;
            this.wasSet = true;
        }

        /// <summary>
        /// Null becomes "". With limit enforcement on, text that is too long is cut to maxLength
        /// and stored before the exception is raised. With a limit of 5, "abcdefg" leaves "abcde"
        /// behind and throws code 0x65.
        /// </summary>
        internal virtual void SetLimitedValue(string text)
        {
            if (text == null)
            {
                this.value = "";
            }
            else if (!base.IsEnforceMaxLength())
            {
                this.value = text;
            }
            else if ((text.Length <= this.maxLength) || (this.maxLength == 0))
            {
                this.value = text;
            }
            else
            {
                this.value = StringUtil.Substring(text, 0, this.maxLength);
                throw new RequestException(0x65, "String " + text + " too long. Maximum length: " + this.maxLength);
            }
        }

        /// <summary>
        /// Sets the base change flag first, so the flag stays set even if the value is rejected.
        /// </summary>
        internal void Assign(string text)
        {
            this.SetChanged(true);
            this.SetLimitedValue(text);
        }

        internal override void ParseValue(string text)
        {
            this.SetLimitedValue(text);
        }

        internal string GetValue() => 
            this.value;

        internal override string GetRawValue() => 
            this.value;

        internal string GetOriginalValue() => 
            this.originalValue;

        internal override bool IsModified() => 
            !this.value.Equals(this.originalValue);

        /// <summary>
        /// Text is XML-escaped. While wasSet is true, an empty value is still written as an empty
        /// element.
        /// </summary>
        internal override string ToXmlElement() => 
            (!this.IsSet() && (this.value.Length <= 0)) ? "" : ("<" + this.GetTagName() + ">" + QbXmlParser.EscapeXml(this.value) + "</" + this.GetTagName() + ">");

        public bool IsSet() => 
            this.wasSet;

        public void SetWasSet(bool set)
        {
            this.wasSet = set;
        }
    }
}
