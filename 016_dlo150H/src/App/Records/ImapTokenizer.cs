/*
 * Splits an IMAP response string into successive tokens, moving one read cursor through the text:
 * atoms, quoted strings, {n} literals and whole parenthesized lists. An optional constructor flag
 * strips one outer pair of parentheses so that the list's members are read one by one. ReadToken
 * picks a case from the first non-space character, and every call starts where the previous one
 * stopped. The static helpers unescape and build quoted strings, and ReadLastQuoted pulls the last
 * quoted value without moving the cursor.
 */
using System;

namespace App.Records
{
    internal sealed class ImapTokenizer
    {
        private string text;
        /// <summary>
        /// Exclusive end of the readable text; it is one less than the text's length when the
        /// constructor drops a closing ')'.
        /// </summary>
        private int length;
        internal ImapTokenizer(string a) : this(a, false)
        {
        }
        /// <summary>
        /// Read cursor. Field initializers run before the constructor body, so the constructor's
        /// increment starts from zero.
        /// </summary>
        private int position = 0;
        /// <summary>
        /// When b is set, a leading '(' moves the cursor past it and a trailing ')' shortens
        /// length. The two checks are separate, so a text with only one of the two parentheses
        /// still loses that one.
        /// </summary>
        internal ImapTokenizer(string a, bool b)
        {
            this.text = a;
            this.length = a.Length;
            bool d = !b;
            if (!d)
            {
                d = this.length <= 0;
                if (!d)
                {
                    d = !(a[0] == '(');
                    if (!d)
                    {
                        this.position++;
                    }
                    d = !(a[this.length - 1] == ')');
                    if (!d)
                    {
                        this.length--;
                    }
                }
            }
        }
        internal string ReadValue()
        {
            string a = this.ReadToken(true);
            return a;
        }
        /// <summary>
        /// The parameter a is not read. Any exception, such as an index running past an
        /// unterminated token, sends the cursor to the end and yields an empty string.
        /// </summary>
        internal string ReadToken(bool a)
        {
            int b;
            int d;
            char e;
            string g;
            bool k = this.HasMore();
            string result;
            if (!k)
            {
                result = "";
            }
            else
            {
                try
                {
                    // d is recorded before the leading spaces are skipped, so it is the token's
                    // start only when no space precedes it.
                    d = this.position;
                    e = this.text[this.position++];
                    while (e == ' ')
                    {
                        e = this.text[this.position++];
                    }
                    k = !(e == '{');
                    if (!k)
                    {
                        // Literal case: "{3}\r\nabc rest" from 0 parses 3, so the cursor moves to
                        // 2+1+2+3=8, the value is the span 5..8 ("abc"), and the space at 8 is
                        // skipped.
                        int p = this.text.IndexOf('}', this.position);
                        int q = ImapSession.ParseInt(ImapText.B(this.text, d + 1, p));
                        this.position = p + 1 + "\r\n".Length + q;
                        b = this.position;
                        k = (this.position >= this.length || !(this.text[this.position] == ' '));
                        if (!k)
                        {
                            this.position++;
                        }
                        g = ImapText.B(this.text, p + 1 + "\r\n".Length, b);
                    }
                    else
                    {
                        k = !(e == '"');
                        if (!k)
                        {
                            TextBuilder r = new TextBuilder();
                            // ReadQuotedContent returns the index of the closing quote. The +2
                            // steps over that quote and the separator after it.
                            this.position = ImapTokenizer.ReadQuotedContent(this.text, this.position, r) + 2;
                            g = r.y();
                        }
                        else
                        {
                            k = !(e == '(');
                            if (!k)
                            {
                                // t is the nesting depth. Quoted strings and literals are skipped
                                // whole, so parentheses inside them do not change t. For (a (b)
                                // "c)") x the result is the raw text through the matching ')',
                                // parentheses included.
                                int t = 1;
                                while (this.position < this.length)
                                {
                                    switch (this.text[this.position++])
                                    {
                                        case '"':
                                            this.position = ImapTokenizer.ReadQuotedContent(
                                                this.text, this.position, new TextBuilder()) + 1;
                                            break;
                                        case '{':
                                            int p = this.text.IndexOf('}', this.position);
                                            int q = ImapSession.ParseInt(ImapText.B(this.text, this.position, p));
                                            this.position = p + 1 + "\r\n".Length + q;
                                            break;
                                        case '(':
                                            t++;
                                            break;
                                        case ')':
                                            t--;
                                            break;
                                    }
                                    if (t == 0)
                                    {
                                        break;
                                    }
                                }
                                b = this.position;
                                k = (this.position >= this.length || !(this.text[this.position] == ' '));
                                if (!k)
                                {
                                    this.position++;
                                }
                                g = ImapText.B(this.text, d, b);
                            }
                            else
                            {
                                // If there is no later space, IndexOf gives -1 and the cursor
                                // becomes 0. The cursor is then set to length+1, so the atom runs
                                // to length and HasMore turns false.
                                this.position = this.text.IndexOf(' ', this.position) + 1;
                                k = !(this.position == 0);
                                if (!k)
                                {
                                    this.position = this.length + 1;
                                }
                                g = ImapText.B(this.text, d, this.position - 1);
                            }
                        }
                    }
                    result = g;
                }
                catch (Exception)
                {
                    this.position = this.length;
                    result = "";
                }
            }
            return result;
        }
        /// <summary>
        /// Scans backwards from the text's last quote for an opening quote with no backslash before
        /// it, and returns the text between them still escaped. The cursor is not moved. When the
        /// searches run out of range, the catch returns an empty string.
        /// </summary>
        internal string ReadLastQuoted()
        {
            bool a = this.HasMore();
            string result;
            if (!a)
            {
                result = "";
            }
            else
            {
                try
                {
                    int b = this.text.LastIndexOf('"');
                    int d = this.text.LastIndexOf('"', b - 1);
                    while (true)
                    {
                        a = (d == 0 || this.text[d - 1] != '\\');
                        if (!a)
                        {
                            d = this.text.LastIndexOf('"', d - 1);
                        }
                        else
                        {
                            break;
                        }
                    }
                    result = ImapText.B(this.text, d + 1, b);
                }
                catch (Exception)
                {
                    result = "";
                }
            }
            return result;
        }
        /// <summary>
        /// Reads from b up to the first unescaped quote or the end of the string, and returns that
        /// index. A backslash before '"' or '\\' adds only the second character. Before any other
        /// character both are kept, and a trailing backslash is kept. For a\"b" from 0 it adds a"b
        /// and returns 4.
        /// </summary>
        internal static int ReadQuotedContent(string a, int b, TextBuilder d)
        {
            while (true)
            {
                bool flag = b >= a.Length;
                if (flag)
                {
                    break;
                }
                char c = a[b];
                flag = (c == '"');
                if (flag)
                {
                    break;
                }
                flag = (c == '\\' && b < a.Length - 1);
                if (flag)
                {
                    b++;
                    char c2 = a[b];
                    flag = (c2 != '"' && c2 != '\\');
                    if (flag)
                    {
                        d.Nj(c);
                    }
                    c = c2;
                }
                d.Nj(c);
                b++;
            }
            return b;
        }
        /// <summary>
        /// Escapes each backslash and quote and wraps the result in quotes. When b is true, a
        /// backslash or quote in the first or last position is dropped instead. So "x" with its
        /// quotes gives "x" for true and "\"x\"" for false.
        /// </summary>
        internal static string Quote(string a, bool b)
        {
            TextBuilder builder = new TextBuilder();
            for (int i = 0; i < a.Length; i++)
            {
                char c = a[i];
                bool flag = c == '\\' || c == '"';
                if (flag)
                {
                    flag = (!b || (i != 0 && i + 1 != a.Length));
                    if (!flag)
                    {
                        continue;
                    }
                    builder.Nj('\\');
                }
                builder.Nj(c);
            }
            string result = '"' + builder.y() + '"';
            return result;
        }
        internal bool HasMore()
        {
            // Compares against the possibly trimmed length, so a closing ')' dropped by the
            // constructor is never read.
            bool result = this.position < this.length;
            return result;
        }
    }
}
