/*
 * Holds one ContactsRet entry as raw text only. GetOwner returns valueText when it is non-empty
 * and IsEmpty reports false, and "" otherwise. Unlike AdditionalContactRef, it never builds XML
 * from fields.
 */
using System;

namespace QbXmlRequests
{
    internal sealed class ContactsRet : AddModField, ICloneable
    {
        public ContactsRet()
        {
            this.Configure("ContactsRet", 1, 1, 2);
        }
        public object Clone()
        {
            object result = this.MemberwiseClone();
            return result;
        }
        public override string GetElementName()
        {
            string result = "ContactsRet";
            return result;
        }
        internal string GetOwner()
        {
            string result;
            if (base.valueText.Length > 0 && !this.IsEmpty())
            {
                result = base.valueText;
            }
            else
            {
                result = "";
            }
            return result;
        }
    }
}
