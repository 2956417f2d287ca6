/*
 * Enumerated field that stores an option index in the inherited int value; options holds the text
 * for each index, and index 0 is reserved for the empty choice. Input text is matched to an index,
 * and on output the index is turned back into text. wasSet, read through GetValue, decides whether
 * an empty choice is still written to XML.
 */
namespace QuickBooksAdapter
{
    using System;
    using System.Data;
    internal sealed class EnumField : IntField
    {
        internal string[] options;
        internal int maxIndex;
        internal bool wasSet;

        internal EnumField(object owner, int initialValue, string name, string tagName, int access, int kind, int flags, int maxIndex) : base(owner, initialValue, name, tagName, access, kind, flags)
        {
            // Every slot from 1 to maxIndex must be filled with SetOption before ParseValue runs,
            // because matching calls Equals on each entry.
            this.options = new string[maxIndex + 1];
            this.options[0] = "";
            this.maxIndex = maxIndex;
            this.wasSet = true;
        }

        internal void SetOption(string option, int index)
        {
            this.options[index] = option;
        }

        internal override string GetRawValue() => 
            ((base.value >= 0) && (base.value <= this.maxIndex)) ? this.options[base.value] : "Internal error! Malformed enumerated field!";

        internal override void AssignValue(int newValue)
        {
            if ((newValue < 0) || (newValue > this.maxIndex))
            {
                throw new RequestException(0x68, "Illegal value " + newValue + " for enumerated field " + this.GetTagName());
            }
            base.SetChanged(true);
            this.SetValue(newValue);
        }

        /// <summary>
        /// Empty text is ignored. Option text is matched exactly first, then the trimmed text is
        /// tried as an index. With options "", "Daily" and "Weekly", "Weekly" gives 2 and "1" gives
        /// 1. "3" is stored and then fails the range check.
        /// </summary>
        internal override void ParseValue(string text)
        {
            if (!text.Equals(""))
            {
                bool found = false;
                for (int i = 0; i < (this.maxIndex + 1); i++)
                {
                    if (this.options[i].Equals(text))
                    {
                        found = true;
                        base.value = i;
                        break;
                    }
                }
                if (!found)
                {
                    try
                    {
                        base.value = int.Parse(text.Trim());
                    }
                    catch (FormatException)
                    {
                        base.value = 0;
                        throw new RequestException(0x68, "Unrecognized value " + text + " in enumerated field " + this.GetTagName());
                    }
                }
                if ((base.value < 0) || (base.value > this.maxIndex))
                {
                    throw new RequestException(0x68, "Illegal value " + text + " for enumerated field " + this.GetTagName());
                }
            }
        }

        /// <summary>
        /// The element is left out only when wasSet is false and the current option text is empty.
        /// </summary>
        internal override string ToXmlElement() => 
            (!this.GetValue() && (this.GetRawValue().Length <= 0)) ? "" : ("<" + this.GetTagName() + ">" + this.GetRawValue() + "</" + this.GetTagName() + ">");

        public bool GetValue() => 
            this.wasSet;

        public void SetWasSet(bool set)
        {
            this.wasSet = set;
        }
    }
}
