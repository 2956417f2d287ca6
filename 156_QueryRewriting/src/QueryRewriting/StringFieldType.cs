/*
 * Describes an XML Schema string type with optional length bounds: the constructor normalizes the
 * bounds, GetTypeName derives a name from them, and WriteSchema emits the matching xs:simpleType
 * text; IsEquivalentTo compares the same fields that shape the name.
 */
using System;
using System.Text;

namespace QueryRewriting
{
    internal sealed class StringFieldType: Asn1Base
    {
        private int minLength = 0;
        private int maxLength = -1;
        private string baseType = "xs:string";

        public StringFieldType(int d, int e)
        {
            // The minimum is d when positive, else 0; the maximum is e only when it is positive
            // and not below d, else -1. Example: (2, 10) gives 2 and 10, while (5, 3) gives 5 and
            // -1, so GetTypeName yields "String_5_-1_Type".
            this.minLength = 0;
            this.maxLength = -1;
            if (d > 0)
            {
                this.minLength = d;
            }
            if ((e >= d) && (e > 0))
            {
                this.maxLength = e;
            }
        }

        public bool IsPlainString()
        {
            return this.baseType.Equals("xs:string") && (this.minLength == 0) && (this.maxLength == -1);
        }

        public string GetTypeName()
        {
            return "String_" + this.minLength + "_" + this.maxLength + "_Type";
        }

        public void WriteSchema(StringBuilder d, string e)
        {
            d.Append(e + "<xs:simpleType name=\"" + this.GetTypeName() + "\">\r\n");
            d.Append(e + "  <xs:restriction base=\"" + this.baseType + "\">\r\n");
            // Facets are written only when a maximum was kept, so a type without one gets a bare
            // restriction; every line starts with the indent e and ends with CRLF.
            if ((this.maxLength >= this.minLength) && (this.maxLength > 0))
            {
                d.Append(e + "    <xs:minLength value=\"" + this.minLength + "\"/>\r\n");
                d.Append(e + "    <xs:maxLength value=\"" + this.maxLength + "\"/>\r\n");
            }
            d.Append(e + "  </xs:restriction>\r\n");
            d.Append(e + "</xs:simpleType>\r\n");
        }

        public bool IsEquivalentTo(StringFieldType d)
        {
            return (this.minLength == d.minLength) && (this.maxLength == d.maxLength) && this.baseType.Equals(d.baseType);
        }

    }
}
