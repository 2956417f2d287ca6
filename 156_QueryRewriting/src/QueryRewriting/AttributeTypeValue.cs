/*
 * Represents one attribute of a distinguished name: an OID plus a string value. Decode reads the
 * value according to its string tag and keeps the original value encoding in RawValue; when the
 * text holds special characters it stores it in quoted form. Encode removes the quoting and writes
 * the text back with the remembered tag, or with a tag chosen from the OID and text when the
 * object was not decoded. Equals compares tag, OID and stored value, and RelativeDistinguishedName
 * uses it to compare sets.
 */
using System;
using System.Collections;
using System.Text;

namespace QueryRewriting
{
    /// <summary>
    /// AttributeTypeAndValue ::= SEQUENCE {
    ///   type         OBJECT IDENTIFIER,
    ///   value        ANY 
    /// }
    /// </summary>
    internal sealed class AttributeTypeValue
    {
        /// <summary>
        /// Decoding of AttributeTypeAndValue
        /// </summary>
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();
            Oid = parser.ReadOid();
            // Raw capture starts before the value, so RawValue holds the value element as read,
            // separate from the string conversion below.
            parser.BeginRawData();
            // The tag is remembered so that Encode can write the same string type back.
            valueTag = parser.ReadTag();

            switch (valueTag)
            {
                case 19:	// printable string
                    Value = parser.ReadAnyString();
                    break;
                case 4:         // octet string
                    Value = parser.ReadAnyString();
                    break;
                case 12:        // UTF-8
                    Value = parser.ReadAsciiString();
                    break;
                case 22:        // IA5
                    Value = parser.ReadUtf8String();
                    break;
                case 20:	// T61String
                    Value = parser.ReadT61String();
                    break;
                case 30:	// BMPString
                    Value = parser.ReadBmpString();
                    break;
                // Values with any other tag can still be decoded. Encode then throws PgpException
                // for them, because valueTag keeps the unmatched number.
                default:
                    Value = parser.ReadAnyString();
                    break;
            }

            RawValue = parser.EndRawData();
            // Quoting happens after RawValue is captured, so RawValue keeps the received bytes
            // while Value carries the quoted text used by Equals.
            Value = QuoteValue(Value);

            parser.EndSequence();
        }

        /// <summary>
        /// Encoding of AttributeTypeAndValue
        /// </summary>
        public void Encode(Asn1Builder builder)
        {
            // 0 means the object was built in code. The tag is then chosen once, stored, and
            // reused by later calls.
            if (valueTag == 0)
            {
                valueTag = SelectValueTag(Oid, Value);
            }

            // Value may be in quoted form, so the quotes are removed before writing.
            string tmp = UnquoteValue(Value);

            builder.BeginSequence();
            // GetStandardName may swap the dotted OID for a name from Asn1Object.OidNames, and
            // WriteOidString receives whichever string results.
            builder.WriteOidString(GetStandardName(Oid));
            if (valueTag == 12) // UTF-8
            {
                builder.WriteUtf8String(tmp);
            }
            else if (valueTag == 19) // printable string
            {
                builder.WritePrintableString(tmp);
            }
            else if (valueTag == 4) // octet string
            {
                builder.WriteOctetStringFromString(tmp);
            }
            else if (valueTag == 22) // IA5
            {
                builder.WriteIa5String(tmp);
            }
            else if (valueTag == 20) // T61String
            {
                builder.WriteT61String(tmp);
            }
            else if (valueTag == 30) // BMPString
            {
                builder.WriteBmpString(tmp);
            }
            else
            {
                throw new PgpException(445, "CAsnAttributeTypeAndValue: unsupported tag value '" + valueTag + "'");
            }
            builder.EndSequence();
        }

        /// <summary>
        /// Equality test
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            AttributeTypeValue atv;

            // The type test runs first, so null or an object of another type returns false before
            // the reference check.
            if (obj is AttributeTypeValue == false)
            {
                return false;
            }

            if ((object)this == obj)
            {
                return true;
            }
            atv = (AttributeTypeValue)obj;

            // The tag is part of equality: the same OID and text stored once as PrintableString
            // (19) and once as UTF-8 (12) are not equal.
            if (valueTag != atv.valueTag)
            {
                return false;
            }
            if (!(Oid.Equals(atv.Oid)))
            {
                return false;
            }
            // String.Equals is exact and case-sensitive, and it compares the text in the quoted
            // form stored at decode time.
            if (Value.Equals(atv.Value))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Chooses a string type for a value that has no decoded tag. The four listed OIDs always
        /// get IA5 (22), whatever the text. Any other OID gets PrintableString (19) when
        /// Asn1Builder.IsPrintableString accepts the text, and UTF-8 (12) otherwise.
        /// </summary>
        public static int SelectValueTag(String oid, String cv)
        {
            if (oid.Equals("1.2.840.113549.1.9.1") // PKCS9_EMAIL
                || oid.Equals("0.9.2342.19200300.100.1.25") // DC
                || oid.Equals("0.9.2342.19200300.100.1.3") // rfc822Mailbox
                || oid.Equals("1.2.840.113549.1.9.2")) // unstructuredName
            {
                return 22;
            }
            else if (Asn1Builder.IsPrintableString(cv))
            {
                return 19;
            }
            return 12;
        }

        /// <summary>
        /// Wraps the text in double quotes when it contains any of , + = # &lt; &gt; or a double
        /// quote, or when it starts or ends with a space. Inner quotes are first escaped with a
        /// backslash. For example, a,b becomes "a,b", and say "hi" becomes "say \"hi\"". Text
        /// without these characters, including the empty string, is returned unchanged.
        /// </summary>
        public static String QuoteValue(String strVal)
        {
            String quoval = strVal;

            if (quoval.Contains(",") ||
                quoval.Contains("+") ||
                quoval.Contains("=") ||
                quoval.Contains("#") ||
                quoval.Contains("<") ||
                quoval.Contains(">") ||
                quoval.Contains("\"") ||
                quoval.StartsWith(" ", StringComparison.Ordinal) ||
                quoval.EndsWith(" ", StringComparison.Ordinal))
            {
                if (quoval.Contains("\""))
                {
                    quoval = quoval.Replace("\"", "\\\"");
                }
                return "\"" + quoval + "\"";
            }

            return quoval;
        }

        /// <summary>
        /// Changes only text that both starts and ends with a double quote. From the part inside
        /// the quotes, each backslash-quote pair is turned back into a plain quote, which undoes
        /// QuoteValue.
        /// </summary>
        public static String UnquoteValue(String quotedString)
        {
            String unquoted = quotedString;

            if (unquoted.StartsWith("\"", StringComparison.Ordinal) &&
                unquoted.EndsWith("\"", StringComparison.Ordinal))
            {
                unquoted = StringHelper2.Cg(unquoted, 1, unquoted.Length - 1);
                if (unquoted.Contains("\\\""))
                {
                    unquoted = unquoted.Replace("\\\"", "\"");
                }
            }

            return unquoted;
        }

        /// <summary>
        /// Walks the names enumerated from Asn1Object.OidNames and returns the first one for which
        /// StringHelper2.GM holds against pOid. When no name matches, pOid itself is returned, so
        /// the caller always gets a non-null string for a non-null input.
        /// </summary>
        public static String GetStandardName(String pOid)
        {
            IEnumerator en = DictionaryHelper.O(Asn1Object.OidNames);

            while (en.MoveNext())
            {
                String standardName = (String)en.Current;
                String oid = (String)DictionaryHelper.Y(Asn1Object.OidNames, standardName);
                if (StringHelper2.GM(pOid, oid))
                {
                    return standardName;
                }
            }

            return pOid;
        }

        /// <summary>
        /// 0 marks that no tag has been set yet. Decode sets it, and Encode fills it on first use.
        /// </summary>
        private int valueTag = 0;
        public String Oid = "";
        public String Value = "";
        /// <summary>
        /// Null until Decode runs; Encode never reads it.
        /// </summary>
        public byte[] RawValue = null;
    }
}
