/*
 * Implements SOUNDEX: YB returns the descriptor and Yi turns one argument into a four-character
 * code. The argument is uppercased and its first character is kept as typed. Each later consonant
 * maps to a digit from 1 to 6, while vowels and other characters add nothing, and the code is then
 * padded with zeros to four characters.
 */
using System;

namespace dorvaTor {
    class UJz : AB, Al {
        public string YB() {
            string info = "<rsb:info title='SOUNDEX(character_expression)' desc='Returns the four-character Soundex code, based on how the string sounds when spoken.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The alphanumeric expression of character data.' req=true /><output desc='The four-character Soundex code.'/></rsb:info>";
            return info;
        }

        public override string Yi(string[] values) {
            if (values.Length != 1) {
                throw PJ.p(Uni.fM(this), "You must set one parameter.");
            }

            string result;
            // A null or empty argument gives "0000".
            if (values[0] == null || values[0].Length == 0) {
                result = "0000";
            } else {
                // ToUpper uses the current culture, and only the uppercase ASCII letters in the
                // switch get digits, so lowercase input codes the same as uppercase while accented
                // letters are skipped.
                values[0] = values[0].ToUpper();
                // The first character is kept even when it is not a letter, so "1ABC" gives
                // "1120".
                string str = values[0][0] + "";
                string prev = "";
                for (int ix = 0; ix < values[0].Length; ix++) {
                    // The loop stops once four characters are collected. Adjacent equal codes are
                    // merged (H and W do not separate them) and the first letter's own code is
                    // dropped, so "BOBBY" gives "B1" padded to "B100".
                    if (str.Length >= 4) {
                        break;
                    }
                    char c = values[0][ix];
                    int len = str.Length;
                    switch (c) {
                        case 'B':
                        case 'F':
                        case 'P':
                        case 'V':
                            str += '1';
                            break;

                        case 'C':
                        case 'G':
                        case 'J':
                        case 'K':
                        case 'Q':
                        case 'S':
                        case 'X':
                        case 'Z':
                            str += '2';
                            break;

                        case 'D':
                        case 'T':
                            str += 3;
                            break;

                        case 'L':
                            str += 4;
                            break;

                        case 'M':
                        case 'N':
                            str += 5;
                            break;

                        case 'R':
                            str += 6;
                            break;

                        default:
                            break;
                    }
                    // digit is what this character added, and for a vowel it is empty. Storing
                    // that empty value in prev lets a vowel separate two equal codes, so "TOTO"
                    // keeps both T codes and gives "T300".
                    string digit = str.Substring(len);
                    if (digit.Length > 0 && (ix == 0 || digit == prev)) {
                        str = str.Substring(0, len);
                    }
                    if (c != 'H' && c != 'W') {
                        prev = digit;
                    }
                }
                while (str.Length < 4) {
                    str += '0';
                }

                result = str;
            }


            return result;
        }
    }
}
