/*
 * Serves as the base for catalog queries: it passes the query text to JlJ with fixed extra
 * arguments. Its static helpers append SQL filter fragments to a PHR builder and return the
 * builder for chaining. It also parses catalog text into ints and bools, treating the text "null"
 * as absent.
 */
namespace frp200W
{
    using System;

    internal abstract class JlM : JlJ
    {
        protected internal JlM(string query, JxR connection) : base(query, connection, (UdT)null, 0, false)
        {
        }

        private static string EscapeQuotes(string value)
        {
            // Doubling each single quote keeps the value inside a SQL string literal. null stays
            // null.
            string escaped = value == null ? null : value.Replace("'", "''");
            return escaped;
        }

        private static bool IsQuoted(string value)
        {
            // Requiring a length above 1 keeps a lone double quote from counting as quoted.
            bool quoted = !bV.yb(value) && value.StartsWith("\"") && value.EndsWith("\"") && value.Length > 1;
            return quoted;
        }

        /// <summary>
        /// Appends prefix, column, then ='value'. For example, "\"My'Tab\"" loses its outer quotes
        /// and is written as relname='My''Tab'.
        /// </summary>
        protected internal static PHR V(PHR builder, string column, string value, string prefix)
        {
            PHR result;
            if (IsQuoted(value))
            {
                value = PHE.Y(value, 1, value.Length - 1);
            }

            value = EscapeQuotes(value);
            builder.vR(prefix).vR(column).vR("='").vR(value).vR("'");
            result = builder;
            return result;
        }

        protected internal static PHR w(PHR builder, string column)
        {
            // Excludes pg_toast, and any pg_temp_ or pg_toast_temp_ name other than the session's
            // own, which is taken from the first entry of current_schemas(true).
            builder.vR(column).vR(" NOT IN ('pg_toast') AND ");
            builder.vR("(").vR(column).vR(" !~ '^pg_temp_'  OR ").vR(column).vR(" = (pg_catalog.current_schemas(true))[1]) AND ").vR("(").vR(column).vR(" !~ '^pg_toast_temp_'  OR ").vR(column).vR(" = replace((pg_catalog.current_schemas(true))[1], 'pg_temp_', 'pg_toast_temp_')) ");
            PHR result = builder;
            return result;
        }

        protected internal static PHR Y(PHR builder, string schema)
        {
            // schema is appended unescaped, as an SQL expression.
            PHR result = builder.vR(" AND has_schema_privilege(").vR(schema).vR(",'USAGE')");
            return result;
        }

        protected internal static PHR g(PHR builder, string table, string[] privileges)
        {
            PHR result;
            foreach (string privilege in privileges)
            {
                builder.vR(" AND has_table_privilege(").vR(table).vR(",'").vR(EscapeQuotes(privilege)).vR("')");
            }

            result = builder;
            return result;
        }

        protected internal static void t(PHR builder, string prefix, string[] schemas)
        {
            // Names are escaped and comma-separated. needsComma places a separator before every
            // name except the first.
            builder.vR(" AND ").vR(prefix).vR("nspname NOT IN (");
            bool needsComma = false;
            foreach (string schema in schemas)
            {
                if (needsComma)
                {
                    builder.vR(",");
                }

                builder.vR("'").vR(EscapeQuotes(schema)).vR("'");
                needsComma = true;
            }

            builder.vR(")");
        }

        protected internal static int g(string value, int defaultValue)
        {
            // Text "null" gives the default. Any other text is decided by bV.u.
            int result = PHE.c(value, "null") ? defaultValue : bV.u(value, defaultValue);
            return result;
        }

        protected internal static bool D(string value, bool defaultValue)
        {
            // "never" and "null" both give false, whatever defaultValue is.
            bool result = !PHE.c(value, "never") && !PHE.c(value, "null") && bV.KK(value, defaultValue);
            return result;
        }

        protected internal override Jcx yU(JcE reader, bool flag, Jcx current)
        {
            Jcx result = new JcS(flag, this.Q(), u(), this);
            return result;
        }
    }
}
