/*
 * Keeps an ordered list of ContactsRet entries stamped with version "13.0" and exposes each
 * entry's raw text by index. BuildXml concatenates every entry's GetOwner output. HasAnyValue
 * answers false whatever the lines hold. SetCount grows or shrinks the list, and the index
 * accessors return "" or do nothing when the index is out of range.
 */
namespace QbXmlRequests
{
    internal sealed class ContactsRetList : LineContainer
    {
        internal ContactsRetList(object owner, string prefix, string name, string xmlName, string itemName, int mode, int category, int flags) : base(owner, prefix, name, xmlName, itemName, mode, category, flags)
        {
        }
        public override void AddLine(string text)
        {
            if (this.Lines == null)
            {
                this.Lines = new ObjectList();
            }
            ContactsRet contact = new ContactsRet();
            contact.SetMinVersion("13.0");
            ((RequestField)contact).SetExtraVersion("13.0");
            ((ValueField)contact).SetValueText(text);
            this.Lines.Add(contact);
        }
        /// <summary>
        /// No HasAnyValue filter is applied here; an entry whose GetOwner yields "" simply adds
        /// nothing.
        /// </summary>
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
                    ContactsRet contact = (ContactsRet)this.Lines.A(i);
                    text += contact.GetOwner();
                }
                result = text;
            }
            return result;
        }
        internal override bool HasAnyValue()
        {
            bool result = false;
            return result;
        }
        /// <summary>
        /// Returns the number of lines, which SetCount and GetItemAt use as their bound.
        /// </summary>
        public int MarkDirty()
        {
            int result = this.Lines.m();
            return result;
        }
        public void SetCount(int count)
        {
            // The count delta works as in the other lists: with 2 entries, SetCount(4) appends two
            // blank entries, each with version "13.0" but no raw text.
            int num = count - this.MarkDirty();
            if (num < 0)
            {
                this.Lines.t(count);
            }
            else
            {
                while (num > 0)
                {
                    ContactsRet contact = new ContactsRet();
                    contact.SetMinVersion("13.0");
                    ((RequestField)contact).SetExtraVersion("13.0");
                    this.Lines.Add(contact);
                    num--;
                }
            }
        }
        public ContactsRet GetItemAt(int index)
        {
            ContactsRet result;
            // An index equal to the count is rejected here.
            if (index < 0 || index >= this.MarkDirty())
            {
                result = null;
            }
            else
            {
                result = (ContactsRet)this.Lines.A(index);
            }
            return result;
        }
        public string GetValueAt(int index)
        {
            ContactsRet contact = this.GetItemAt(index);
            string result;
            if (contact == null)
            {
                result = "";
            }
            else
            {
                // Reads valueText directly, without the IsEmpty check that GetOwner applies.
                result = contact.valueText;
            }
            return result;
        }
        public void SetValueAt(int index, string value)
        {
            ContactsRet contact = this.GetItemAt(index);
            if (contact != null)
            {
                contact.valueText = value;
            }
        }
    }
}
