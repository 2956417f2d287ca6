using System;

namespace DataProvider {
    using System;

    internal class TextBuilder3 {
        public TextBuilder3()
{
            this.builder = new SqlBuilder();
        }

        private SqlBuilder builder;

        public void SetText(string text)
{
            this.builder.W(0);
            bool empty = StringUtil.vO((text));
            if (!empty) {
                this.builder.NM(text);
            }

        }

        public void CopyFrom(TextBuilder3 other)
{
            SetText(other.GetText());
        }

        public void Clear()
{
            this.builder.W(0);
        }

        public string GetText()
{
            string result = this.builder.ToString();
            return result;
        }

        public int GetIntValue()
{
            int result = StringUtil.tk(this.builder.ToString(), 0);
            return result;
        }

        public byte[] GetBytes()
{
            byte[] result = this.ToByteArray(GetText());
            return result;
        }

        public int GetLength()
{
            int result = this.builder.I();
            return result;
        }

        public bool StartsWith(string prefix)
{
            bool result;
            // An empty prefix always matches, and a prefix longer than GetLength never does.
            // Characters are compared position by position from 0, stopping at the first
            // difference.
            bool fits = prefix.Length <= this.builder.I();
            if (!fits) {
                result = false;
            } else {
                result = true;
                int i = 0;
                while (i < prefix.Length) {
                    fits = (prefix[i] == this.builder.A(i));
                    if (!fits) {
                        result = false;
                        break;
                    }

                    i++;
                }
            }

            return result;
        }

        public bool EndsWith(string suffix)
{
            bool result;
            bool fits = suffix.Length <= this.builder.I();
            if (!fits) {
                result = false;
            } else {
                result = true;
                // Comparison starts at GetLength minus the suffix length: for 10 characters and
                // ".csv" it checks positions 6 to 9 against suffix positions 0 to 3.
                int start = this.builder.I() - suffix.Length;
                int i = start;
                while (i < this.builder.I()) {
                    fits = (suffix[i - start] == this.builder.A(i));
                    if (!fits) {
                        result = false;
                        break;
                    }

                    i++;
                }
            }

            return result;
        }

        public void Trim()
{
            this.TrimChar((' '));
        }

        public void TrimChar(char trimChar)
{
            // The leading run of trimChar is counted and passed to Truncate. The trailing run is
            // then measured on the result and dropped through SetLength, which here only takes its
            // shortening branch because i never exceeds the length.
            int i = 0;
            while ((i < this.GetLength()) && (CharAt(i) == (trimChar))) {
                i++;
            }

            Truncate(i);
            i = this.GetLength();
            while ((i > 0) && (CharAt(i - 1) == (trimChar))) {
                i--;
            }

            SetLength(i);
        }

        public void Append(string text)
{
            this.builder.NM(text);
        }

        public void AppendInt(int number)
{
            this.builder.NM((string.Concat(number)));
        }

        public void AppendLong(long number)
{
            this.builder.NM((string.Concat(number)));
        }

        public char CharAt(int index)
{
            char result = this.builder.A(index);
            return result;
        }

        public void AppendChar(char c)
{
            this.builder.NM(c);
        }

        public void KeepFirst(int count)
{
            SetText(StringSlicer.E(this.builder, count));
        }

        public void SetSubstring(int start, int end)
{
            SetText(StringSlicer.j(this.builder, start, end));
        }

        public bool Matches(string text)
{
            bool result = StringUtil.tV(this.builder.ToString(), text);
            return result;
        }

        public bool MatchesIgnoreCase(string text)
{
            bool result = StringUtil.tA(this.builder.ToString(), text);
            return result;
        }

        public int IndexOfText(string text)
{
            int result = this.builder.H(text);
            return result;
        }

        public int IndexOfFrom(string text, int start)
{
            int result = this.builder.W(text, start);
            return result;
        }

        public int IndexOfCharFrom(char c, int start)
{
            // The character is made into a one-character string with string.Concat and then
            // searched from start, as in IndexOfFrom.
            int result = this.builder.W((string.Concat(c)), start);
            return result;
        }

        public int LastIndexOfText(string text)
{
            int result = this.builder.F(text);
            return result;
        }

        public int LastIndexOfChar(char c)
{
            int result = this.LastIndexOfText((string.Concat(c)));
            return result;
        }

        public string ToUpperText()
{
            string result = this.builder.ToString().ToUpper();
            return result;
        }

        public void ReplaceText(string oldText, string newText)
{
            // Makes a single q call at the position H reports for oldText. Nothing changes when H
            // gives a negative value.
            int pos = this.builder.H(oldText);
            if (pos >= 0) {
                this.builder.q(pos, pos + oldText.Length, newText);
            }
        }

        public void SetLength(int newLength)
{
            // Grows by appending spaces and shrinks through SetSubstring(0, newLength), so length
            // 3 set to 5 adds two spaces. An equal length returns at once.
            bool same = this.GetLength() == newLength;
            if (same) {
                return;
            }

            same = this.GetLength() <= newLength;
            if (!same) {
                SetSubstring(0, newLength);
                return;
            }

            int i = this.GetLength();
            while (i < newLength) {
                AppendChar((' '));
                i++;
            }
        }

        public void Truncate(int count)
{
            // Counts above GetLength are clamped to it before KeepFirst; negative counts pass
            // through unchanged.
            bool fits = count <= this.GetLength();
            if (!fits) {
                count = this.GetLength();
            }

            KeepFirst(count);
        }

        public void AppendEscaped(string text)
{
            Append(StringUtil.vH(text));
        }

        public void AppendQuoted(string text)
{
            Append(StringUtil.vB(text));
        }

        public void AppendUnquoted(string text)
{
            Append(StringUtil.vt(text));
        }

        /// <summary>
        /// Each character is cast to a byte, which keeps only its low 8 bits: 'é' (U+00E9) becomes
        /// 0xE9 and '€' (U+20AC) becomes 0xAC. No text encoding is applied, unlike in ByteBuffer2's
        /// text methods.
        /// </summary>
        private byte[] ToByteArray(string text)
{
            byte[] bytes = new byte[text.Length];
            int i = 0;
            while (i < text.Length) {
                bytes[i] = ((byte)text[i]);
                i++;
            }

            byte[] result = bytes;
            return result;
        }


    }

}
