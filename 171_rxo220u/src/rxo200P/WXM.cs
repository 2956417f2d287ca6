/*
 * Splits a number-format string into WXT tokens, one per call to r, moving a single cursor left to
 * right. A backslash-escaped character, quoted text and the single space returned for an
 * underscore pair get 2. Bracketed text gets 1. Digit runs, star pairs, AM/PM-style markers,
 * exponent markers and any other single character get 3. WXT.J marks both the end of input and
 * pieces that produce nothing, so callers check U to tell the two apart.
 */
namespace rxo200P
{
    using System;

    internal sealed class WXM
    {
        /// <summary>
        /// Time markers, which l tries before H. Longer spellings come first because the first
        /// StartsWith match wins.
        /// </summary>
        public static string[] f;
        /// <summary>
        /// Exponent markers. E+ and E- come before E, so "E+" becomes one token instead of E
        /// followed by +.
        /// </summary>
        public static string[] H;

        private string text;
        private int position;
        private WXT current;

        public WXM(string format)
        {
            this.text = format;
            this.position = 0;
            this.current = WXT.J;
        }

        /// <summary>
        /// For example, the format 0.00"kg" yields 3 "0", 3 ".", 3 "00", 2 "kg" and then J at the
        /// end.
        /// </summary>
        public WXT r()
        {
            char ch;
            WXT result;
            if (U())
            {
                this.current = WXT.J;
                result = WXT.J;
            }
            else
            {
                ch = Peek();
                this.current = WXT.J;
                if (ch == '\\')
                {
                    // A trailing backslash is consumed and yields the empty token.
                    Next();
                    if (!U())
                    {
                        this.current = new WXT(2, Next().ToString());
                    }
                }
                else if (ch == '"')
                {
                    Next();
                    this.current = A();
                }
                else if (ch == '[')
                {
                    Next();
                    this.current = W();
                }
                else if (ch == '_')
                {
                    Next();
                    if (!U())
                    {
                        Next();
                        this.current = new WXT(2, " ");
                    }
                }
                else if (ch == '*')
                {
                    Next();
                    if (!U())
                    {
                        this.current = new WXT(3, string.Concat(ch, Next()));
                    }
                }
                else if (char.IsDigit(ch))
                {
                    this.current = d();
                }
                else
                {
                    // A marker found by l is consumed by its length. Otherwise the single
                    // character becomes its own 3 token.
                    this.current = l();
                    if (this.current.v == 3)
                    {
                        this.position += this.current.u.Length;
                    }
                    else
                    {
                        Next();
                        this.current = new WXT(3, ch.ToString());
                    }
                }

                result = this.current;
            }

            return result;
        }

        /// <summary>
        /// Checks f before H and returns the first marker that iPV.V at the cursor starts with. It
        /// does not move the cursor; r advances it.
        /// </summary>
        public WXT l()
        {
            foreach (string marker in f)
            {
                if (this.position < this.text.Length && iPV.V(this.text, this.position).StartsWith(marker))
                {
                    return new WXT(3, marker);
                }
            }

            foreach (string marker in H)
            {
                if (this.position < this.text.Length && iPV.V(this.text, this.position).StartsWith(marker))
                {
                    return new WXT(3, marker);
                }
            }

            return WXT.J;
        }

        /// <summary>
        /// Reads up to the closing quote, which is consumed. An unclosed quote takes the rest of
        /// the text, and an empty pair "" yields J.
        /// </summary>
        public WXT A()
        {
            char ch;
            iPT buffer = new iPT();
            while (!U())
            {
                ch = Next();
                if (ch == '"')
                {
                    break;
                }

                buffer.bz(ch);
            }

            WXT result = buffer.r() > 0 ? new WXT(2, buffer.ToString()) : WXT.J;
            return result;
        }

        /// <summary>
        /// Reads up to the closing bracket, so [Red] yields 1 "Red" and [] yields J. An unclosed
        /// bracket takes the rest of the text.
        /// </summary>
        public WXT W()
        {
            char ch;
            iPT buffer = new iPT();
            while (!U())
            {
                ch = Next();
                if (ch == ']')
                {
                    break;
                }

                buffer.bz(ch);
            }

            WXT result = buffer.r() > 0 ? new WXT(1, buffer.ToString()) : WXT.J;
            return result;
        }

        /// <summary>
        /// When a non-digit ends the run, it is pushed back with X so that r reads it next. At the
        /// end of input nothing is pushed back.
        /// </summary>
        public WXT d()
        {
            iPT buffer = new iPT();
            while (!U())
            {
                char ch = Next();
                if (char.IsDigit(ch))
                {
                    buffer.bz(ch);
                }
                else
                {
                    X();
                    break;
                }
            }

            WXT result = buffer.r() > 0 ? new WXT(3, buffer.ToString()) : WXT.J;
            return result;
        }

        /// <summary>
        /// Throws at the end of input; each caller in this class checks U before reaching it.
        /// </summary>
        private char Next()
        {
            if (U())
            {
                throw new System.Exception("End of input text was reached.");
            }

            char ch = this.text[this.position];
            this.position++;
            return ch;
        }

        /// <summary>
        /// Has no bounds check; r calls it only after U has returned false.
        /// </summary>
        private char Peek()
        {
            char ch = this.text[this.position];
            return ch;
        }

        public bool U()
        {
            bool atEnd = this.position >= this.text.Length;
            return atEnd;
        }

        /// <summary>
        /// Only d calls this, right after reading a character, so the cursor cannot drop below
        /// zero.
        /// </summary>
        public void X()
        {
            this.position--;
        }

        static WXM()
        {
            string[] markers = new string[4];
            markers[0] = "AM/PM";
            markers[1] = "am/pm";
            markers[2] = "A/P";
            markers[3] = "a/p";
            f = markers;
            markers = new string[6];
            markers[0] = "E+";
            markers[1] = "E-";
            markers[2] = "e+";
            markers[3] = "e-";
            markers[4] = "E";
            markers[5] = "e";
            H = markers;
        }
    }
}
