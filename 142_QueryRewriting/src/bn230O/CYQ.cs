/*
 * Implements CHAR: @or turns one integer argument from 0 to 255 into the character with that code.
 */
namespace bn230O
{
    using System;
    
    internal class CYQ : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='CHAR(integer_expression)' desc='Converts the integer ASCII code to the corresponding character.'><ns prefix=SqlString         name=http://www.formatters.example/string /><input name='integer_expression' desc='The integer from 0 through 255.' req=true /><output desc='The character corresponding to the specified ASCII code. A value of null is returned if the integer is not in the range from 0 to 255.'/></rsb:info>";
        }
        
        public override string @or(string[] args)
        {
            if ((args.Length != 1)) {
                throw new YP("CHAR", CPU.O("You must set one parameter."));
            }
            // A null argument yields a one-character string holding '\0', not null.
            if ((args[0] == null)) {
                return string.Concat('\0');
            }
            // -1 survives a failed parse, so text like "abc" falls outside the range below and
            // returns null. "65" gives "A", and "300" gives null.
            int code = -1;
            try {
                code = int.Parse(args[0]);
            }
            catch (System.Exception ) {
            }
            if (((code >= 0) 
                        && (code <= 255))) {
                return string.Concat(((char)(code)));
            }

            return null;
        }
    }
}
