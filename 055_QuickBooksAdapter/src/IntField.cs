/*
 * Integer request field that keeps the current value and its starting value, so IsModified is a
 * direct comparison. SetValue stores the value silently, AssignValue also raises the base change
 * flag, and EnumField overrides AssignValue to add a range check.
 */
namespace QuickBooksAdapter
{
    using System;
    internal class IntField : FieldDescriptor
    {
        protected internal int value;
        protected internal int originalValue;

        internal IntField()
        {
        }

        internal IntField(object owner, int initialValue, string name, string tagName, int access, int kind, int flags) : base(owner, name, tagName, access, kind, flags)
        {
            this.value = initialValue;
            this.originalValue = initialValue;
        }

        internal void SetValue(int newValue)
        {
            this.value = newValue;
        }

        internal virtual void AssignValue(int newValue)
        {
            base.SetChanged(true);
            this.SetValue(newValue);
        }

        /// <summary>
        /// Empty text keeps the current value. Surrounding spaces are trimmed, and any other
        /// non-numeric text raises code 0x69 and leaves the value unchanged.
        /// </summary>
        internal override void ParseValue(string text)
        {
            if (!text.Equals(""))
            {
                try
                {
                    this.value = int.Parse(text.Trim());
                }
                catch (FormatException)
                {
                    throw new RequestException(0x69, "Failure to parse integer " + text);
                }
            }
        }

        internal override string GetRawValue() => 
            this.value.ToString();

        internal int GetValue() => 
            this.value;

        internal override bool IsModified() => 
            this.value != this.originalValue;

        internal override string ToXmlElement() => 
            ("<" + this.GetTagName() + ">" + this.value + "</" + this.GetTagName() + ">");
    }
}
