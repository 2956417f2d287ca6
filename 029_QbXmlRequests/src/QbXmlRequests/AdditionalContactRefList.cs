/*
 * Keeps an ordered list of AdditionalContactRef entries and serializes them one after another.
 * Entries arrive either from raw text through AddLine or as blank entries from SetCount, and each
 * is stamped with version "12.0". The index-based getters and setters all go through GetItemAt. As
 * a result, an out-of-range index reads as "" and a write to it is ignored rather than growing the
 * list.
 */
namespace QbXmlRequests
{
    internal sealed class AdditionalContactRefList : LineContainer
    {
        internal AdditionalContactRefList(object owner, string prefix, string name, string xmlName, string itemName, int mode, int category, int flags) : base(owner, prefix, name, xmlName, itemName, mode, category, flags)
        {
        }
        public override void AddLine(string text)
        {
            // The list is created lazily, so AddLine can run before anything else has created
            // Lines.
            if (this.Lines == null)
            {
                this.Lines = new ObjectList();
            }
            // The raw text is stored as the entry's value text, so IsOwnerPresent later emits it
            // unchanged instead of building it from the two fields.
            AdditionalContactRef contactRef = new AdditionalContactRef();
            contactRef.SetMinVersion("12.0");
            ((RequestField)contactRef).SetExtraVersion("12.0");
            ((ValueField)contactRef).SetValueText(text);
            this.Lines.Add(contactRef);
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
                // Entries without any value are skipped, so blank entries added by SetCount
                // produce no XML.
                for (int i = 0; i < this.Lines.m(); i++)
                {
                    AdditionalContactRef contactRef = (AdditionalContactRef)this.Lines.A(i);
                    if (contactRef.HasAnyValue())
                    {
                        text += contactRef.IsOwnerPresent();
                    }
                }
                result = text;
            }
            return result;
        }
        public int IsOwnerSerializable()
        {
            int result = this.Lines.m();
            return result;
        }
        public void SetCount(int count)
        {
            // num is the requested count minus the current count. With 3 entries, SetCount(5)
            // gives num 2 and appends two blank entries. SetCount(1) gives num -2 and passes 1 to
            // Lines.t.
            int num = count - this.IsOwnerSerializable();
            if (num < 0)
            {
                this.Lines.t(count);
            }
            else
            {
                while (num > 0)
                {
                    AdditionalContactRef contactRef = new AdditionalContactRef();
                    contactRef.SetMinVersion("12.0");
                    ((RequestField)contactRef).SetExtraVersion("12.0");
                    this.Lines.Add(contactRef);
                    num--;
                }
            }
        }
        public AdditionalContactRef GetItemAt(int index)
        {
            AdditionalContactRef result;
            // An index outside the list yields null.
            if (index < 0 || index >= this.IsOwnerSerializable())
            {
                result = null;
            }
            else
            {
                result = (AdditionalContactRef)this.Lines.A(index);
            }
            return result;
        }
        /// <summary>
        /// Returns "" for an index outside the list, so a missing entry looks the same as an empty
        /// name.
        /// </summary>
        public string GetContactNameAt(int index)
        {
            AdditionalContactRef contactRef = this.GetItemAt(index);
            string result;
            if (contactRef == null)
            {
                result = "";
            }
            else
            {
                result = contactRef.GetItemName();
            }
            return result;
        }
        public string GetContactValueAt(int index)
        {
            AdditionalContactRef contactRef = this.GetItemAt(index);
            string result;
            if (contactRef == null)
            {
                result = "";
            }
            else
            {
                result = contactRef.IsValidated();
            }
            return result;
        }
        /// <summary>
        /// Writes only to existing entries, and an out-of-range index is silently ignored. SetCount
        /// must make room first.
        /// </summary>
        public void SetContactNameAt(int index, string value)
        {
            AdditionalContactRef contactRef = this.GetItemAt(index);
            if (contactRef != null)
            {
                contactRef.SetContactName(value);
            }
        }
        public void SetContactValueAt(int index, string value)
        {
            AdditionalContactRef contactRef = this.GetItemAt(index);
            if (contactRef != null)
            {
                contactRef.SetParentPrefix(value);
            }
        }
    }
}
