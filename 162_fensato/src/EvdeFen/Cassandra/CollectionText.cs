/*
 * Renders values nested in object arrays, Hnu and kDc collections as bracketed text, either in a
 * JSON form with double quotes or in a form using single quotes. It also walks index paths into
 * such nested values. GetCollectionText recurses into every element and passes @string true only
 * for kDc keys, so keys come out quoted while other scalar elements keep their own form.
 * InsertColumnsIntoJsonSchema flattens a nested value into the list of column paths it contains,
 * and the hexadecimal helpers convert byte arrays to and from 0x-prefixed text. All members are
 * static and keep no state.
 */
using System;

namespace EvdeFen.Cassandra
{
    sealed internal class CollectionText
    {
        public static bool IsBaseCollectionType(object value)
        {
            // Only these three kinds make GetCollectionText recurse; byte arrays and all other
            // values are rendered as single scalars.
            return value is object[] || value is Hnu || value is kDc;
        }

        public static string GetCollectionText(object value, bool @string, bool json)
        {
            kDq text = new kDq();

            if (value is object[])
            {
                object[] array = (object[])value;

                kDq sb = new kDq();
                foreach (object item in array)
                {
                    if (sb.y() > 0)
                        sb.wG(", ");

                    sb.wG(GetCollectionText(item, false, json));
                }
                text.wG("[").wG(sb.ToString()).wG("]");
            }
            else if (value is Hnu)
            {
                Hnu documentCollection = (Hnu)value;

                kDq sb = new kDq();
                foreach (object item in documentCollection.j)
                {
                    if (sb.y() > 0)
                        sb.wG(", ");

                    sb.wG(GetCollectionText(item, false, json));
                }

                // Hnu is braced in the single-quote form and bracketed in JSON, while object
                // arrays are bracketed in both forms.
                if (json)
                {
                    text.wG("[").wG(sb.ToString()).wG("]");
                }
                else
                {
                    text.wG("{").wG(sb.ToString()).wG("}");
                }
            }
            else if (value is kDc)
            {
                kDc document = (kDc)value;

                kDq sb = new kDq();
                kDH e = document.q();
                while (e.ur())
                {
                    if (sb.y() > 0)
                        sb.wG(", ");

                    object key = e.uH();
                    sb.wG(GetCollectionText(key, true, json));
                    sb.wG(": ");
                    sb.wG(GetCollectionText(document.y(key), false, json));
                }
                text.wG("{").wG(sb.ToString()).wG("}");
            }
            else if (value is byte[])
            {
                text.wG(ToHexadecimal((byte[])value));
            }
            else if (value is Fn)
            {
                Fn stamp = (Fn)value;

                // Fn and string values return early so the closing @string step does not quote
                // them a second time.
                if (@string)
                {
                    if (json)
                    {
                        text.wG("\"").wG(stamp.ToString()).wG("\"");
                    }
                    else
                    {
                        text.wG("'").wG(stamp.ToString()).wG("'");
                    }
                }
                else
                {
                    text.wG(stamp.ToString());
                }
                return text.ToString();
            }
            else if (value is string)
            {
                if (json)
                {
                    // String text passes through nR.li and is quoted whatever @string says.
                    text.wG("\"").wG(nR.li(value.ToString(), false)).wG("\"");
                }
                else
                {
                    text.wG("'").wG(nR.li(value.ToString(), false)).wG("'");
                }
                return text.ToString();
            }
            else if (value != null)
            {
                text.wG(value.ToString());
            }

            // Reached for containers, byte arrays, other scalars and null. When @string is set the
            // whole text is wrapped, so a numeric key 5 becomes '5' or "5".
            if (@string)
            {
                if (json)
                {
                    return "\"" + text.ToString() + "\"";
                }
                else
                {
                    return "'" + text.ToString() + "'";
                }
            }
            else
            {
                return text.ToString();
            }
        }

        /// <summary>
        /// Skips path[0], or path[0] and path[1] when path[0] equals "$", and applies the rest. An
        /// int element indexes into an object[], and any other element looks up a kDc through y. An
        /// index past the end yields "" and stops the walk, while a step whose element does not fit
        /// the current item leaves the item unchanged. A null path skips the loop, since comparing
        /// with a null length is false, and value is returned. Example: path {"$", "c", 1, "k"}
        /// starts at element 1, takes array item 1 and then reads key "k" from it.
        /// </summary>
        public static object GetCollectionItem(object[] path, object value)
        {
            object item = value;

            for (int i = path != null && path.Length > 0 && path[0].Equals("$") ? 2 : 1; i < path?.Length; i++)
            {
                object indice = path[i];

                if (IsIntegerValue(indice) && item is object[])
                {
                    object[] array = (object[])item;

                    int index = (int)indice;
                    if (array != null && index < array.Length)
                    {
                        item = array[index];
                    }
                    else
                    {
                        item = "";
                        break;
                    }
                }
                else if (item is kDc)
                {
                    object property = GetValueToRemoveIllegalCharacter(indice);

                    kDc document = (kDc)item;
                    item = document.y(property);
                }
            }
            return item;
        }

        /// <summary>
        /// Unlike GetCollectionItem, every path element is applied from the first. An int element
        /// casts the current item to object[], so the item there must be an array or null; null and
        /// an index past the end both give "" and stop the walk. A string element is looked up only
        /// when the item is a kDc, and other elements are ignored.
        /// </summary>
        public static object GetDocumentItem(object[] path, object value)
        {
            object item = value;

            for (int i = 0; i < path?.Length; i++)
            {
                object indice = path[i];

                if (IsIntegerValue(indice))
                {
                    object[] array = (object[])item;

                    int index = (int)indice;
                    if (array != null && index < array.Length)
                    {
                        item = array[index];
                    }
                    else
                    {
                        item = "";
                        break;
                    }
                }
                else if (IsStringValue(indice) && item is kDc)
                {
                    object property = GetValueToRemoveIllegalCharacter(indice);

                    kDc document = (kDc)item;
                    item = document.y(property);
                }
            }
            return item;
        }

        /// <summary>
        /// Recursively adds to columns the aliases where value stops being expanded. An array is
        /// expanded only when column.D() holds; element i is named columnAlias + column.g().f(i),
        /// and only names accepted by StartsWithAny against column.q() are followed. A kDc is
        /// expanded only when column.x() holds, with each entry named columnAlias + column.g().q()
        /// + key. Anything not expanded adds its alias unless ContainsMatch reports a match among
        /// the entries already collected, so calls over many rows build one combined list.
        /// </summary>
        public static void InsertColumnsIntoJsonSchema(HHR column, string columnAlias, object value, eLF<string> columns)
        {
            if (value is object[])
            {
                if (column.D())
                {
                    object[] array = (object[])value;

                    for (int i = 0; i < array.Length; i++)
                    {
                        string path = columnAlias + column.g().f(i);
                        if (StartsWithAny(column.q(), path))
                        {
                            InsertColumnsIntoJsonSchema(column, path, array[i], columns);
                        }
                    }
                }
                else
                {
                    if (!ContainsMatch(columns.y(typeof(string)), columnAlias))
                    {
                        columns.Add(columnAlias);
                    }
                }
            }
            else if (value is kDc)
            {
                if (column.x())
                {
                    kDc document = (kDc)value;

                    kDH e = document.q();
                    while (e.ur())
                    {
                        object key = e.uH();
                        string path = string.Concat(columnAlias, column.g().q(), key);
                        InsertColumnsIntoJsonSchema(column, path, document.y(key), columns);
                    }
                }
                else
                {
                    if (!ContainsMatch(columns.y(typeof(string)), columnAlias))
                    {
                        columns.Add(columnAlias);
                    }
                }
            }
            else
            {
                if (!ContainsMatch(columns.y(typeof(string)), columnAlias))
                {
                    columns.Add(columnAlias);
                }
            }
        }

        /// <summary>
        /// Converts argument into hexadecimal.
        /// </summary>
        /// <param name="values">
        /// The bytes to convert.
        /// </param>
        /// <returns>
        /// The bytes as a prefixed hexadecimal string.
        /// </returns>
        public static string ToHexadecimal(byte[] values)
        {
            char[] hexArray = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

            kDq buffer = new kDq();

            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    byte raw = values[i];
                    // The high four bits pick the first digit and the low four the second, so
                    // {0x1F, 0xA0} gives "0x1FA0".
                    buffer.wG(hexArray[(raw >> 4) & 0x0F]);
                    buffer.wG(hexArray[raw & 0x0F]);
                }
            }

            // Null or empty input gives "" with no prefix.
            string result = buffer.y() > 0 ? "0x" + buffer.ToString() : "";

            return result;
        }

        /// <summary>
        /// Converts prefixed string into an array of bytes.
        /// </summary>
        /// <param name="stream">
        /// The string to convert.
        /// </param>
        /// <returns>
        /// Bytes.
        /// </returns>
        public static byte[] FromHexadecimal(string stream)
        {
            byte[] result;

            // When nR.GT(stream) holds, an empty array is returned.
            if (!nR.GT(stream))
            {
                bool prefixed = false;

                if (stream.StartsWith("0x") || stream.StartsWith("0X"))
                {
                    prefixed = true;
                }

                // Two characters make one byte after an optional 0x or 0X prefix. For example,
                // "0x1FA0" has length 6, so count is 6 / 2 - 1 = 2, and the pairs "1F" and "A0"
                // are each parsed by nR.J. With an odd length the last character is left out:
                // "0xABC" gives count 1 and only "AB" is read.
                int count = prefixed ? (stream.Length / 2) - 1 : (stream.Length / 2);
                if (count > 0)
                {
                    byte[] bytes = new byte[count];

                    for (int i = prefixed ? 2 : 0, position = 0; i < stream.Length - 1; i += 2)
                    {
                        char val1 = stream[i];
                        char val2 = stream[i + 1];

                        char[] token = new char[2] { val1, val2 };
                        String value = new String(token);

                        bytes[position++] = nR.J(value, (byte)0);
                    }
                    result = bytes;
                }
                else
                {
                    result = new byte[0];
                }
            }
            else
            {
                result = new byte[0];
            }

            return result;
        }

        private static bool IsIntegerValue(object value)
        {
            return (value is int);
        }

        private static bool IsStringValue(object value)
        {
            return (value is string);
        }

        private static object GetValueToRemoveIllegalCharacter(object value)
        {
            object item;

            if (IsStringValue(value))
            {
                char[] token = ((string)value).ToCharArray();

                // The new string holds every character of the input, so the lookup key equals the
                // input string; values that are not strings pass through unchanged.
                item = new string(token, 0, ((string)value).Length);
            }
            else
            {
                item = value;
            }
            return item;
        }

        private static bool ContainsMatch(string[] patterns, string value)
        {
            foreach (string pattern in patterns)
            {
                if (kDP.O(pattern, value))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool StartsWithAny(string[] prefixes, string value)
        {
            // No prefixes means no filter, so every path is accepted.
            if (prefixes == null || prefixes.Length == 0)
            {
                return true;
            }

            foreach (string prefix in prefixes)
            {
                if (value.StartsWith(prefix))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
