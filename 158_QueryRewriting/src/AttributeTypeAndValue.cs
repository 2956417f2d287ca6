/*
 * Reads and writes one OID with a string value, keeping the value's tag so that Encode can write
 * the value back with a matching tag. Decode also captures the value's raw bytes and stores the
 * text in quoted form; Encode removes that quoting, picks a tag when none was decoded, and maps
 * the OID through LookupOidName before writing it. Quote and Unquote are the pair that converts
 * between the stored text and the written text.
 */
namespace QueryRewriting
{
    internal sealed class AttributeTypeAndValue
    {
        /// <summary>
        /// 0 means no tag is known yet. Decode sets it from the stream and Encode fills it on first
        /// use, which in turn changes what Equals compares.
        /// </summary>
        private int tag = 0;
        public string Oid = "";
        public string Value = "";
        public byte[] RawValue = null;

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            this.Oid = parser.ReadObjectIdentifier();
            // BeginRawData before the value and EndRawData after it let RawValue keep the value's
            // bytes as they were read.
            parser.BeginRawData();
            this.tag = parser.PeekTag();
            switch (this.tag)
            {
                case 0x13:
                    this.Value = parser.ReadAsciiString();
                    break;
                case 0x04:
                    this.Value = parser.ReadAsciiString();
                    break;
                case 0x0C:
                    this.Value = parser.ReadUtf8String();
                    break;
                case 0x16:
                    this.Value = parser.ReadIA5String();
                    break;
                case 0x14:
                    this.Value = parser.ReadVisibleString();
                    break;
                case 0x1E:
                    this.Value = parser.ReadBmpString();
                    break;
                // An unlisted tag is still read as ASCII but keeps its own number, so a later
                // Encode of this item reaches the throw with error 445.
                default:
                    this.Value = parser.ReadAsciiString();
                    break;
            }

            this.RawValue = parser.EndRawData();
            this.Value = Quote(this.Value);
            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            // With no decoded tag, GetValueTag decides from the OID in LookupOidName's form: the
            // four listed OIDs get 0x16, printable text gets 0x13, and anything else gets 0x0C.
            if (this.tag == 0)
            {
                this.tag = GetValueTag(LookupOidName(this.Oid), this.Value);
            }

            string text = Unquote(this.Value);
            builder.BeginSequence();
            builder.WriteObjectIdentifier(LookupOidName(this.Oid));
            if (this.tag == 0x0C)
            {
                builder.WriteUtf8String(text);
            }
            else if (this.tag == 0x13)
            {
                builder.WritePrintableString(text);
            }
            else if (this.tag == 0x04)
            {
                builder.WriteOctetStringFromString(text);
            }
            else if (this.tag == 0x16)
            {
                builder.WriteIA5String(text);
            }
            else if (this.tag == 0x14)
            {
                builder.WriteT61String(text);
            }
            else if (this.tag == 0x1E)
            {
                builder.WriteBmpString(text);
            }
            else
            {
                throw new As4Exception(445, "CAsnAttributeTypeAndValue: unsupported tag value '" + this.tag + "'");
            }

            builder.EndSequence();
        }

        public override bool Equals(object obj)
        {
            if ( ! (obj is AttributeTypeAndValue))
            {
                return false;
            }

            if ((object)this == obj)
            {
                return true;
            }

            AttributeTypeAndValue other = (AttributeTypeAndValue)obj;
            if (this.tag != other.tag || ! this.Oid.Equals(other.Oid))
            {
                return false;
            }

            if (this.Value.Equals(other.Value))
            {
                return true;
            }

            return false;
        }

        public static int GetValueTag(string oid, string value)
        {
            if (oid.Equals("1.2.840.113549.1.9.1") || oid.Equals("0.9.2342.19200300.100.1.25") || oid.Equals("0.9.2342.19200300.100.1.3") || oid.Equals("1.2.840.113549.1.9.2"))
            {
                return 0x16;
            }

            if (AsnBuilder.IsPrintableString(value))
            {
                return 0x13;
            }

            return 0x0C;
        }

        /// <summary>
        /// Wraps the value in double quotes when it contains , + = # &lt; &gt; or a quote, or when
        /// it starts or ends with a space. Inner quotes become backslash-quote, so a"b becomes
        /// "a\"b" inside outer quotes, while plain text such as abc comes back unchanged.
        /// </summary>
        public static string Quote(string value)
        {
            string text = value;
            if (text.Contains(",") || text.Contains("+") || text.Contains("=") || text.Contains("#") || text.Contains("<") || text.Contains(">") || text.Contains("\"") || text.StartsWith(" ", System.StringComparison.Ordinal) || text.EndsWith(" ", System.StringComparison.Ordinal))
            {
                if (text.Contains("\""))
                {
                    text = text.Replace("\"", "\\\"");
                }

                return "\"" + text + "\"";
            }

            return text;
        }

        /// <summary>
        /// Acts only when the text both starts and ends with a double quote. In that case it takes
        /// StringHelper.Lw of the text from 1 to Length - 1 and turns each backslash-quote back
        /// into a quote, undoing Quote.
        /// </summary>
        public static string Unquote(string value)
        {
            string text = value;
            if (text.StartsWith("\"", System.StringComparison.Ordinal) && text.EndsWith("\"", System.StringComparison.Ordinal))
            {
                text = StringHelper.Lw(text, 1, text.Length - 1);
                if (text.Contains("\\\""))
                {
                    text = text.Replace("\\\"", "\"");
                }
            }

            return text;
        }

        /// <summary>
        /// Walks the keys of Asn1Object.X and returns the first key whose entry StringHelper.St
        /// accepts against the oid; with no match, the oid is returned as given.
        /// </summary>
        public static string LookupOidName(string oid)
        {
            System.Collections.IEnumerator keys = DictionaryHelper.j(Asn1Object.X);
            while (keys.MoveNext())
            {
                string name = (string)keys.Current;
                string candidate = (string)DictionaryHelper.D(Asn1Object.X, name);
                if (StringHelper.St(oid, candidate))
                {
                    return name;
                }
            }

            return oid;
        }

    }
}
