/*
 * Computes a four-character Soundex-style code from one string argument. The code is the
 * uppercased first character followed by digit codes for later consonants, cut at three digits and
 * padded with zeros. Info returns a fixed descriptor of the function's title, input and output. Mr
 * does the encoding and throws the exception built by DuB.c when the argument count is not one.
 */
using System;
using MelmeTro;

namespace dwo240f {
  class DBZ : DMq, RSBFormatter {
        public String Info() {
            string info = "<rsb:info title='SOUNDEX(character_expression)' " +
                      "desc='Returns the four-character Soundex code, " +
                        "based on how the string sounds when spoken.'>" +
                          "<ns prefix=SqlString \t" +
                          "name=http://www.melmetro.com/formatters/string />" +
                          "<input name='character_expression' " +
                             "desc='The alphanumeric expression of " +
                               "character data.' req=true />" +
                          "<output desc='The four-character Soundex code.'/>" +
                          "</rsb:info>";
            return info;
        }

        /// <summary>
        /// Null and empty input both yield "0000". Any other string keeps its first character as is
        /// after uppercasing, even when that character is not a letter.
        /// </summary>
        public override String Mr(string[] a) {
            if(a.Length != 1) {
				throw DuB.c(LA.hn(this), "You must set one parameter.");
			}

            if(a[0] == null) {
                string result15 = "0000";
                return result15;
            }

            if(a[0] == null || a[0].Length == 0) {
                string result16 = "0000";
                return result16;
            }

            a[0] = a[0].ToUpper();

            string str = "";
            // The first character is written before the loop, but the loop still visits index 0.
            // That visit makes its digit become prev, so a following letter with the same code is
            // merged into it.
            str+=a[0][0];

            string prev = "";
            for(int i = 0; i<a[0].Length; i++) {
                char ch = a[0][i];
                int len = str.Length;

                #region HandleConsonants
                // Vowels, Y, H, W and non-letters add nothing here. Because they leave digit
                // empty, all of them except H and W also clear prev, so equal codes on either side
                // of a vowel are both kept. Example: ROBERT gives R, then B=1, R=6, T=3, for R163.
                switch(ch)
                {
                    case 'B':
                    case 'F':
                    case 'P':
                    case 'V':
                        str += "1";
                        break;
                    case 'C':
                    case 'G':
                    case 'J':
                    case 'K':
                    case 'Q':
                    case 'S':
                    case 'X':
                    case 'Z':
                        str += "2";
                        break;
                    case 'D':
                    case 'T':
                        str += "3";
                        break;
                    case 'L':
                        str += "4";
                        break;
                    case 'M':
                    case 'N':
                        str += "5";
                        break;
                    case 'R':
                        str += "6";
                        break;
                }
                // Adjacent equal codes are merged (H and W do not separate them), and the first
                // letter's own code is dropped.
                string digit = str.Substring(len);
                if(digit.Length > 0 && (i == 0 || digit == prev)) {
                    str = str.Substring(0, len);
                }
                if(ch != 'H' && ch != 'W') {
                    prev = digit;
                }
                if(str.Length >= 4) {
                    break;
                }
                #endregion
            }

            while(str.Length < 4) {
                // Pad with "0"
                str += "0";
            }

            string result17 = str;
            return result17;
        }


    }
}
