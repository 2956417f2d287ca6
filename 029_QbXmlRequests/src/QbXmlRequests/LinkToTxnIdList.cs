/*
 * Holds a list of LinkToTxnID string fields plus a cursor, currentIndex, that GetCurrent and
 * SetExtraVersion use to read and write one entry. Lines are created in the constructor and
 * appended from raw XML by AddLine. EnsureCount pads the list with blank fields when SetAt targets
 * an index past the end. BuildXml emits only entries that have a value, each built with the list's
 * current context.
 */
using System;

namespace QbXmlRequests
{
    internal sealed class LinkToTxnIdList : LineContainer
    {
        public LinkToTxnIdList(object owner, string prefix, string name, string xmlName, string itemName, int mode, int category, int flags) : base(owner, prefix, name, xmlName, itemName, mode, category, flags)
        {
            this.currentIndex = 0;
            this.Lines = new ObjectList();
        }
        internal override string BuildXml()
        {
            string result;
            if (this.Lines == null)
            {
                result = "";
            }
            else
            {
                string text = "";
                for (int i = 0; i < this.Lines.m(); i++)
                {
                    StringField field = (StringField)this.Lines.A(i);
                    if (field.HasAnyValue())
                    {
                        field.currentContext = this.currentContext;
                        text += field.BuildXml();
                    }
                }
                result = text;
            }
            return result;
        }
        public override void AddLine(string text)
        {
            // Each call appends a line to the list, creating the list first if it is absent.
            if (this.Lines == null)
            {
                this.Lines = new ObjectList();
            }
            // New entries take base.GetValueCode, not this class's GetValueCode, which returns the
            // line count.
            StringField field = new StringField(this.GetOwner(), "", "LinkToTxnID", "LinkToTxnID", base.GetValueCode(), this.GetAlternateCode(), this.GetCategory());
            string str = "<" + field.GetDisplayName() + ">";
            string str2 = "</" + field.GetDisplayName() + ">";
            // The start index points just past the opening tag and the end index at the start of
            // the closing tag. If the opening tag is missing, IndexOf returns -1, so the start
            // becomes the tag length minus one.
            int num = text.IndexOf(str) + str.Length;
            int num2 = text.IndexOf(str2);
            field.SetValue(StringUtil.V(text, num, num2));
            this.Lines.Add(field);
        }
        public string GetCurrent()
        {
            string result = this.GetAt(this.currentIndex);
            return result;
        }
        public string GetAt(int index)
        {
            string result;
            // An index at or past the count gives "" rather than failing.
            if (index < this.Lines.m())
            {
                result = ((StringField)this.Lines.k(index)).t();
            }
            else
            {
                result = "";
            }
            return result;
        }
        public void SetExtraVersion(string value)
        {
            this.SetAt(this.currentIndex, value);
        }
        public void SetAt(int index, string value)
        {
            // Writing past the end first grows the list to index + 1 entries. With 2 entries,
            // SetAt(4, v) adds blank fields at 2, 3 and 4 and then writes to the last one.
            if (index >= this.Lines.m())
            {
                this.EnsureCount(index + 1);
            }
            ((StringField)this.Lines.k(index)).U(value);
        }
        public void EnsureCount(int count)
        {
            // A smaller count is passed to Lines.t. Otherwise blank fields are appended until the
            // count is reached, so a count equal to the current size changes nothing.
            if (count < this.Lines.m())
            {
                this.Lines.t(count);
            }
            else
            {
                while (this.Lines.m() < count)
                {
                    StringField value = new StringField(this.GetOwner(), "", "LinkToTxnID", "LinkToTxnID", base.GetValueCode(), this.GetAlternateCode(), this.GetCategory());
                    this.Lines.Add(value);
                }
            }
        }
        public int IsValidated()
        {
            int index = this.currentIndex;
            return index;
        }
        public void SetIndex(int index)
        {
            this.currentIndex = index;
        }
        /// <summary>
        /// Hides the base GetValueCode and returns the line count. That is why AddLine and
        /// EnsureCount call base.GetValueCode explicitly.
        /// </summary>
        public int GetValueCode()
        {
            int result = this.Lines.m();
            return result;
        }
        private int currentIndex = 0;
    }
}
