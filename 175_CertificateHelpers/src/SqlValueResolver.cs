/*
 * Produces the value side of a SQL condition: it resolves a parameter reference against the
 * supplied list and strips one pair of matching quotes from literal text. The result is whatever
 * en.O returns for that text, the column's data type and the format. When a schema is given, it
 * first builds a map from "columnname" to "datatype" and throws if the condition's column
 * (condition.b.A) is not in it.
 */
using System;

namespace CertificateHelpers
{
    internal class SqlValueResolver
    {
        /// <summary>
        /// No schema or format is passed, so no column check is made and the type lookup uses an
        /// empty map. The result is cast to string.
        /// </summary>
        public static string ResolveString(ConditionNode condition, ItemList<QueryParameter> parameters)
        {
            string result = (string)SqlValueResolver.ResolveValue(condition, parameters, null, null);
            return result;
        }

        public static object ResolveValue(ConditionNode condition, ItemList<QueryParameter> parameters, ItemList<AttributeBag> schema, string format)
        {
            // The map stays empty when schema is null, so the type lookups later on find nothing
            // to match.
            StringMap<string, string> columnTypes = new StringMap<string, string>();
            bool flag = schema != null;
            if (flag)
            {
                for (int i = 0; i < schema.P(); i++)
                {
                    columnTypes.H(schema.T(i).GetAttr("columnname"), schema.T(i).GetAttr("datatype"));
                }
                // This check runs only when a schema is supplied, and it throws MarketoException2
                // naming the missing column.
                flag = !columnTypes.ContainsKey(condition.b.A);
                if (flag)
                {
                    throw new MarketoException2("SQLParserUtil", "Invalid column name: " + condition.b.A + ". Column not found in the table schema.");
                }
            }
            RO literal = condition.G;
            string text = literal.A;
            // Parameter lookup happens only when the literal's L() is true and a parameter list
            // exists. A parameter that is missing or has a null j leaves the literal's own text in
            // place.
            flag = (condition.G.L() && parameters != null);
            if (flag)
            {
                QueryParameter parameter = en.G(parameters, condition.G.A);
                flag = (parameter != null && parameter.j != null);
                if (flag)
                {
                    // With a schema and a parameter whose type is not "string" (compared
                    // case-insensitively), parameter.j is returned as the object it is, skipping
                    // quote handling. Otherwise its string form goes through the same path as a
                    // literal.
                    flag = (schema != null && !parameter.o.ToLower().Equals("string"));
                    if (flag)
                    {
                        en.O(parameter.j.ToString(), columnTypes.G(condition.b.A), format);
                        return parameter.j;
                    }
                    else
                    {
                        text = parameter.j.ToString();
                    }
                }
            }
            // The text must start and end with the same quote character, either single or double.
            // The text is then passed to StringHelper.w with 1 and Length - 1.
            flag = ((text.StartsWith("'") && text.EndsWith("'")) || (text.StartsWith("\"") && text.EndsWith("\"")));
            if (flag)
            {
                text = StringHelper.w(text, 1, text.Length - 1);
            }
            return en.O(text, columnTypes.G(condition.b.A), format);
        }
    }
}
