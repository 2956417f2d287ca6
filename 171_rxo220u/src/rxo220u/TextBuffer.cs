/*
 * Mutable text wrapper over a ckS builder that adds string-like queries and edits. Length reads
 * builder.Y() and CharAt reads builder.O, and StartsWith, EndsWith and TrimChar are built on those
 * two. Set first calls builder.U(0), the same call Clear makes. RemoveFirst, Keep and Trim rebuild
 * the text through Set, and SetLength rebuilds it through Keep.
 */
using System;
namespace rxo220u {
     class TextBuffer {

        private ckS builder;

        public TextBuffer()
        {
            this.builder = new ckS();
        }

        public void Set(String s)
        {
            builder.U(0);
            if (!pO.YF(s)) builder.Mg(s);
        }

        public void Set(TextBuffer buffer)
        {
            this.Set(buffer.GetText());
        }

        public void Clear()
        {
            builder.U(0);
        }

        public String GetText()
        {
            return builder.ToString();
        }

        public int ToInt()
        {
            return pO.Qw(builder.ToString(), 0);
        }

        public byte[] ToBytes()
        {
            return this.ToByteArray(GetText());
        }

        public int Length()
        {
            return builder.Y();
        }

        public bool StartsWith(String s)
        {
            // A prefix longer than the text is rejected before the loop, so builder.O is never
            // asked for a position past the end.
            if (s.Length > builder.Y())
            {
                return false;
            }
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != builder.O(i)) return false;
            }
            return true;
        }

        public bool EndsWith(String s)
        {
            if (s.Length > builder.Y())
            {
                return false;
            }
            // Aligns s with the tail of the text. For "hello" and "lo", start is 3, and s[0] and
            // s[1] are compared with positions 3 and 4.
            int start = builder.Y() - s.Length;
            for (int i = start; i < builder.Y(); i++)
            {
                if (s[i - start] != builder.O(i)) return false;
            }
            return true;
        }

        public void TrimSpaces()
        {
            this.TrimChar(' ');
        }

        /// <summary>
        /// The leading scan stops at the end of the text; trailing scan stops at length 0.
        /// </summary>
        public void TrimChar(char c)
        {
            // Leading characters are removed first, so the trailing scan runs on the shortened
            // text. A text made only of c is cut to length 0.
            int i;
            for (i = 0; i < this.Length() && builder.O(i) == c; i++)
            {
            }
            this.RemoveLeading(i);
            i = this.Length();
            while (i > 0 && builder.O(i - 1) == c)
            {
                i--;
            }
            this.SetLength(i);
        }

        public void Trim()
        {
            // Uses string.Trim, so all leading and trailing whitespace is removed, unlike
            // TrimSpaces, which strips only ' '.
            this.Set(GetText().Trim());
        }

        public void Append(String s)
        {
            builder.Mg(s);
        }

        public void Append(int i)
        {
            builder.Mg("" + i);
        }

        public void Append(long i)
        {
            builder.Mg("" + i);
        }

        public char CharAt(int i)
        {
            return builder.O(i);
        }

        public void Append(char c)
        {
            builder.Mg(c);
        }

        public void RemoveFirst(int len)
        {
            this.Set(cuZ.d(builder, len));
        }

        public void Keep(int start, int end)
        {
            this.Set(cuZ.q(builder, start, end));
        }

        public bool IsEqual(String other)
        {
            return pO.Qy(builder.ToString(), other);
        }

        public bool IsEqualIgnoreCase(String other)
        {
            return pO.QN(builder.ToString(), other);
        }

        public int IndexOf(String s)
        {
            return builder.f(s);
        }

        public int IndexOf(String s, int find)
        {
            return builder.p(s, find);
        }

        public int IndexOf(char c, int find)
        {
            return builder.p("" + c, find);
        }

        public int LastIndexOf(String s)
        {
            return builder.q(s);
        }

        public int LastIndexOf(char c)
        {
            return this.LastIndexOf("" + c);
        }

        public String ToUpper()
        {
            return builder.ToString().ToUpper();
        }

        public void Replace(String replace, String with)
        {
            // Only the first match reported by builder.f (the same search IndexOf uses) is
            // replaced; with no match the text is left unchanged.
            int inx = builder.f(replace);
            if (inx >= 0)
            {
                builder.h(inx, inx + replace.Length, with);
            }
        }

        public void SetLength(int len)
        {
            // A shorter length cuts the text with Keep(0, len), and a longer one pads it with
            // spaces, so SetLength(5) on "ab" gives "ab   ".
            if (this.Length() == len) return;
            if (this.Length() > len)
            {
                this.Keep(0, len);
            }
            for (int i = this.Length(); i < len; i++) this.Append(' ');
        }

        public void RemoveLeading(int sum)
        {
            // An oversize count is clamped, so RemoveFirst is never given more than the current
            // text length.
            if (sum > this.Length()) sum = this.Length();
            this.RemoveFirst(sum);
        }

        public void AppendConverted(String str)
        {
            this.Append(pO.YL(str));
        }

        public void AppendConvertedAlt(String str)
        {
            this.Append(pO.Ya(str));
        }

        private byte[] ToByteArray(String str)
        {
            // Writes one byte per char and keeps only the low 8 bits. 'A' gives 0x41, 'é' (U+00E9)
            // gives 0xE9 and '€' (U+20AC) gives 0xAC, so text outside U+0000 to U+00FF does not
            // survive a round trip.
            byte[] buf = new byte[str.Length];
            for (int i = 0; i < str.Length; i++)
            {
                buf[i] = (byte)str[i];
            }
            return buf;
        }

    }
}
