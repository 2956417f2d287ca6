/*
 * Splits a number-format string into WYX tokens, one per V() call, moving a cursor along the text.
 * Backslash escapes and quoted runs give kind 2 literals and bracketed sections give kind 1. Digit
 * runs, "*" pairs, AM/PM and exponent markers, and any other single character give kind 3. "_"
 * gives a one-space literal, and WYX.X (kind 4) marks the end of input or an empty token.
 */
using System;
namespace rxo220u
{
    internal sealed class WYV
    {
        static WYV()
        {
            // w returns the first marker that matches, so "E+" and "E-" have to come before "E" or
            // they would never be found.
            WYV.dqn = new string[] { "AM/PM", "am/pm", "A/P", "a/p" };
            WYV.dqo = new string[] { "E+", "E-", "e+", "e-", "E", "e" };
        }
        public static string[] dqn;
        public static string[] dqo;
        private string text;
        private int position;
        private WYX current;
        public WYV(string text)
        {
            this.text = text;
            this.position = 0;
            this.current = WYX.X;
        }
        /// <summary>
        /// Returns the next token and also keeps it in current; the cursor ends just after the
        /// token.
        /// </summary>
        public WYX V()
        {
            char ch;
            if (this.d())
            {
                this.current = WYX.X;
                return WYX.X;
            }
            ch = this.PeekChar();
            this.current = WYX.X;
            // A trailing backslash is consumed and yields WYX.X.
            if (ch == '\\')
            {
                this.ReadChar();
                if (!this.d())
                {
                    this.current = new WYX(2, this.ReadChar().ToString());
                }
            }
            else if (ch == '"')
            {
                this.ReadChar();
                this.current = this.b();
            }
            else if (ch == '[')
            {
                this.ReadChar();
                this.current = this.f();
            }
            else if (ch == '_')
            {
                // "_" consumes itself and the next character and always yields one space, so "_)"
                // becomes " ".
                this.ReadChar();
                if (!this.d())
                {
                    this.ReadChar();
                    this.current = new WYX(2, " ");
                }
            }
            else if (ch == '*')
            {
                // "*" and the character after it form one token, such as "*-".
                this.ReadChar();
                if (!this.d())
                {
                    this.current = new WYX(3, string.Concat(ch, this.ReadChar()));
                }
            }
            else if (char.IsDigit(ch))
            {
                this.current = this.A();
            }
            else
            {
                // w only looks ahead, so a matched marker moves the cursor by its length here;
                // otherwise the single character is consumed as its own token.
                this.current = this.w();
                if (this.current.k == 3)
                {
                    this.position += this.current.G.Length;
                }
                else
                {
                    this.ReadChar();
                    this.current = new WYX(3, ch.ToString());
                }
            }
            return this.current;
        }
        public WYX w()
        {
            for (int index = 0; index < WYV.dqn.Length; index++)
            {
                string marker = WYV.dqn[index];
                if (this.position < this.text.Length &&
                        cuZ.l(this.text, this.position)
                            .StartsWith(marker))
                {
                    return new WYX(3, marker);
                }
            }
            for (int index = 0; index < WYV.dqo.Length; index++)
            {
                string marker = WYV.dqo[index];
                if (this.position < this.text.Length &&
                        cuZ.l(this.text, this.position)
                            .StartsWith(marker))
                {
                    return new WYX(3, marker);
                }
            }
            return WYX.X;
        }
        /// <summary>
        /// Reads up to and consumes the closing quote. An unterminated quote takes the rest of the
        /// text, and an empty pair yields WYX.X.
        /// </summary>
        public WYX b()
        {
            char ch;
            ckS builder = new ckS();
            while (!this.d())
            {
                ch = this.ReadChar();
                if (ch == '"')
                {
                    break;
                }
                builder.Mg(ch);
            }
            return builder.Y() > 0 ? new WYX(2, builder.ToString()) : WYX.X;
        }
        /// <summary>
        /// Like the quote reader but ends at "]", so "[Red]" yields kind 1 "Red"; "[]" yields
        /// WYX.X.
        /// </summary>
        public WYX f()
        {
            char ch;
            ckS builder = new ckS();
            while (!this.d())
            {
                ch = this.ReadChar();
                if (ch == ']')
                {
                    break;
                }
                builder.Mg(ch);
            }
            return builder.Y() > 0 ? new WYX(1, builder.ToString()) : WYX.X;
        }
        /// <summary>
        /// Reads a digit run and steps back over the first non-digit with S() so that V() reads it
        /// next; "00.0" yields "00" and leaves the cursor on ".".
        /// </summary>
        public WYX A()
        {
            ckS builder = new ckS();
            while (!this.d())
            {
                char ch = this.ReadChar();
                if (char.IsDigit(ch))
                {
                    builder.Mg(ch);
                }
                else
                {
                    this.S();
                    break;
                }
            }
            return builder.Y() > 0 ? new WYX(3, builder.ToString()) : WYX.X;
        }
        /// <summary>
        /// Throws at end of text, so every caller checks d() first.
        /// </summary>
        private char ReadChar()
        {
            if (this.d())
            {
                throw new Exception("End of input text was reached.");
            }
            return this.text[this.position++];
        }
        /// <summary>
        /// No bounds check here; V() calls it only after d() has returned false.
        /// </summary>
        private char PeekChar()
        {
            return this.text[this.position];
        }
        public bool d()
        {
            return this.position >= this.text.Length;
        }
        public void S()
        {
            this.position--;
        }
    }
}
