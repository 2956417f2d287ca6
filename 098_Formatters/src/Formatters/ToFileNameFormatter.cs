/*
 * Turns the input into a lowercase file name by replacing each character from a fixed forbidden
 * set with an underscore and cutting the input to 255 characters; inputs made only of dots become
 * the same number of underscores.
 */
using System;

namespace Formatters {
    class ToFileNameFormatter : FormatterBase, IFormatter {
        public string Describe(){
            string info = "<mirorel:info title='[rss:attr | tofilename()]' d" +
            "esc='Converts the attribute value to a valid fil" +
            "e name. Replaces invalid characters with an unde" +
            "rscore " +
            "(_).'>" +
            "<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />" +
            "<output desc='A valid file name.'/></mirorel:info>";
            return info;
        }

        public override string Apply(string inputString, string[] parameters) {
            string inString = inputString;
            char[] invalidChars = "\"\\:/*<>?\\|".ToCharArray();
            // Null passes straight through as null.
            if(inString == null) {
                return null;
            } else if(inString.Replace(".", "") == String.Empty) {
                string _temp = "";
                for(int i = 0; i < inString.Length; i++) {
                    _temp += "_";
                }
                return _temp;
            } else {
                // Truncation happens before replacement, and each character maps to exactly one
                // output character, so the result is at most 255 characters.
                if(inString.Length > 255) {
                    inString = inString.Substring(0, 255);
                }
                string newstring = "";
                int n = 0;
                for(int x = 0; x < inString.Length; x++) {
                    for(n = 0; n < invalidChars.Length; n++) {
                        if(inString[x] == invalidChars[n]) {
                            break;
                        }
                    }

                    // The inner loop leaves n below the array length only when it broke on a
                    // match, which marks the character as forbidden: "a:b" becomes "a_b".
                    if(n != invalidChars.Length) {
                        newstring += "_";
                    } else {
                        newstring += inString[x];
                    }
                }
                return newstring.ToLower();
            }
    }
    }

}
