using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {

/// <summary>
/// Codes a string as its first character plus up to three digits, padded with '0' to four
/// characters.
/// </summary>
internal class SoundexFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='SOUNDEX(character_expression)' desc='Returns the four-character Soundex code, based on how the string sounds when spoken.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string " + "/><input name='character_expression' desc='The alphanumeric expression of character data.' req=true /><output desc='The four-character Soundex code.'/></rsb:info>";
        return info;
    }
    public override String Evaluate(String[] args) {
        if (args.Length != 1) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "You must set one parameter.");
        }

        // Return zeros for null.
        if (args[0] == null) {
          return "0000";
        }

        // Return zeros for an empty string.
        char c;
        if (args[0] == null || args[0].Length == 0) {
            return "0000";
        }

        // Upper-casing first lets the switch list only capitals. This writes back into the
        // caller's array, and the first character is kept as is, letter or not.
        args[0] = args[0].ToUpper();
        String sRetVal = "" + args[0][0];
    	// Stops once four characters exist. Vowels, H, W, Y and non-letters add nothing; a digit
    	// equal to the previous one (H and W do not separate them) and the first letter's own digit
    	// are dropped, so "BOBBY" gives "B1", padded to "B100".
    	String prev = "";
    	for (int i=0;i < args[0].Length;++i) {
        	if (sRetVal.Length >= 4) {
                break;
            }

        	c = args[0][i];
        	int len = sRetVal.Length;
        	switch (c) {
            	case 'B' :
    			case 'F' :
    			case 'P' :
    			case 'V' :
    				sRetVal += '1';
    				break;
    			case 'C' :
    			case 'G' :
    			case 'J' :
    			case 'K' :
    			case 'Q' :
    			case 'S' :
    			case 'X' :
    			case 'Z' :
    				sRetVal += '2';
    				break;
    			case 'D' :
    			case 'T' :
    				sRetVal += '3';
    				break;
    			case 'L' :
    				sRetVal += '4';
    				break;
    			case 'M' :
    			case 'N' :
    				sRetVal += '5';
    				break;
    			case 'R' :
    				sRetVal += '6';
    				break;
        	}
        	String digit = sRetVal.Substring(len);
        	if (digit.Length > 0 && (i == 0 || digit == prev)) {
        		sRetVal = sRetVal.Substring(0, len);
        	}
        	if (c != 'H' && c != 'W') {
        		prev = digit;
        	}
        }

    	// Short codes are padded, so "A" gives "A000".
    	while (sRetVal.Length < 4) {
        	sRetVal += '0';
        }

        // Return the result.
        return sRetVal;
    }
}
}
