/*
 * Implements ASCII: @or returns the numeric code of the first character of its argument.
 */
namespace bn230O
{
    internal class CYa : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'><ns prefix=SqlString         name=http://www.formatters.example/string /><input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></rsb:info>";
        }
        
        public override string @or(string[] args)
        {
            // No argument, a null argument or an empty string all yield "0" instead of an error.
            if ((((args.Length <= 0) 
                        || (null == args[0])) 
                        || (1 > args[0].Length))) {
                return string.Concat(0);
            }
            char first = args[0][0];
            // The UTF-16 code unit is returned, so "Abc" gives "65" and a character beyond ASCII
            // gives a value above 127.
            return string.Concat(((int)(first)));
        }
    }
}
