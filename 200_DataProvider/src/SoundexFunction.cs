/*
 * Builds a four-character phonetic code: the first character of the upper-cased text, then up to
 * three digits chosen per consonant group, padded with '0'. prev holds the digit of the last
 * letter that was not H or W, and the merge test compares each new digit with it.
 */
namespace DataProvider {
    
    
    /// <summary>
    /// Returns a four-character code that describes the phonetic sound of the argument.
    /// </summary>
    internal class SoundexFunction : ScalarFunction {
        
        public SoundexFunction() : 
                base("SOUNDEX", 16, 1, 1) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string text;
            string code;
            int index;
            char ch;
            object result;
            bool check = (args[0] == null);
            if ((check == true)) {
                // A null argument or an empty string gives "0000" without entering the loop.
                result = "0000";
            }
            else {
                check = ((args[0] is string) 
                            && (((string)(args[0])).Length == 0));
                if ((check == true)) {
                    result = "0000";
                }
                else {
                    text = ScalarFunction.Functions.VN(args[0], null);
                    text = text.ToUpper();
                    // The first character is kept as it is, even when it is a digit or a symbol.
                    code = "" + text[0];
                    string prev = "";
                    for (index = 0; (index < text.Length); index = (index + 1)) {
                        // The loop stops once four characters are collected, so later letters are
                        // never examined.
                        check = (code.Length < 4);
                        if ((check == false)) {
                            break;
                        }
                        ch = text[index];
                        char letter = ch;
                        int len = code.Length;
                        // Vowels and letters like H, W and Y are skipped. Adjacent equal digits are
                        // merged (H and W do not separate them) and the first letter's own digit is
                        // dropped, e.g. "BB" gives "B".
                        switch (letter) {
                        case 'B':
                        case 'F':
                        case 'P':
                        case 'V':
                            code = (code + '1');
                            break;
                        case 'C':
                        case 'G':
                        case 'J':
                        case 'K':
                        case 'Q':
                        case 'S':
                        case 'X':
                        case 'Z':
                            code = (code + '2');
                            break;
                        case 'D':
                        case 'T':
                            // Adding an int to a string appends its digits as text, so the result
                            // matches the char appends above.
                            code = (code + 3);
                            break;
                        case 'L':
                            code = (code + 4);
                            break;
                        case 'M':
                        case 'N':
                            code = (code + 5);
                            break;
                        case 'R':
                            code = (code + 6);
                            break;
                        }
                        // digit is empty for letters outside the groups, because code was not
                        // extended.
                        string digit = code.Substring(len);
                        if (((digit.Length > 0) && ((index == 0) || (digit == prev)))) {
                            code = code.Substring(0, len);
                        }
                        if (((letter != 'H') && (letter != 'W'))) {
                            // A vowel sets prev to empty, so equal digits on each side of a vowel
                            // are both kept: "TATA" gives "T300".
                            prev = digit;
                        }
                    }
                    // Short codes are padded, so "A" gives "A000".
                    while ((code.Length < 4)) {
                        code = (code + '0');
                    }
                    result = code;
                }
            }
            return result;
        }
    }
}
