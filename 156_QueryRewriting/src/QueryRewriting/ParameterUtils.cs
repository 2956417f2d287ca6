/*
 * Static helpers for filling and checking request parameters. EnsureSpecified rejects a missing
 * request value by throwing a wrapped ErrorRecord. SetParameter and SetBinaryParameter find an
 * import parameter of an RfcSoapConnection by name and store text or encoded bytes in it.
 * SplitIntoSegments breaks text after unquoted spaces and then into pieces of at most 72 chars.
 * The remaining methods map numeric type codes to names, join strings, and turn bytes into strings
 * with optional blank-to-null handling.
 */
using System;
using System.Security.Principal;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class ParameterUtils
    {
        public static void EnsureSpecified(RequestContext context, string name)
        {
            // Throws when StringUtil2.CZ holds for the request value; the message names the
            // parameter.
            if (StringUtil2.CZ(context.aa(name)))
                throw ExceptionConverter.WrapRecord((new ErrorRecord.ErrorRecordBuilder()).WithMessageFormat("A value for [{0}] must be specified!", new object[] { name }).BuildRecord());
        }

        public static string GetDataTypeName(int dataType)
        {
            string ret = "";
            // Codes not listed here, such as 11, 12 or 13, give "Unknown".
            switch (dataType)
            {
                case 0:
                    ret = "Characters";
                    break;
                case 1:
                    ret = "Date";
                    break;
                case 2:
                    ret = "PackedDecimal";
                    break;
                case 3:
                    ret = "Time";
                    break;
                case 4:
                    ret = "Binary";
                    break;
                case 5:
                    ret = "Table";
                    break;
                case 6:
                    ret = "NumberCharacters";
                    break;
                case 7:
                    ret = "Double";
                    break;
                case 8:
                    ret = "Integer";
                    break;
                case 9:
                    ret = "Short";
                    break;
                case 10:
                    ret = "Byte";
                    break;
                case 14:
                    ret = "Null";
                    break;
                case 17:
                    ret = "Structure";
                    break;
                case 23:
                    ret = "DecF16";
                    break;
                case 24:
                    ret = "DecF34";
                    break;
                case 28:
                    ret = "XMLData";
                    break;
                case 29:
                    ret = "String";
                    break;
                case 30:
                    ret = "XString";
                    break;
                case 40:
                    ret = "BigInt";
                    break;
                case 51:
                    ret = "UTCLong";
                    break;
                default:
                    ret = "Unknown";
                    break;
            }
            return ret;
        }

        public static RowValues SplitIntoSegments(string text)
        {
            bool inQuotes = false;
            RowValues segments = new RowValues();
            char[] chars = text.ToCharArray();
            TextBuilder current = new TextBuilder();
            for (int i = 0; i < chars.Length; i++)
            {
                // Each apostrophe flips inQuotes, so a space between a pair of quotes does not end
                // a segment. An unbalanced quote leaves inQuotes set, so no later space splits.
                if (chars[i] == '\'')
                {
                    inQuotes = !inQuotes;
                }

                current.Md(chars[i]);
                // The space is passed to the builder before this check, so it stays at the end of
                // the segment it closes.
                if (chars[i] == ' ' && !inQuotes)
                {
                    AddSegments(current.ToString(), 72, segments);
                    current.k(0);
                }
            }
            // Text after the last unquoted space is added as a final segment.
            if (current.D() > 0)
            {
                AddSegments(current.ToString(), 72, segments);
                return segments;
            }
            return segments;
        }

        private static void AddSegments(string text, int maxLength, RowValues segments)
        {
            if (segments != null)
            {
                // Nothing is added when segments is null, maxLength is not positive, or
                // StringUtil2.CZ holds for the text.
                if (maxLength > 0 && !StringUtil2.CZ(text))
                {
                    int length = text.Length;
                    for (int n = 0; n < length; n += maxLength)
                    {
                        // Clamps the last piece. For 150 chars and maxLength 72, this passes the
                        // offset pairs (0,72), (72,144) and (144,150) to StringHelper.Y.
                        int end = Math.Min(n + maxLength, length);
                        segments.Add(StringHelper.Y(text, n, end));
                    }
                }
            }
        }

        public static void SetRequiredParameter(RfcSoapConnection connection, string name, string value)
        {
            SetParameter(connection, name, value, true);
        }

        public static void SetParameter(RfcSoapConnection connection, string name, string value, bool required)
        {
            RowValues parameters = connection.GetImportParameters();
            // Linear search: the first field whose name matches gets the value, and later fields
            // with the same name are left untouched. An element that is not an RfcTableField
            // throws InvalidCastException at the cast.
            for (int i = 0; i < parameters.p(); i++)
            {
                RfcTableField field = (RfcTableField)parameters.F(i);
                if (StringUtil2.uQ(field.GetName(), name))
                {
                    field.SetContent(value);
                    return;
                }
            }
            // When required is false, a missing parameter is ignored silently.
            if (required)
            {
                TextBuilder message = new TextBuilder();
                message.Md("Parameter '");
                message.Md(name);
                message.Md("' not found in the RequestParameters collection.");
                throw ExceptionConverter.WrapRecord(new ErrorRecord(message.ToString()));
            }
        }

        public static void SetBinaryParameter(RfcSoapConnection connection, string name, string value, string encoding)
        {
            RowValues parameters = connection.GetImportParameters();
            for (int i = 0; i < parameters.p(); i++)
            {
                RfcTableField field = (RfcTableField)parameters.F(i);
                if (StringUtil2.uQ(field.GetName(), name))
                {
                    byte[] result;
                    // Without an encoding the value goes through StringUtil2.xf; with one it goes
                    // through StringUtil2.gl using the named encoding.
                    if (StringUtil2.CZ(encoding))
                    {
                        result = StringUtil2.xf(value);
                    }
                    else
                    {
                        result = StringUtil2.gl(value, encoding);
                    }
                    field.SetRawBytes(result);
                    return;
                }
            }
            // Unlike SetParameter, this method always throws when the name is not found.
            TextBuilder message = new TextBuilder();
            message.Md("Parameter '");
            message.Md(name);
            message.Md("' not found in the RequestParameters collection.");
            throw ExceptionConverter.WrapRecord(new ErrorRecord(message.ToString()));
        }

        public static string JoinWithSeparator(string[] values, string separator)
        {
            TextBuilder builder = new TextBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                builder.Md(values[i]);
                // The separator goes only between values, so n values get n-1 separators. A null
                // array throws NullReferenceException at values.Length.
                if (i < values.Length - 1)
                {
                    builder.Md(separator);
                }
            }
            return builder.ToString();
        }

        public static string NullIfBlank(string value, bool blankAsNull)
        {
            // The && short-circuits, so Trim runs only when blankAsNull is true. A null value then
            // throws NullReferenceException; with blankAsNull false, a null value is returned
            // unchanged.
            if (blankAsNull && StringUtil2.CZ(value.Trim()))
            {
                value = null;
            } return value;
        }

        public static string ReadParameterString(byte[] data, string encoding, bool blankAsNull)
        {
            string text = "";
            // The encoding choice mirrors SetBinaryParameter: StringUtil2.vE is used without an
            // encoding, StringUtil2.gD with one.
            if (StringUtil2.CZ(encoding))
            {
                text = StringUtil2.vE(data);
            }
            else
            {
                text = StringUtil2.gD(data, encoding);
            }
            return NullIfBlank(text, blankAsNull);
        }

    }
}
