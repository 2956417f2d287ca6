/*
 * Computes a four-character Soundex code. It starts with the first character of the upper-cased
 * text, adds up to three digits and pads with '0'. Consonants map to the digit groups 1 to 6.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class SoundexFunction : Clr
    {
        // SOUNDEX(character_expression)
        public SoundexFunction() : base("SOUNDEX", 16, 1, 1)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            // Only a null reference or an empty string takes this path and returns "0000"; every
            // other value goes through Clr.K.SM.
            if (b[0] == null || (b[0] is string && ((string)b[0]).Length == 0))
            {
                value = "0000";
            }
            else
            {
                string text = Clr.K.SM(b[0], null);
                text = text.ToUpper();
                string text2 = string.Concat(text[0]);
                string prev = "";
                // The loop starts at index 0, so the first letter's own digit is worked out and
                // becomes prev. A following letter with the same digit is then merged, while that
                // first digit is itself removed.
                for (int i = 0; i < text.Length; i++)
                {
                    if (text2.Length >= 4)
                    {
                        break;
                    }

                    char c = text[i];
                    int len = text2.Length;
                    // Vowels, H, W, Y and other characters add no digit. Adjacent equal digits are
                    // merged (H and W do not separate them), and the first letter's digit is
                    // dropped, so "BOBBY" gives "B1".
                    switch (c)
                    {
                        case 'B':
                        case 'F':
                        case 'P':
                        case 'V':
                            text2 += '1';
                            break;
                        case 'C':
                        case 'G':
                        case 'J':
                        case 'K':
                        case 'Q':
                        case 'S':
                        case 'X':
                        case 'Z':
                            text2 += '2';
                            break;
                        case 'D':
                        case 'T':
                            text2 += '3';
                            break;
                        case 'L':
                            text2 += '4';
                            break;
                        case 'M':
                        case 'N':
                            text2 += '5';
                            break;
                        case 'R':
                            text2 += '6';
                            break;
                    }
                    // digit holds just what this pass appended, which is empty for characters that
                    // map to nothing.
                    string digit = text2.Substring(len);
                    if (digit.Length > 0 && (i == 0 || digit == prev))
                    {
                        text2 = text2.Substring(0, len);
                    }
                    if (c != 'H' && c != 'W')
                    {
                        // A vowel sets prev to empty, so equal digits on both sides of it are both
                        // kept. H and W leave prev as it was: "ASHCRAFT" gives "A261" because the
                        // C after H merges with S.
                        prev = digit;
                    }
                }

                // Short codes are padded with zeros, so "LEE" gives "L000".
                while (text2.Length < 4)
                {
                    text2 += '0';
                }

                value = text2;
            }

            return value;
        }
    }
}
