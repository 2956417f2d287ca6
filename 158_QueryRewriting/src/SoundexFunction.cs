/*
 * Computes a four-character Soundex code: the upper-cased first character, then digits for later
 * consonants with repeated digits collapsed, cut off at four characters and padded with '0'. An
 * empty string argument yields "0000", and an argument rejected by AllArgumentsValid yields null.
 */
using System;

using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class SoundexFunction : ScalarFunctionBase
    {
        public SoundexFunction() : base("SOUNDEX", 16, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            if(!AllArgumentsValid(args, true))
            {
                return null;
            }

            if((args[0] is string) && (((string)args[0]).Length == 0))
            {
                return "0000";
            }

            string text = ValueConverter.pn(args[0], null);
            text = text.ToUpper();
            // The first character is kept as is, even when it is not a letter, and starts the
            // code; characters with no case below (vowels, H, W, Y, digits) add nothing.
            string code = text[0] + "";
            string prev = "";
            for(int i = 0; i < text.Length; i++)
            {
                // This is checked at the top of each pass, so the loop stops once three digits
                // follow the first character.
                if(code.Length >= 4)
                {
                    break;
                }

                char ch = text[i];
                int len = code.Length;
                switch(ch)
                {
                    case 'B':
                    case 'F':
                    case 'P':
                    case 'V':
                        code += '1';
                        break;

                    case 'C':
                    case 'G':
                    case 'J':
                    case 'K':
                    case 'Q':
                    case 'S':
                    case 'X':
                    case 'Z':
                        code += '2';
                        break;

                    case 'D':
                    case 'T':
                        // Appending an int appends its decimal digit, so this matches appending
                        // the char '3'.
                        code += 3;
                        break;

                    case 'L':
                        code += 4;
                        break;

                    case 'M':
                    case 'N':
                        code += 5;
                        break;

                    case 'R':
                        code += 6;
                        break;
                }
                // Adjacent equal digits are merged (H and W do not separate them), and the first
                // letter's own digit is dropped.
                string digit = code.Substring(len);
                if(digit.Length > 0 && (i == 0 || digit == prev))
                {
                    code = code.Substring(0, len);
                }
                if(ch != 'H' && ch != 'W')
                {
                    prev = digit;
                }
            }
            // "ROBERT" yields R, then 1, 6 and 3 to give "R163" with no padding, while "LEE"
            // yields only "L" and is padded to "L000".
            while(code.Length < 4)
            {
                code += '0';
            }
            return code;
        }
    }
}
