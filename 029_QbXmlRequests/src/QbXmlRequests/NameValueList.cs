/*
 * Holds a list of ReferenceField entries whose element name is W. BuildXml serializes only entries
 * with a value, giving each the list's current context first. Entries come from raw text through
 * AddLine, or as blank padding from EnsureCount. SetNameAt and SetValueAt call EnsureCount when
 * the index is past the end. The constructor creates Lines and stores requestName.
 */
namespace QbXmlRequests
{
    internal sealed class NameValueList : LineContainer
    {
        public NameValueList(object owner, string requestName, string prefix, string name, string xmlName, string itemName, int mode, int category, int flags) : base(owner, prefix, name, xmlName, itemName, mode, category, flags)
        {
            this.requestName = requestName;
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
                    ReferenceField field = (ReferenceField)this.Lines.A(i);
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
        /// <summary>
        /// The constructor creates Lines, so AddLine does not check for null before appending.
        /// </summary>
        public override void AddLine(string text)
        {
            ReferenceField field = new ReferenceField(this.GetOwner(), "", this.W, this.W, this.GetValueCode(), this.GetAlternateCode(), this.GetCategory());
            field.SetValue(text);
            this.Lines.Add(field);
        }
        public string GetNameAt(int index)
        {
            string result;
            // An index at or past the count reads as "".
            if (index >= this.Lines.m())
            {
                result = "";
            }
            else
            {
                result = ((ReferenceField)this.Lines.k(index)).h();
            }
            return result;
        }
        public string GetValueAt(int index)
        {
            string result;
            if (index >= this.Lines.m())
            {
                result = "";
            }
            else
            {
                result = ((ReferenceField)this.Lines.k(index)).X();
            }
            return result;
        }
        public void SetValueAt(int index, string value)
        {
            // Setting past the end pads the list first. With one entry, SetValueAt(2, v) grows it
            // to three entries before writing to the last.
            if (index >= this.Lines.m())
            {
                this.EnsureCount(index + 1);
            }
            ((ReferenceField)this.Lines.k(index)).X(value);
        }
        public void SetNameAt(int index, string value)
        {
            if (index >= this.Lines.m())
            {
                this.EnsureCount(index + 1);
            }
            ((ReferenceField)this.Lines.k(index)).i(value);
        }
        public void EnsureCount(int count)
        {
            // A smaller count is passed to Lines.t; an equal count leaves the list unchanged.
            if (count < this.Lines.m())
            {
                this.Lines.t(count);
            }
            else
            {
                while (this.Lines.m() < count)
                {
                    // Padding entries use W as their element name, as AddLine does.
                    ReferenceField value = new ReferenceField(this.GetOwner(), "", this.W, this.W, this.GetValueCode(), this.GetAlternateCode(), this.GetCategory());
                    this.Lines.Add(value);
                }
            }
        }
        /// <summary>
        /// Counts every entry, including blank padding that BuildXml skips.
        /// </summary>
        public int Count()
        {
            int result = this.Lines.m();
            return result;
        }
    }
}
