/*
 * Holds one boolean value for a request field and tracks whether it has been written since
 * creation or since the last ClearModified call. Parsing accepts six exact spellings, but output
 * always uses "1" or "0", so a parsed "True" is written back as "1". The modified flag drives
 * IsModified, not a comparison with the starting value.
 */
namespace QuickBooksAdapter
{
    using System;
    internal sealed class BoolField : FieldDescriptor
    {
        private bool value;
        private bool originalValue;
        private bool modified;

        internal BoolField(object owner, bool initialValue, string name, string tagName, int access, int kind, int flags) : base(owner, name, tagName, access, kind, flags)
        {
            this.value = initialValue;
            this.originalValue = initialValue;
        }

        internal void AssignValue(bool newValue)
        {
            this.value = newValue;
            this.modified = true;
        }

        /// <summary>
        /// Sets the base change flag before storing, so both the base flag and the local modified
        /// flag end up true.
        /// </summary>
        internal void AssignWithFlag(bool newValue)
        {
            this.SetChanged(true);
            this.AssignValue(newValue);
        }

        /// <summary>
        /// Empty text leaves the value and the modified flag untouched. Matching is exact and
        /// case-sensitive, so "TRUE" or " true" falls through to the error.
        /// </summary>
        internal override void ParseValue(string text)
        {
            if (!text.Equals(""))
            {
                if (text.Equals("true"))
                {
                    this.value = true;
                }
                else if (text.Equals("True"))
                {
                    this.value = true;
                }
                else if (text.Equals("false"))
                {
                    this.value = false;
                }
                else if (text.Equals("False"))
                {
                    this.value = false;
                }
                else if (text.Equals("1"))
                {
                    this.value = true;
                }
                else
                {
                    if (!text.Equals("0"))
                    {
                        throw new RequestException(0x6b, "Failure to parse " + text + " as boolean (must be 'true' or 'false')");
                    }
                    this.value = false;
                }
                this.modified = true;
            }
        }

        internal override string GetRawValue()
        {
            if (this.value)
            {
                return "1";
            }
            return "0";
        }

        internal bool GetValue() => 
            this.value;

        /// <summary>
        /// True after any assignment or successful parse, even if the value is the same as at
        /// construction.
        /// </summary>
        internal override bool IsModified() => 
            this.modified;

        internal override string ToXmlElement() => 
            ("<" + this.GetTagName() + ">" + this.GetRawValue() + "</" + this.GetTagName() + ">");

        internal void ClearModified()
        {
            this.modified = false;
        }
    }
}
