/*
 * Represents one AdditionalContactRef entry with a ContactName and a ContactValue string field,
 * which OnInitialize registers in the base Fields array. An entry can also carry raw text in
 * valueText. IsOwnerPresent emits that raw text unchanged when it is present, and otherwise builds
 * the element from the two fields. Clone is a shallow MemberwiseClone, so a copy shares its
 * StringField references with the source.
 */
using System;

namespace QbXmlRequests
{
    internal sealed class AdditionalContactRef : AddModField, ICloneable
    {
        public AdditionalContactRef()
        {
            this.Configure("AdditionalContactRef", 1, 1, 2);
        }
        public object Clone()
        {
            object result = this.MemberwiseClone();
            return result;
        }
        public override string GetElementName()
        {
            string result = "AdditionalContactRef";
            return result;
        }
        protected internal override void OnInitialize()
        {
            this.contactName = new StringField(null, "", "ContactName", "ContactName", 0, 0, 2);
            this.contactValue = new StringField(null, "", "ContactValue", "ContactValue", 0, 0, 2);
            // FieldCount is reset and then used as the next free slot, so contactName lands at
            // index 0 and contactValue at index 1. The array has exactly two slots.
            base.FieldCount = 0;
            base.Fields = new RequestField[2];
            int num = base.FieldCount;
            base.FieldCount = num + 1;
            base.Fields[num] = this.contactName;
            num = base.FieldCount;
            base.FieldCount = num + 1;
            base.Fields[num] = this.contactValue;
        }
        public string GetItemName()
        {
            string result = this.contactName.t();
            return result;
        }
        public void SetContactName(string value)
        {
            this.contactName.U(value);
        }
        /// <summary>
        /// Returns the ContactValue text, the same field that SetParentPrefix writes.
        /// </summary>
        public string IsValidated()
        {
            string result = this.contactValue.t();
            return result;
        }
        public void SetParentPrefix(string value)
        {
            this.contactValue.U(value);
        }
        /// <summary>
        /// Prefers the stored raw text when it is non-empty and IsEmpty reports false. Otherwise it
        /// clears valueText and wraps the field-built XML as "&lt;AdditionalContactRef&gt;" +
        /// BuildXml() + "&lt;/AdditionalContactRef&gt;".
        /// </summary>
        internal string IsOwnerPresent()
        {
            string result;
            if (base.valueText.Length > 0 && !this.IsEmpty())
            {
                result = base.valueText;
            }
            else
            {
                base.valueText = "";
                result = "<" + this.GetElementName() + ">" + base.BuildXml() + "</" + this.GetElementName() + ">";
            }
            return result;
        }
        private StringField contactName;
        private StringField contactValue;
    }
}
