/*
 * Sorts a LIKE-style pattern into a numeric kind plus the text to compare. PatternTokenizer walks
 * the pattern once and tags each character as a '%' wildcard and as escaped (preceded by an
 * unescaped backslash). Parse then looks at where the unescaped wildcards sit and takes its body
 * from the unescaped literal text or from a re-escaped form. Tokenize must run before
 * GetLiteralText or GetEscapedText, because both read the list it fills.
 */
namespace QueryRewriting
{
    class LikePattern
    {
        /// <summary>
        /// Set by Parse: 0 for a null, empty or lone '%' pattern, or for wildcards on with no
        /// characters; 1 when there is no unescaped wildcard or wildcards are off; 2 for trailing
        /// only; 3 for leading only; 4 for both ends; 5 for any unescaped inner '%'.
        /// </summary>
        public readonly int Kind;
        public readonly string Body;
        public readonly string Original;
        public readonly string Escape;
        public LikePattern(int kind, string body, string original, string escape) { Kind = kind; Body = body; Original = original; Escape = escape; }
        public static LikePattern Parse(string pattern, string escape, bool useWildcards)
        {
            LikePattern result;
            if (pattern == null) { result = new LikePattern(0, null, null, escape); }
            else if (useWildcards)
            {
                PatternTokenizer tokenizer = new PatternTokenizer(pattern); PatternChar[] chars = tokenizer.Tokenize(); string literal = tokenizer.GetLiteralText(); int count = chars.Length;
                if (count == 0) { result = new LikePattern(0, null, null, escape); }
                else
                {
                    int kind; string body;
                    if (count == 1)
                    {
                        if (chars[0].IsWildcard()) { kind = 0; body = null; }
                        else { kind = 1; body = literal; }
                    }
                    else
                    {
                        int length = literal.Length;
                        bool leading = chars[0].IsWildcard() && !chars[0].IsEscaped();
                        bool trailing = chars[count - 1].IsWildcard() && !chars[count - 1].IsEscaped();
                        // Inner wildcards outrank the end checks, so 'a%b%' is kind 5 even though
                        // it also ends in '%'.
                        bool inner = false; for (int i = 1; i < count - 1; i++) { PatternChar current = chars[i]; if (current.IsWildcard() && !current.IsEscaped()) { inner = true; break; } }
                        if (inner) { kind = 5; body = tokenizer.GetEscapedText(); }
                        else if (leading && trailing) { kind = 4; body = StringSlice.Substring(literal, 1, length - 1); }
                        else if (leading) { kind = 3; body = StringSlice.Substring(literal, 1, length); }
                        else if (trailing) { kind = 2; body = StringSlice.Substring(literal, 0, length - 1); }
                        else { kind = 1; body = literal; }
                    }
                    result = new LikePattern(kind, body, literal, escape);
                }
            }
            else { result = new LikePattern(1, pattern, pattern, escape); }
            return result;
        }
    }
    sealed class PatternChar
    {
        private readonly bool wildcard; private readonly bool escaped; private readonly char value;
        public PatternChar(char value, bool wildcard, bool escaped) { this.value = value; this.escaped = escaped; this.wildcard = wildcard; }
        public char Value() { char result = value; return result; }
        public bool IsEscaped() { bool result = escaped; return result; }
        public bool IsWildcard() { bool result = wildcard; return result; }
    }
    sealed class PatternTokenizer
    {
        private string text; private int length; private int position; private ValueList<PatternChar> chars; private string literal;
        public PatternTokenizer(string text) { this.text = text; position = 0; length = text.Length; chars = new ValueList<PatternChar>(); }
        public PatternChar[] Tokenize()
        {
            bool escaped = false;
            while (position < length)
            {
                bool wildcard = false; bool nextEscaped = false; char current = text[position];
                // A backslash escapes the next character only if it is not itself escaped. In
                // '\\%' the second backslash is text and the '%' stays an unescaped wildcard.
                if (current == '\\') { nextEscaped = !escaped; }
                else if (current == '%') { wildcard = true; }
                chars.Add(new PatternChar(current, wildcard, escaped)); escaped = nextEscaped; position++;
            }
            PatternChar[] result = chars.ToArray(); return result;
        }
        public string GetLiteralText()
        {
            string result;
            if (literal == null)
            {
                // Returns null before Tokenize or for an empty pattern without caching it, so a
                // later call can still build the text.
                if (chars == null || chars.GetCount() == 0) { return null; }
                TextBuilder builder = new TextBuilder();
                // Escape backslashes are dropped but the characters they escape are kept, so
                // 'a\%b' gives 'a%b'.
                for (int i = 0; i < chars.GetCount(); i++) { if (IsEscapePrefix(i)) { continue; } builder.Append(chars.GetAt(i).Value()); }
                literal = builder.ToString();
            }
            result = literal; return result;
        }
        public string GetEscapedText()
        {
            TextBuilder builder = new TextBuilder();
            // Puts a backslash back before each escaped '%', each escaped '_' and each backslash
            // kept as text, and leaves unescaped '%' bare. 'a%b\%c' comes out unchanged, while
            // 'a\b' becomes 'a\\b'.
            for (int i = 0; i < chars.GetCount(); i++) { if (IsEscapePrefix(i)) { continue; } PatternChar current = chars.GetAt(i); char value = current.Value(); bool wildcard = current.IsWildcard() && !current.IsEscaped(); bool escapedUnderscore = value == '_' && current.IsEscaped(); if (!wildcard && (value == '%' || value == '\\' || escapedUnderscore)) { builder.Append('\\'); } builder.Append(value); }
            string result = builder.ToString(); return result;
        }
        private bool IsEscapePrefix(int index)
        {
            PatternChar current = chars.GetAt(index); bool result;
            // A backslash counts as an escape prefix only when it is unescaped, not last, and
            // followed by one of % _ ^ [ ] or a backslash. Any other backslash stays in the text.
            if (!(current.Value() == '\\' && !current.IsEscaped() && index + 1 < chars.GetCount())) { result = false; }
            else { char next = chars.GetAt(index + 1).Value(); result = next == '%' || next == '_' || next == '^' || next == '[' || next == ']' || next == '\\'; }
            return result;
        }
    }
}
