/*
 * Turns SQL LIKE-style catalog patterns into case-insensitive regular expressions, and builds
 * catalog queries that filter columns with LIKE parameters. MatchesPattern does in-memory
 * matching. Every CreateCommand overload funnels into the array form, which appends one condition
 * for each pattern it uses and binds that pattern as a parameter named by its index.
 */
namespace eo160p
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;

    internal sealed class CatalogPattern
    {
        protected internal static bool MatchesPattern(string pattern, string value)
        {
            // A backslash makes the next pattern character literal, so "\%" matches a percent sign
            // and "\_" an underscore; a trailing backslash is dropped.
            char ch = '\\';
            // Characters in this set get a backslash prefix before they go into the regex; other
            // characters are copied as they are.
            char[] anyOf = new char[] { '-', '$', '^', '[', ']', '(', ')', '?' };
            bool escaped = false;
            StringBuilder builder = new StringBuilder();
            builder.Append("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                bool wasEscaped = escaped;
                if (!escaped && (c == ch))
                {
                    escaped = true;
                    continue;
                }
                escaped = false;
                // An unescaped % becomes ".*" and an unescaped _ becomes ".", so "ab%" yields
                // "^ab.*$" and "a_c" yields "^a.c$".
                if (!wasEscaped && (c == '%'))
                {
                    builder.Append(".*");
                }
                else if (!wasEscaped && (c == '_'))
                {
                    builder.Append(".");
                }
                else
                {
                    if (Array.IndexOf<char>(anyOf, c) > -1)
                    {
                        builder.Append('\\');
                    }
                    builder.Append(c);
                }
            }
            // The ^ and $ anchors make the pattern match the whole value, not a substring.
            builder.Append("$");
            try
            {
                return new Regex(builder.ToString(), RegexOptions.IgnoreCase).IsMatch(value);
            }
            catch
            {
                // If building or running the regex throws, the value counts as not matching
                // instead of the exception reaching the caller.
                return false;
            }
        }

        protected internal static iu CreateCommand(Wv connection, string sql)
        {
            // With no patterns no WHERE clause is added, so the SQL runs as given.
            return CreateCommand(connection, sql, new string[0], new string[0]);
        }

        protected internal static iu CreateCommand(Wv connection, string sql, string column, string pattern)
        {
            return CreateCommand(connection, sql, new string[] { column }, new string[] { pattern });
        }

        protected internal static iu CreateCommand(Wv connection, string sql, string[] columns, string[] patterns)
        {
            StringBuilder filter = new StringBuilder();
            fEp<fhW> parameters = new fEp<fhW>();
            // columns needs at least as many entries as patterns. Placeholders keep the index j
            // even when earlier patterns are skipped: if yM.le returns true for patterns[0] but
            // not for patterns[1] = "a%", the text is " WHERE  col like @1" with parameter "1"
            // bound to "a%".
            for (int j = 0; j < patterns.Length; j++)
            {
                if (!yM.le(patterns[j]))
                {
                    if (filter.Length > 0)
                    {
                        filter.Append(" AND ");
                    }
                    else
                    {
                        filter.Append(" WHERE ");
                    }
                    filter.Append(" " + columns[j] + " like @" + j);
                    parameters.Add(new fhW(j.ToString(), patterns[j]));
                }
            }
            iu command = new WW().a(connection, 1, sql + filter.ToString());
            command.g(parameters);
            return command;
        }

        public CatalogPattern()
        {
        }
    }
}
