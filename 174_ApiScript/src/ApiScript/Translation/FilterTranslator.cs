/*
 * Turns filter conditions, sort keys, aggregate names and array-size tests into nested BsonWriter
 * elements. Each element is opened with BeginSimpleElement(name, code) and must be closed by a
 * matching EndElement. Integer codes steer the process: ResolveFieldType and GetFieldType pick a
 * code for a field, and AdjustType revises code 7. FormatValue or ConvertValueForType then renders
 * the value for that code before WriteCondition, WriteSimpleCondition or WriteInList writes it.
 * Codes 3 and 4 open containers whose children follow, which is how operator wrappers such as $not
 * and $in are nested.
 */
using System;

namespace ApiScript.Translation
{
    internal sealed class FilterTranslator
    {
        /// <summary>
        /// Looks the field up through CursorFactory2.m and n. A null session, a missing column or
        /// any exception from that lookup falls back to converting l through BsonToSqlType.
        /// </summary>
        public static int ResolveFieldType(DatabaseSession e, string g, string h, string i, int l)
        {
            ColumnDefinition column = null;
            if (e != null)
            {
                try
                {
                    var columns = CursorFactory2.m(e, null, g, h);
                    column = columns.n(i);
                }
                catch (Exception)
                {
                }
            }
            if (column != null)
            {
                return GetFieldType(column);
            }
            else
            {
                return CollectionSchemaBase.BsonToSqlType(l);
            }
        }

        public static int GetFieldType(ColumnDefinition e)
        {
            SharedHelpers.RequireNotNull(e, "cInfo");
            // Order of preference: the column's other:datasourcedatatype value unless
            // StringHelper.JJ is true for it, then e.i(), and only when both are absent the code
            // from e.Q().
            return !StringHelper.JJ(e.Wx("other:datasourcedatatype")) ?
                CollectionSchemaBase.SqlNameToBsonType(e.Wx("other:datasourcedatatype")) :
                e.i() != null ?
                CollectionSchemaBase.SqlNameToBsonType(e.i()) :
                CollectionSchemaBase.BsonToSqlType(e.Q());
        }

        public static int AdjustType(int e, TypedValue g, JsonMode h)
        {
            // Only code 7 is ever revised, and outside Strict mode it stays 7. In Strict mode a
            // string that ObjectIdValue.TryParse rejects, for example "abc", becomes 2, and a
            // non-string value takes BsonToSqlType of g.n().
            if (7 != e)
            {
                return e;
            }
            var type = e;
            if (JsonMode.Strict == h)
            {
                if (g.t() == ValueKind.String)
                {
                    var objectId = ObjectIdValue.TryParse(g.r(""), JsonMode.Strict);
                    if (objectId == null)
                    {
                        type = 2;
                    }
                }
                else
                {
                    type = CollectionSchemaBase.BsonToSqlType(g.n());
                }
            }
            return type;
        }

        public static string LogicalOperatorName(JoinKind e)
        {
            // Any kind other than And, including unlisted ones, yields $or.
            return (JoinKind.And == e) ? "$and" : "$or";
        }

        static string GetComparisonOperator(ExpressionOperator e)
        {
            // Equal and Is return an empty name because WriteCondition writes them as a direct
            // field-and-value element, with no operator wrapper.
            if (e == ExpressionOperator.Equal)
            {
                return "";
            }
            else if (e == ExpressionOperator.Is)
            {
                return "";
            }
            else if (e == ExpressionOperator.NotEqual)
            {
                return "$ne";
            }
            else if (e == ExpressionOperator.IsNot)
            {
                return "$ne";
            }
            else if (e == ExpressionOperator.GreaterThan)
            {
                return "$gt";
            }
            else if (e == ExpressionOperator.LessThan)
            {
                return "$lt";
            }
            else if (e == ExpressionOperator.GreaterThanOrEqual)
            {
                return "$gte";
            }
            else if (e == ExpressionOperator.LessThanOrEqual)
            {
                return "$lte";
            }
            else
            {
                return "";
            }
        }

        public static string FormatValue(TypedValue e, int g, bool h)
        {
            var s = "";
            // Returns the text that SetValue receives. For code 5, byte[], ZipStreamReader and
            // BinaryBlock are checked in that order and rendered with StringHelper.JG; any other
            // value renders an empty array.
            if (5 == g)
            {
                var bytes = new byte[0];
                var value = e.X();
                if (value is byte[])
                {
                    bytes = (byte[])value;
                }
                else if (value is ZipStreamReader)
                {
                    bytes = StringHelper.n((BinaryBlock)(ZipStreamReader)value);
                }
                else if (value is BinaryBlock)
                {
                    bytes = ((BinaryBlock)value).m();
                }
                s = StringHelper.JG(bytes);
            }
            else if (9 == g)
            {
                var value = e.X();
                // An existing BsonDateTime is rendered from oM(). Anything else is taken as text,
                // passed through SerializerOptions.W.SD with 6 and 255 and then lS, and converted
                // by ParseToUnixMillis.
                if (value is BsonDateTime)
                {
                    s = "" + ((BsonDateTime)value).oM();
                }
                else
                {
                    var parsed = SerializerOptions.W.SD(e.r(""), 6, 255);
                    s = "" + BsonDateTimeUtility.ParseToUnixMillis(SerializerOptions.W.lS(parsed));
                }
            }
            else if (17 == g)
            {
                s = "" + BsonDateTimeUtility.ToTimestamp(e.i(null));
            }
            else if (7 == g)
            {
                var text = e.r("");
                var objectId = ObjectIdValue.FromString(text);
                // Text that ObjectIdValue.FromString cannot parse is written unchanged rather than
                // rejected.
                if (objectId != null)
                {
                    s = objectId.ToFormattedString(JsonMode.Default);
                }
                else
                {
                    s = text;
                }
            }
            else
            {
                s = e.r(null);
                // h marks a LIKE pattern, which is rewritten into an anchored regex; the other
                // codes ignore h.
                if (h)
                {
                    s = LikeToRegex(s);
                }
            }
            return s;
        }

        public static object ConvertValueForType(object e, int g, bool h)
        {
            // This is the object counterpart of FormatValue and returns typed values instead of
            // text. Codes 9 (for non-BsonDateTime values), 17 and 7, and any value with h set,
            // cast e to String, so a value of another type throws InvalidCastException there. Code
            // 5 turns anything but byte[] or BinaryBlock into an empty array.
            if (5 == g)
            {
                var bytes = new byte[0];
                var value = e;
                if (value is byte[])
                {
                    bytes = (byte[])value;
                }
                else if (value is BinaryBlock)
                {
                    bytes = ((BinaryBlock)value).m();
                }
                return bytes;
            }
            else if (9 == g)
            {
                if (e is BsonDateTime)
                {
                    return ((BsonDateTime)e).oM();
                }
                else
                {
                    return BsonDateTimeUtility.ParseToUnixMillis((String)e);
                }
            }
            else if (17 == g)
            {
                return BsonDateTimeUtility.ParseTimestamp((String)e);
            }
            else if (7 == g)
            {
                var objectId = ObjectIdValue.FromString((String)e);
                if (objectId != null)
                {
                    return objectId.ToFormattedString(JsonMode.Default);
                }
                else
                {
                    return e;
                }
            }
            else if (h)
            {
                return LikeToRegex((String)e);
            }
            else
            {
                return e;
            }
        }

        static string LikeToRegex(String e)
        {
            // Characters in this set get a backslash in front so they match literally. % and _ are
            // absent because they become wildcards.
            string specialChars = "^$[].-+*?/(){}|";
            var builder = new PathBuilder();
            builder.MN("^");
            var escaped = false;
            // Example: a%b_ sends ^, a, .*, b, . and $ to MN in turn, and a.b sends ^, a, a
            // backslash, ., b and $.
            for (int index = 0; index < e.Length; ++index)
            {
                char ch = e[index];
                // A backslash toggles escaped and is itself dropped. A second backslash right
                // after it turns escaped off and emits one backslash. A backslash before % or _
                // keeps that character literal, and escaped is cleared by the next other
                // character.
                if (ch == '\\')
                {
                    escaped = !escaped;
                    if (!escaped)
                    {
                        builder.MN(ch);
                    }
                }
                else if (specialChars.IndexOf(ch) > -1)
                {
                    builder.MN("\\");
                    builder.MN(ch);
                }
                else if (!escaped && ch == '%')
                {
                    builder.MN(".*");
                }
                else if (!escaped && ch == '_')
                {
                    builder.MN(".");
                }
                else
                {
                    builder.MN(ch);
                }
                if (ch != '\\')
                {
                    escaped = false;
                }
            }
            builder.MN("$");
            return builder.ToString();
        }

        public static void WriteNode(BsonNode e, BsonWriter g)
        {
            // Codes 3 and 4 are containers: their children are written recursively in order, and
            // the node's own Value and Subtype are ignored.
            if (e.Type == 3 || e.Type == 4)
            {
                g.BeginSimpleElement(e.Name, e.Type);
                for (int i = 0; i < e.ChildCount(); ++i)
                {
                    var child = e.GetChildAt(i);
                    WriteNode(child, g);
                }
                g.EndElement();
            }
            else
            {
                g.BeginElement(e.Name, e.Type, e.Subtype);
                // Leaf values are written as text; concatenating with "" turns a null Value into
                // an empty string.
                g.SetValue(e.Value + "");
                g.EndElement();
            }
        }

        public static void WriteCondition(string e, ExpressionOperator g, Expression h, int i, BsonWriter l, ConnectionSettings m)
        {
            // NotIn writes {e: {$not: {$in: [...]}}} and In writes {e: {$in: [...]}}. Both require
            // h to be an ArrayExpression, or the cast throws.
            if (ExpressionOperator.NotIn == g)
            {
                l.BeginSimpleElement(e, 3);
                l.BeginSimpleElement("$not", 3);
                var list = (ArrayExpression)h;
                WriteInList(list.j(), i, l, m);
                l.EndElement();
                l.EndElement();
            }
            else if (ExpressionOperator.In == g)
            {
                l.BeginSimpleElement(e, 3);
                var list = (ArrayExpression)h;
                WriteInList(list.j(), i, l, m);
                l.EndElement();
            }
            else
            {
                var value = h.Rq();
                // Casting to object compares references, so only the exact TypedValue.b() instance
                // matches. That instance, and any value whose t() is ValueKind.Null, switches the
                // code to 10.
                if ((object)value == (object)TypedValue.b() ||
                    ValueKind.Null == value.t())
                {
                    i = 10;
                }
                if (ExpressionOperator.Like == g)
                {
                    // Like ignores the resolved code and always writes code 11, with the pattern
                    // converted to a regex.
                    WriteSimpleCondition(e, value, 11, true, l);
                }
                else if (ExpressionOperator.Equal == g)
                {
                    WriteSimpleCondition(e, value, i, false, l);
                }
                else if (ExpressionOperator.Is == g)
                {
                    WriteSimpleCondition(e, value, i, false, l);
                }
                else
                {
                    // The remaining comparisons become {e: {op: value}}, where the operator
                    // element carries the field's code. For code 4 the operator element gets no
                    // value.
                    l.BeginSimpleElement(e, 3);
                    var operatorName = GetComparisonOperator(g);
                    l.BeginSimpleElement(operatorName, i);
                    if (i != 4)
                    {
                        l.SetValue(FormatValue(value, i, false));
                    }
                    l.EndElement();
                    l.EndElement();
                }
            }
        }

        public static void WriteSimpleCondition(string e, TypedValue g, int h, bool i, BsonWriter l)
        {
            l.BeginSimpleElement(e, h);
            l.SetValue(FormatValue(g, h, i));
            l.EndElement();
        }

        static void WriteInList(Expression[] e, int g, BsonWriter h, ConnectionSettings i)
        {
            h.BeginSimpleElement("$in", 4);
            for (int b = 0; b < e.Length; ++b)
            {
                var item = e[b];
                var value = item.Rq();
                // In Dynamic schema mode, a string item compared against a code-2 field is written
                // as code 11 with its raw X() value, which bypasses FormatValue.
                if (g == 2 && value.t() == ValueKind.String && i.SchemaMode == SchemaModeKind.Dynamic)
                {
                    h.BeginSimpleElement("" + b, 11);
                    h.SetValue(value.X());
                    h.EndElement();
                }
                else
                {
                    // Items are keyed "0", "1" and so on by position. A null item is tagged 10 but
                    // still receives FormatValue output for the field's code.
                    if (value.t() == ValueKind.Null)
                    {
                        h.BeginSimpleElement("" + b, 10);
                    }
                    else
                    {
                        h.BeginSimpleElement("" + b, g);
                    }
                    h.SetValue(FormatValue(value, g, false));
                    h.EndElement();
                }
            }
            h.EndElement();
        }

        public static void WriteSortKeys(BsonWriter e, ChunkList<FieldPath> g)
        {
            // Each path is written as a dotted name with code 16 and value 1, in list order.
            for (int i = 0; i < g.Fx(); ++i)
            {
                var path = g.xp(i);
                e.BeginSimpleElement(path.ToDottedPath(), 16);
                e.SetValue("1");
                e.EndElement();
            }
        }

        public static void WriteIdFilter(BsonWriter e, string g, string h)
        {
            // Only the _id field with a null h gets code 16 and value 0. Any other case is written
            // as code-2 text from h, even when h is null.
            if (StringHelper.SY("_id", g) && null == h)
            {
                e.BeginSimpleElement(g, 16);
                e.SetValue("0");
                e.EndElement();
            }
            else
            {
                e.BeginSimpleElement(g, 2);
                e.SetValue(h);
                e.EndElement();
            }
        }

        public static void WriteArraySize(BsonWriter e, string g, string h)
        {
            // Always uses the plain $size form; the $filter form needs a direct call to
            // WriteArraySizeFilter with g false.
            WriteArraySizeFilter(e, true, g, h);
        }

        public static void WriteArraySizeFilter(BsonWriter e, bool g, string h, string i)
        {
            e.BeginSimpleElement(h, 3);
            if (g)
            {
                e.BeginSimpleElement("$size", 2);
                e.SetValue(i);
                e.EndElement();
            }
            else
            {
                // This builds {h: {$size: {$filter: {input: i, as: element, cond: {$ne:
                // [$$element, valueless code-10 entry]}}}}}, so the size counts only elements that
                // differ from that entry.
                e.BeginSimpleElement("$size", 3);
                e.BeginSimpleElement("$filter", 3);
                e.BeginSimpleElement("input", 2);
                e.SetValue(i);
                e.EndElement();
                e.BeginSimpleElement("as", 2);
                e.SetValue("element");
                e.EndElement();
                e.BeginSimpleElement("cond", 3);
                e.BeginSimpleElement("$ne", 4);
                e.BeginSimpleElement("0", 2);
                e.SetValue("$$element");
                e.EndElement();
                e.BeginSimpleElement("1", 10);
                e.EndElement();
                e.EndElement();
                e.EndElement();
                e.EndElement();
                e.EndElement();
            }
            e.EndElement();
        }

        public static void WriteField(BsonWriter e, string g, string h, string i)
        {
            WriteNamedValue(e, g, h, 2, i);
        }

        public static void WriteNamedValue(BsonWriter e, string g, string h, int i, string l)
        {
            e.BeginSimpleElement(g, 3);
            e.BeginSimpleElement(h, i);
            e.SetValue(l);
            e.EndElement();
            e.EndElement();
        }

        public static string GetAggregateOperator(string e)
        {
            if (StringHelper.SY("sum", e))
            {
                return "$sum";
            }
            else if (StringHelper.SY("avg", e))
            {
                return "$avg";
            }
            else if (StringHelper.SY("max", e))
            {
                return "$max";
            }
            else if (StringHelper.SY("min", e))
            {
                return "$min";
            }
            else if (StringHelper.SY("count", e))
            {
                // count maps to $push and count_distinct to $addToSet, so both collect values
                // rather than produce a number. Unknown names yield an empty string.
                return "$push";
            }
            else if (StringHelper.SY("count_distinct", e))
            {
                return "$addToSet";
            }
            else
            {
                return "";
            }
        }

        public static Document FindMatchingRecord(DocumentList<Document> e, Document g)
        {
            var match = (Document)null;
            // Candidates are checked in list order, and each is tested against g.K() and then
            // g.n(). The first candidate matching either test wins, even if a later one matches
            // g.K(). No match, or an empty list, returns null.
            foreach (var candidate in e.P())
            {
                if (StringHelper.SY(candidate.n(), g.K()) ||
                    StringHelper.SY(candidate.K(), g.K()))
                {
                    match = candidate;
                    break;
                }
                else if (StringHelper.SY(candidate.n(), g.n()) ||
                    StringHelper.SY(candidate.K(), g.n()))
                {
                    match = candidate;
                    break;
                }
            }
            return match;
        }

        public static bool IsBlank(string e)
        {
            // Blank means null, or a string that SY matches against a lone NUL character.
            return null == e || StringHelper.SY("\0", e);
        }
    }
}
