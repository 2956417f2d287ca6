/*
 * Reference to another record by ListID, full name or both; the constructor's initial value marks
 * a part as absent. Each setter stores one part and resets the other to that empty value, while
 * ParseValue can fill both from returned XML. ToXmlElement writes a single child element chosen by
 * PreferFullName. IsModified is true when either part differs from the empty value.
 */
namespace QuickBooksAdapter
{
    using System;
    internal sealed class ReferenceField : FieldDescriptor
    {
        private string listId;
        private string fullName;
        private string emptyValue;

        internal ReferenceField(object owner, string initialValue, string name, string tagName, int access, int kind, int flags) : base(owner, name, tagName, access, kind, flags)
        {
            this.listId = initialValue;
            this.fullName = initialValue;
            this.emptyValue = initialValue;
        }

        internal void SetListId(string id)
        {
            if (id == null)
            {
                id = "";
            }
            this.listId = id;
            this.fullName = this.emptyValue;
            this.SetChanged(true);
        }

        internal void SetFullName(string name)
        {
            if (name == null)
            {
                name = "";
            }
            this.listId = this.emptyValue;
            this.fullName = name;
            this.SetChanged(true);
        }

        internal string GetListId() => 
            this.listId;

        internal string GetFullName() => 
            this.fullName;

        /// <summary>
        /// Both parts are cleared before reading. The offsets 8 and 10 are the lengths of
        /// "&lt;ListID&gt;" and "&lt;FullName&gt;", so "&lt;ListID&gt;ABC&lt;/ListID&gt;" yields
        /// "ABC". The full name is unescaped, while the ListID is taken as-is. A missing closing
        /// tag leaves that part empty.
        /// </summary>
        internal override void ParseValue(string text)
        {
            this.listId = this.emptyValue;
            this.fullName = this.emptyValue;
            if (!text.Equals(""))
            {
                int start = (text = text.Trim()).IndexOf("<ListID>");
                if (start != -1)
                {
                    int listIdEnd = text.IndexOf("</ListID>");
                    if (listIdEnd != -1)
                    {
                        this.listId = StringUtil.Substring(text, start + 8, listIdEnd);
                    }
                }
                start = text.IndexOf("<FullName>");
                if (start != -1)
                {
                    int fullNameEnd = text.IndexOf("</FullName>");
                    if (fullNameEnd != -1)
                    {
                        this.fullName = QbXmlParser.UnescapeXml(StringUtil.Substring(text, start + 10, fullNameEnd));
                    }
                }
            }
        }

        /// <summary>
        /// The raw form is the full XML element; an AccountingException while building it gives "".
        /// </summary>
        internal override string GetRawValue()
        {
            try
            {
                return this.ToXmlElement();
            }
            catch (AccountingException)
            {
                return "";
            }
        }

        internal override bool IsModified() => 
            (!this.listId.Equals(this.emptyValue) || !this.fullName.Equals(this.emptyValue)) ? true : false;

        /// <summary>
        /// Writes the preferred identifier when present, and otherwise the other one, even if that
        /// is empty too.
        /// </summary>
        internal override string ToXmlElement()
        {
            string xml = "<" + this.GetTagName() + ">";
            if (this.PreferFullName())
            {
                if (!this.fullName.Equals(this.emptyValue))
                {
                    xml = xml + "<FullName>" + QbXmlParser.EscapeXml(this.fullName) + "</FullName>";
                }
                else
                {
                    xml = xml + "<ListID>" + this.listId + "</ListID>";
                }
            }
            else
            {
                if (!this.listId.Equals(this.emptyValue))
                {
                    xml = xml + "<ListID>" + this.listId + "</ListID>";
                }
                else
                {
                    xml = xml + "<FullName>" + QbXmlParser.EscapeXml(this.fullName) + "</FullName>";
                }
            }
            return (xml + "</" + this.GetTagName() + ">");
        }
    }
}
