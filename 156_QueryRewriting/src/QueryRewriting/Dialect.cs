/*
 * Supplies the lexical settings that SQL parsing reads: escape characters, string-literal escape
 * characters, charset introducers, parameter markers, operator characters and a collation hook.
 * Subclasses may override any getter. Default is a DefaultDialect, which overrides nothing, so it
 * exposes exactly these base values.
 */
namespace QueryRewriting
{
    public abstract class Dialect
    {
        public static QueryRewriting.Dialect Default = new QueryRewriting.Dialect.DefaultDialect();

        /// <summary>
        /// Builds a new array on each call, so a caller may change the returned array without
        /// affecting later calls or other callers.
        /// </summary>
        public virtual char[] GetEscapeChars()
        {
            char[] result;
            char[] chars = new char[1];
            chars[0] = '\\';
            result = chars;
            return result;
        }

        public virtual char[] GetLiteralEscapeChars()
        {
            char[] result;
            char[] chars = new char[1];
            chars[0] = '\\';
            result = chars;
            return result;
        }

        public virtual string[] GetIntroducers()
        {
            string[] result;
            string[] introducers = new string[3];
            introducers[0] = "_latin1";
            introducers[1] = "_utf8";
            introducers[2] = "N";
            result = introducers;
            return result;
        }

        public virtual string[] GetParameterMarkers()
        {
            string[] result;
            string[] markers = new string[2];
            markers[0] = "?";
            markers[1] = "@";
            result = markers;
            return result;
        }

        public virtual string GetOperatorChars()
        {
            string result = "!<=>*,+-%/|&";
            return result;
        }

        /// <summary>
        /// The base version reads nothing from the cursor and always returns Token.Empty, so no
        /// collation is recognized unless a subclass overrides this.
        /// </summary>
        public virtual QueryRewriting.Token GetCollation(QueryRewriting.IReadCursor cursor)
        {
            QueryRewriting.Token result = QueryRewriting.Token.Empty;
            return result;
        }

        protected Dialect()
        {}

        private sealed class DefaultDialect : QueryRewriting.Dialect
        {
            public DefaultDialect()
            {}
        }
    }
}
