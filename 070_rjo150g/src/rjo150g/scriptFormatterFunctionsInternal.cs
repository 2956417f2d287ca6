/*
 * Provides a set of attribute formatters used by a script engine. Each class pairs xM, which
 * returns a fixed rsb:info XML descriptor giving the call syntax, its positional inputs and its
 * output, with Lh, which turns an attribute value and a positional string array of parameters into
 * the formatted string. Most derive from Xon and implement jr; Xlu derives from XoW, XlT
 * implements only jr and takes an array of attribute values, and XBu adds nothing to Xus. Several
 * formatters throw XHa when a required parameter is missing, and the date formatters wrap any
 * exception in XHa. XBB is the only class whose Lh shares instance state with a helper method.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Globalization;
using System.Threading;

namespace rjo150g
{
    /// <summary>
    /// Hashes the UTF-8 bytes of the attribute value with SHA-1 and returns them as base 64 unless
    /// the first parameter asks otherwise.
    /// </summary>
    class XBQ : Xon, jr
    {
        /// <summary>
        /// The descriptor's title and input element name the optional first parameter that Lh reads
        /// as parms[0].
        /// </summary>
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | sha1hash([converttobase64])]' desc='Computes the SHA-1 hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><output desc='The base 64 encoded SHA1 hash.'/></rsb:info>";
            return funcDef;
        }

        /// <summary>
        /// An empty attribute value is still hashed, because ComputeHash accepts a zero-length byte
        /// array.
        /// </summary>
        public override string Lh(string attrVal, string[] parms)
        {
                string toConvert = attrVal;
                // SHA-1 always yields 20 bytes, so the default base 64 result is always 28
                // characters long, including one '=' of padding.
                System.Security.Cryptography.HashAlgorithm mySHA1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
                byte[] convertedBytes = mySHA1.ComputeHash(Encoding.UTF8.GetBytes(toConvert));
               
                string result;
                // The non-base 64 path is taken only when a first parameter exists and Xor.Ak,
                // called with it and true, returns false; with no parameters the base 64 branch
                // runs.
                if (parms.Length > 0 && Xor.Ak(parms[0], true) == false) 
                {
                    // The 20 hash bytes go through Xor.AB with true, and Xor.EX is applied to that
                    // result.
                    result = Xor.EX(Xor.AB(convertedBytes, true));
                }
                else
                {
                    result = Convert.ToBase64String(convertedBytes);
                }
                return result;
          
        }
    }



    /// <summary>
    /// Declares XBu on top of Xus with no members of its own.
    /// </summary>
    class XBu : Xus 
    {
        
    }



    /// <summary>
    /// Renders the attribute value as an SQL expression: runs of ordinary characters become string
    /// literals, and tab, newline, carriage return, single quote and semicolon become character
    /// expressions joined with the dialect's concatenation operator.
    /// </summary>
    class XBB : Xon, jr
    {
      

        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | sqlescape()]' desc='Converts the attribute value to an SQL-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='dbtype' desc='The database type to encode. The allowed values are SQL or SQLite. Default is SQL.' default='SQL' values='SQL,SQLite' /><output desc='An SQL-escaped version of the attribute value.'/></rsb:info>";
            return funcDef;
        }


        /// <summary>
        /// Lh sets this field before its loop and convStringChar reads it, so the helper is only
        /// meaningful during an Lh call.
        /// </summary>
        private int sqlType = 0;        // default is SQL, 1 represents SQLite
        /// <summary>
        /// Lookup table for one hexadecimal digit per 4-bit nibble, used for the SQLite form of a
        /// special character.
        /// </summary>
        private static char[] hexChars = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// Worked example in SQL mode with quotes: "it's" becomes 'it' + CHAR(39) + 's'. Unquoted,
        /// the same input becomes it + CHAR(39) + s.
        /// </summary>
        public override string Lh(string attrVal, string[] parms)
        {
            

            // set variables from parms
            sqlType = 0;
            // Any first parameter other than "sqlite", compared after lowercasing, keeps the SQL
            // dialect, and a null or empty parms array keeps it too.
            if (parms != null && parms.Length>0)
            {
                // sqlType is reset to 0 just above, so a dialect chosen on an earlier call does
                // not carry over to this one.
                if (parms[0].ToLower().Equals("sqlite")) {
                    sqlType = 1;
                }
            }

            bool quoted = true;

            // The second parameter only switches quoting off when it equals "false" after
            // lowercasing; any other value keeps quotes.
            if (parms != null && parms.Length>1)
            {
                if (parms[1].ToLower().Equals("false"))
                {
                    quoted = false;
                }
            }

            // empty strings = empty strings
            if (attrVal.Length==0)
            {
                // An empty value yields an empty SQL literal, or an empty string when quoting is
                // off, and the loop below is never entered.
                return quoted ? "''" : "";
            }

            // output the mess
            string returnVal;

            string concatOp = "";
            // SQL mode joins parts with +, SQLite mode with ||.
            switch (sqlType) {
                case 0:
                    concatOp = "+";
                    break;
                case 1:
                    concatOp = "||";
                    break;
            }

            string sql = "";
            // Tracks whether an open literal is being written, so the code knows when to close it
            // before a special character and when to open one afterwards.
            bool stringwrite = false;

            for (int i = 0; i < attrVal.Length; i++)
            {
                char c = attrVal[i];
                // Only these five characters are turned into character expressions; every other
                // character, including other control characters, is copied into a literal as is.
                switch (c)
                {
                    // special characters are written out sans quotes, as integers
                    // this list is not exhaustive
                    case '\t':
                    case '\n':
                    case '\r':
                    case '\'':
                    case ';':
                        // Closing the open literal writes the closing quote and a space, or only
                        // the space when unquoted.
                        if (stringwrite) // close out the string
                        {
                            sql += quoted ? "' " : " ";
                            stringwrite = false;
                        }
                        // The operator is written only if something precedes this part, so output
                        // never starts with an operator.
                        if (sql.Length > 0) // write the concat operator
                        {
                            sql += concatOp + " ";
                        }
                        // Each special character is followed by a space, so a value ending in one,
                        // such as "a;", gives 'a' + CHAR(59) with a trailing space.
                        sql += convStringChar(c) + " ";
                        break;
                    default:
                        // A new literal begins at the first ordinary character and after each
                        // special character.
                        if (!stringwrite)  // open up a new string
                        {
                            if (sql.Length > 0) // write the concat operator
                            {
                                sql += concatOp + " ";
                            }
                            if (quoted)
                            {
                                sql += "'";
                            }
                            stringwrite = true;
                        }
                        sql += c;
                        break;
                }
            }
            // A value that ends in an ordinary character still has an open literal, and this step
            // closes it.
            if (stringwrite == true && quoted)   // close out the string
            {
                sql += "'";
            }

            returnVal = sql;

            return returnVal;
        }

        // converts a character to an integer string equivalent
        private string convStringChar(char c)
        {
            string returnString;
            // Example for a semicolon (code 59): SQL mode gives CHAR(59) and SQLite mode gives
            // x'3B'.
            switch (sqlType)
            {
                case 0:
                    returnString = "CHAR(" + (int)c + ")";
                    break;
                case 1:
                    // Only the low 8 bits of the character survive this cast; the five characters
                    // Lh passes in are all below 128.
                    byte b = (byte)c;
                    // The high nibble is taken first and then the low one, so a tab (9) gives
                    // x'09'.
                    returnString = "x'" + hexChars[(b >> 4) & 0xF] + hexChars[b & 0xF] + "'";
                    break;
                default:
                    // Reached only if sqlType holds a value other than 0 or 1, which Lh never
                    // assigns.
                    returnString = "";
                    break;
            }
            return returnString;
        }



    }


    /// <summary>
    /// Removes markup by repeatedly taking out each span that runs from a '&lt;' to the first
    /// '&gt;' after it.
    /// </summary>
    class XBW : Xon, jr
    {
        
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns the string with any HTML markup removed.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='Returns the original string with any HTML markup removed.'/></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {
            string retVal = attrVal;
            // An empty value is returned unchanged without any search.
            if (attrVal.Length > 0)
            {
                attrVal = attrVal.Trim();
                // The search works on retVal, which still holds the value as it was passed in.
                int startIndex = retVal.IndexOf('<');
                // The '>' is searched for only from the '<' onwards, so a '>' that comes before
                // the first '<' is left in place.
                int endIndex = startIndex >= 0 ? retVal.IndexOf('>', startIndex) : -1;

                // The loop ends when no '<' remains or when the first remaining '<' has no '>'
                // after it; that '<' and the text after it are then kept.
                while (startIndex >= 0 && endIndex > 0 && endIndex > startIndex)
                {
                    // retVal is rebuilt from Xry.P over positions 0 to startIndex and Xry.a from
                    // the position just after the '>'.
                    retVal = Xry.P(retVal, 0, startIndex) + Xry.a(retVal, endIndex + 1);
                    // The next search starts from the beginning of the rebuilt string, so markup
                    // that the previous step has brought together is found as well.
                    startIndex = retVal.IndexOf('<');
                    endIndex = startIndex >= 0 ? retVal.IndexOf('>', startIndex) : -1;
                }
            }



            return retVal;
        }
    }


    /// <summary>
    /// Wraps the attribute value in b tags with no encoding.
    /// </summary>
    class XBZ : Xon, jr
    {
       
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Renders the text represented by the attribute value in bold typeface.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The text rendered in bold typeface.' /></rsb:info>";
            return funcDef;
        }

        /// <summary>
        /// Example: "hi" becomes &lt;b&gt;hi&lt;/b&gt;.
        /// </summary>
        public override string Lh(string attrVal, string[] parms)
        {
            string retstring = "<b>" + attrVal + "</b>";
            return retstring;
        }
    }


    /// <summary>
    /// Tests whether the attribute value begins with the first parameter and returns one of two
    /// strings, by default "true" or "false".
    /// </summary>
    class XBT : Xon, jr
    {
     
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' desc='Returns true (or iftrue) if the attribute values starts with the specified parameter, false (or iffalse) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string expected at the begining.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></rsb:info>";
            return funcDef;
        }

        /// <summary>
        /// Example: "hello" with parameters he and yes returns "yes", and with only x returns
        /// "false".
        /// </summary>
        public override string Lh(string attrVal, string[] parms)
        {


            // The prefix is required, so fewer than one parameter throws XHa before anything is
            // read.
            if (parms.Length < 1)
            {
                throw new XHa(Xor.EQ(this), "You must set one parameter.");
            }

            // The second and third parameters replace the defaults only when present, so a call
            // may supply iftrue without iffalse.
            string instrue = parms != null && parms.Length > 1 ? parms[1] : "true";
            string infalse = parms != null && parms.Length > 2 ? parms[2] : "false";

            // string.StartsWith(string) compares using the current culture, and an empty prefix
            // always matches.
            string rtnval = ((attrVal.StartsWith(parms[0])) ? instrue : infalse);
            return rtnval;
        }
    }


    /// <summary>
    /// Returns part of the attribute value starting at a given index, optionally limited by a
    /// length.
    /// </summary>
    class XBv : Xon, jr
    {

        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The zero-based index at which the substring starts.' required='true' /><input name='length' desc='The optional length of characters from the start index. A substring to the end of the string is returned if length is not specified.'/><output desc='The substring.'/></rsb:info>";
            return funcDef;
        }

        /// <summary>
        /// The index is required, so fewer than one parameter throws XHa.
        /// </summary>
        public override string Lh(string attrVal, string[] parms)
        {

            if (parms.Length < 1)
            {
                throw new XHa(Xor.EQ(this), "You must set one parameter.");
            }

            // The index comes from Xor.AX with the first parameter and 0.
            int indexVal = Xor.AX(parms[0], 0);
            // Without a second parameter the length stays -1, which selects the to-the-end branch
            // below.
            int length = parms.Length > 1 ? Xor.AX(parms[1], -1) : -1;

            // An index that is negative or not below the value's length leaves the value
            // unchanged; for example index 10 on "abc" returns "abc".
            if (indexVal >= 0 && attrVal.Length>indexVal) 
            {
                if (length >= 0) {
                    // The length is turned into an end position capped at the value's length: for
                    // "abcdefg", index 2 and length 3 give 5, while length 10 gives min(7, 12) =
                    // 7.
                    length = System.Math.Min(attrVal.Length, indexVal + length);
                    attrVal = Xry.P(attrVal, indexVal, length);
                } else {
                    // The to-the-end branch passes only the start index, to Xry.a.
                    attrVal = Xry.a(attrVal, indexVal);
                }
            }
            return attrVal;
        }
    }


    /// <summary>
    /// Keeps only ASCII letters and digits.
    /// </summary>
    class XBp : Xon, jr
    {

        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns only the alphanumeric characters in a string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='An alphanumeric string.'/></rsb:info>";
            return funcDef;
        }

        /// <summary>
        /// Builds the result one character at a time, so empty input gives an empty string.
        /// </summary>
        public override string Lh(string attrVal, string[] parms)
        {
            string returnVal = "";
            char[] inputCharArray = attrVal.ToCharArray();
            for (int i = 0; i < inputCharArray.Length; i++)
            {
                char c = inputCharArray[i];
                // The ranges are plain ASCII, so accented letters such as 'é', other scripts and
                // spaces are dropped.
                if ((
                    (c >= 'a' && c <= 'z') || 
                    (c >= 'A' && c <= 'Z') || 
                    (c >= '0' && c <= '9')
                    ))
                {
                    returnVal += c;
                }
            }
            return returnVal;
        }
    }


    /// <summary>
    /// Keeps only ASCII letters, dropping digits as well as every other character.
    /// </summary>
    class XBi : Xon, jr
    {

        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns only the letters in a string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A string of letters.'/></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {
            string returnVal = "";
            char[] inputCharArray = attrVal.ToCharArray();
            for (int i = 0; i < inputCharArray.Length; i++)
            {
                char c = inputCharArray[i];
                // Example: "R2-D2 ok" gives "RDok".
                if ((
                    (c >= 'a' && c <= 'z') ||
                    (c >= 'A' && c <= 'Z')
                    ))
                {
                    returnVal += c;
                }
            }
            return returnVal;
        }
    }






    /// <summary>
    /// Wraps the attribute value in an anchor whose name attribute is the first parameter.
    /// </summary>
    class XBj : Xon, jr
    {
     
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "(url)]' desc='Creates a named anchor.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The named anchor.' /></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {

            string retstring;
            if (parms.Length < 1)
            {
                throw new XHa(Xor.EQ(this), "You must set one parameter.");
            }

            // Example: value "Top" and parameter top give <a name="top">Top</a>; neither part is
            // encoded.
            retstring = "<a name=\"" + parms[0] + "\">" + attrVal + "</a>";
            return retstring;
        }
    }


    /// <summary>
    /// Wraps the attribute value in a hyperlink whose href is the first parameter and throws XHa
    /// when that parameter is missing.
    /// </summary>
    class XlH : Xon, jr
    {
        
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "(url)]' desc='Creates a link to the resource specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The text represented by the attribute value displayed as a hyperlink.' /></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {

            string retstring;

            if (parms.Length < 1)
            {
                throw new XHa(Xor.EQ(this), "You must set one parameter.");
            }

            // Example: value "Home" with parameter /index gives <a href="/index">Home</a>.
            retstring = "<a href=\"" + parms[0] + "\">" + attrVal + "</a>";
            return retstring;
        }
    }


    /// <summary>
    /// Wraps the attribute value in i tags with no encoding.
    /// </summary>
    class XlG : Xon, jr
    {
        
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Renders the text represented by the attribute value in italics.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The text rendered in italic typeface.' /></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {

            string retstring = "<i>" + attrVal + "</i>";
            return retstring;
        }
    }


    /// <summary>
    /// Shortens the attribute value to a character count given by the first parameter.
    /// </summary>
    class XlC : Xon, jr
    {
       

        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | truncate(integer_count)]' desc='Truncates the attribute value to the number of characters specified by the parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The number of characters in the resulting string.' required='true' /><output desc='The truncated string.'/></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {


            if (parms.Length < 1)
            {
                throw new XHa(Xor.EQ(this), "You must set one parameter.");
            }
            // The count comes from Xor.AX with the first parameter and 1.
            int count = Xor.AX(parms[0], 1);

            // A negative count, or a value no longer than the count, leaves the value unchanged;
            // for "abcdef" with count 3, Xry.P is called with 0 and 3.
            if (count >= 0 && attrVal.Length>count) 
            {
                attrVal = Xry.P(attrVal, 0, count);
            }
			return attrVal;
		}
    }


    /// <summary>
    /// Removes leading and trailing white space using string.Trim.
    /// </summary>
    class XlD : Xon, jr
    {
      
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Trims leading and trailing white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {
            string result = attrVal.Trim();
            return result;
        }
    }


    /// <summary>
    /// Passes the attribute value straight to Xor.EN and returns its result.
    /// </summary>
    class XlF : Xon, jr
    {
        
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Trims trailing white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {
            string result = Xor.EN(attrVal);
            return result;
        }
    }


    /// <summary>
    /// Passes the attribute value straight to Xor.Et and returns its result.
    /// </summary>
    class Xlo : Xon, jr
    {
        
        
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Trims leading white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {
            string result = Xor.Et(attrVal);
            return result;
        }
    }


    /// <summary>
    /// Reads a date from the attribute value and returns its year through Xor.Xl.
    /// </summary>
    class Xll : Xon, jr
    {
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns the year component of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The year.'/></rsb:info>";
            return funcDef;
        }
        /// <summary>
        /// Any exception thrown while parsing or formatting is rethrown as XHa built from
        /// Xor.EQ(this) and Xor.Ek(e), so callers see a single exception type.
        /// </summary>
        public override string Lh(string attrVal, string[] parms)
        {
            string rval;

            try
            {
                string inputFormat = null;
                // With no parameters the input format stays null and is passed to Xor.C as null.
                if (parms != null)
                {
                    if (parms.Length > 0)
                    {
                        inputFormat = parms[0];
                    }
                }

                // Xor.C is given the attribute value, the value from XoH.g() and the input format.
                XoH date = Xor.C(attrVal, XoH.g(), inputFormat);

                // returns the year from the date
                rval = Xor.Xl(date.q());
            }
            catch (Exception e)
            {
                throw new XHa(Xor.EQ(this), Xor.Ek(e));
            }
            return rval;
        }
    }


    /// <summary>
    /// Builds a mailto link around the attribute value, adding a subject when a second parameter is
    /// given.
    /// </summary>
    class Xla : Xon, jr
    {
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "(email[, subject])]' desc='Creates a mail-to link to the email address specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='email' desc='The email address of the recipient.' required='true' /><input name='subject' desc='The optional default subject to use for the email.' /><output desc='The text represented by the attribute value displayed as a hyperlink.' /></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {
            string retstring;

            // The address is required, so fewer than one parameter throws XHa.
            if (parms.Length < 1)
            {
                throw new XHa(Xor.EQ(this), "You must set at least one parameter.");
            }

            // Parameters beyond the second are ignored.
            if (parms.Length > 1)
            {
                retstring = "<a href=\"mailto:" + parms[0] + "?subject=" + parms[1] + "\">" + attrVal + "</a>";
            }
            else
            {
                retstring = "<a href=\"mailto:" + parms[0] + "\">" + attrVal + "</a>";
            }

            return retstring;

        }

    }

 


    /// <summary>
    /// Maps a month number held in the attribute value to its English name.
    /// </summary>
    class Xle : Xon, jr
    {

        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns the name of the month for the numeric value specified by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><output desc='The name of the month.' /></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {

            // The array is zero-based, so the 1-based month number is decremented before indexing.
            string[] months =
            {
                "January",
		        "February",
		        "March",
		        "April",
		        "May",
		        "June",
		        "July",
		        "August",
		        "September",
		        "October",
		        "November",
		        "December"
	        };

            // The number comes from Xor.AX with the attribute value and 1.
            int monthNum = Xor.AX(attrVal, 1);
            monthNum--;
            // Only 1 to 12 map to a name; for example 13 or 0 return the original attribute value
            // unchanged.
            if (monthNum < 0 || monthNum >= months.Length)
            {
                return attrVal; // invalid
            }

            // Example: "3" gives index 2, which is "March".
            return months[monthNum];
        }
    }


    /// <summary>
    /// Uppercases the attribute value, switching to invariant casing under one specific culture.
    /// </summary>
    class Xlm : Xon, jr
    {
      

        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | toupper()]' desc='Returns the string represented by the attribute value with all characters converted to uppercase.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='An uppercase version of the attribute value.'/></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {
            string result;

            // Under the Turkish culture, culture-sensitive casing maps 'i' to a dotted capital I,
            // so invariant casing is used there; only a culture equal to tr-TR triggers this.
            if (Thread.CurrentThread.CurrentCulture.Equals(new CultureInfo("tr-TR")))
            {
                result = attrVal.ToUpperInvariant();
            }
            else
            {
                // Every other culture uses that culture's own casing rules.
                result = attrVal.ToUpper();
            }

            return result;
        }
    }


    /// <summary>
    /// Lowercases the attribute value, with the same tr-TR switch as the uppercase formatter so
    /// that 'I' is not mapped to a dotless i.
    /// </summary>
    class Xls : Xon, jr
    {

        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | tolower()]' desc='Returns the string represented by the attribute value with all characters converted to lowercase.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A lowercase version of the attribute value.'/></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {
            string result;

            // The comparison builds a new tr-TR CultureInfo on each call and compares it with the
            // thread's current culture.
            if (Thread.CurrentThread.CurrentCulture.Equals(new CultureInfo("tr-TR")))
            {
                result = attrVal.ToLowerInvariant();
            }
            else
            {
                result = attrVal.ToLower();
            }

            return result;
        }
    }


    /// <summary>
    /// Reads a date from the attribute value in an optional input format and writes it out in an
    /// optional output format.
    /// </summary>
    class Xlk : Xon, jr
    {
        
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | todate([outputformat][,inputformat])]' desc='Returns the date specified by the attribute value formatted as specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The current system date formatted as specified.'/></rsb:info>";
            return funcDef;
        }

        /// <summary>
        /// The output format is parameter 0 and the input format is parameter 1, which is the
        /// reverse of their order in the tofiletime and year formatters.
        /// </summary>
        public override string Lh(string attrVal, string[] parms)
        {
           
            string rval;

            try
            {
                // Both formats stay null when parms is null or empty.
                string outputFormat = null, inputFormat = null;
                if (parms != null)
                {
                    if (parms.Length > 0)
                    {
                        outputFormat = parms[0];
                    }
                    if (parms.Length > 1)
                    {
                        inputFormat = parms[1];
                    }
                    // When Xor.Xk returns true for the output format, the input format is reused
                    // as the output format.
                    if (Xor.Xk(outputFormat))
                    {
                        outputFormat = inputFormat;
                    }
                }

                // parse the date from the inputFormat (or autodetect)
                // go to the outputFormat
                XoH date = Xor.C(attrVal, XoH.g(), inputFormat);
                // The parsed date is rendered with date.ud and the chosen output format, which may
                // be null.
                rval = date.ud(outputFormat);

            }
            catch (Exception e)
            {
                // Failures are wrapped in XHa in the same way as in the other date formatters.
                throw new XHa(Xor.EQ(this), Xor.Ek(e));
            }

            return rval;
        }
    }


    /// <summary>
    /// Passes the attribute value to Xor.XP and returns its result.
    /// </summary>
    class XlQ : Xon, jr
    {
        
        
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | urlencode()]' desc='Converts the attribute value to a URL encoded string.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The result of URL encoding.'/></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {
            string result = Xor.XP(attrVal);
           return result;
        }
    }


    /// <summary>
    /// Passes the attribute value to Xor.Xo and returns its result.
    /// </summary>
    class Xln : Xon, jr
    {
        
        
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | urldecode()]' desc='Converts the attribute value to a URL decoded string.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The result of URL decoding.'/></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {
            string result = Xor.Xo(attrVal);
            return result;
        }
    }


    /// <summary>
    /// Reads a date from the attribute value and renders it with the "file" format.
    /// </summary>
    class Xly : Xon, jr
    {

        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | tofiletime([inputformat])]' desc='Converts a valid datetime to a valid file time value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The datetime string converted to a valid file-time string.'/></rsb:info>";
            return funcDef;
        }
        public override string Lh(string attrVal, string[] parms)
        {
            string rval;

            try
            {
                string inputFormat = null;
                if (parms != null)
                {
                    if (parms.Length > 0)
                    {
                        inputFormat = parms[0];
                    }
                }

                // Only parameter 0 is read, and it is used as the input format.
                XoH date = Xor.C(attrVal, XoH.g(), inputFormat);

                // returns the fileTime from the date
                rval = date.ud("file");
            }
            catch (Exception e)
            {
                throw new XHa(Xor.EQ(this), Xor.Ek(e));
            }
            return rval;
        }
    }


    /// <summary>
    /// Reads a date and returns a day-of-week index that runs 0 to 6 with Monday as 0.
    /// </summary>
    class XlB : Xon, jr
    {
        
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([inputformat])]' desc='Returns the day of the week as an integer where Monday is 0 and Sunday is 6.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week as an integer.' /></rsb:info>";
            return funcDef;
        }
        public override string Lh(string attrVal, string[] parms)
        {
            string rval;

            try
            {
                string inputFormat = null;
                if (parms != null)
                {
                    if (parms.Length > 0)
                    {
                        inputFormat = parms[0];
                    }
                }

                // The input format is the optional first parameter, as in the year formatter.
                XoH date = Xor.C(attrVal, XoH.g(), inputFormat);

                // convert the ordering from C# to local
                // which starts monday
                int index = date.T() - 1;
                // The value from date.T() is shifted down by one, and only 0 wraps around: 0
                // becomes 6, 1 becomes 0 and 6 becomes 5.
                if (index < 0)
                {
                    index = 6;
                }
                rval = Xor.Xl(index);
            }
            catch (Exception e)
            {
                throw new XHa(Xor.EQ(this), Xor.Ek(e));
            }
            return rval;
        }
    }


    /// <summary>
    /// Reads a date and renders it through date.a with the output format and true.
    /// </summary>
    class Xlr : Xon, jr
    {
        public string xM()
        {

            string funcDef = "<rsb:info title='[rss:attr | toutc([outputformat][, inputformat])]' desc='Returns the date specified by the attribute value converted to UTC and formatted as specified by the outputformat parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), and file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The date converted to UTC and formatted as specified.'/></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {
            string res;

            try
            {
                string outputFormat = null, inputFormat = null;
                if (parms != null)
                {
                    if (parms.Length > 0)
                    {
                        outputFormat = parms[0];
                    }
                    if (parms.Length > 1)
                    {
                        inputFormat = parms[1];
                    }
                    // Uses the same fallback as todate: when Xor.Xk returns true for the output
                    // format, the input format takes its place.
                    if (Xor.Xk(outputFormat))
                    {
                        outputFormat = inputFormat;
                    }
                }

                // The input format is parameter 1, so it can only be supplied after an output
                // format, even an empty one.
                XoH date = Xor.C(attrVal, XoH.g(), inputFormat);
                res = date.a(outputFormat, true); // convert to UTC before formatting
                
            }
            catch (Exception e)
            {
                throw new XHa(Xor.EQ(this), Xor.Ek(e));
            }
            return res;
        }
    }


    /// <summary>
    /// Turns the attribute value into a file name by replacing disallowed characters with
    /// underscores, shortening it, and lowercasing the result.
    /// </summary>
    class XlX : Xon, jr
    {

        public string xM()
        {
            string result = "<rsb:info title='[rss:attr | tofilename()]' desc='Converts the attribute value to a valid file name. Replaces invalid characters with an underscore (_).'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='A valid file name.'/></rsb:info>";

            return result;
        }

        /// <summary>
        /// Example: "a:b?.TXT" becomes "a_b_.txt".
        /// </summary>
        public override string Lh(string attrVal, string[] parms)
        {
            string fname = attrVal;
            // Each of these nine characters is replaced with one underscore; all other characters
            // are copied.
            char[] outsideAllowable = { '\"', ':', '/', '*', '<', '>', '?', '\\', '|' }; // characters not allowed

            // A null value is returned as null before any other step.
            if (fname == null)
            {
                return null;
            }
            // A value made only of dots is replaced by the same number of underscores, so ".."
            // becomes "__", and an empty value also takes this path and returns an empty string.
            if (fname.Replace(".", "") == "")
            {
                string returnval = "";
                for (int i = 0; i < fname.Length; i++)
                {
                    returnval += '_';
                }
                return returnval;
            }

            // windows file names can be at most 255 characters long
            if (fname.Length > 255)
            {
                // Only values longer than 255 characters are passed to Xry.P with 0 and 255.
                fname = Xry.P(fname, 0, 255);
            }

            string output = "";
            // Declared outside the inner loop so that its final value can be checked after the
            // loop ends.
            int check = 0;

            for (int i = 0; i < fname.Length; i++)
            {
                // A match breaks out early and leaves check below the array length, while no match
                // leaves check equal to the length.
                for (check = 0; check < outsideAllowable.Length; check++)
                {
                    if (fname[i] == outsideAllowable[check])
                    {
                        break;
                    }
                }
                // Equality with the array length means no disallowed character matched, so the
                // character is copied.
                if (check != outsideAllowable.Length)
                {
                    output += '_';
                }
                else
                {
                    output += fname[i];
                }
            }
            // Lowercasing uses the current culture and is applied after the replacements.
            return output.ToLower();
        }
    }


    /// <summary>
    /// Returns the square root of the numeric attribute value, formatted by Xor.XC.
    /// </summary>
    class XBl : Xon, jr
    {

        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns the square root of the numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The square root of the attribute value.'/></rsb:info>";
            return funcDef;
        }

        public override string Lh(string attrVal, string[] parms)
        {
            // The number comes from Xor.U with the attribute value and 0d; Math.Sqrt gives NaN for
            // a negative argument and 0 for 0.
            string retstring = Xor.XC(Math.Sqrt(Xor.U(attrVal, 0d)));
            return retstring;
        }
    }


    /// <summary>
    /// Does not read the attribute value; it formats the value from XoH.g() instead.
    /// </summary>
    class Xlu : XoW, jr
    {

        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | " + Xor.EQ(this).ToLower() + "([outputformat])]' desc='Returns the current system UTC date and time.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern),  g(general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='Current date and time expressed as (UTCCoordinated Universal Time ).'/></rsb:info>";
            return funcDef;
        }

        /// <summary>
        /// parms may be null or empty, and in either case the output format is null.
        /// </summary>
        public override string Lh(string attrVal, string[] parms)
        {
            // Only the first parameter is read; any others are ignored.
            string outputFormat = parms != null && parms.Length > 0 ? parms[0] : null;
            // Uses the same date.a(format, true) call as the toutc formatter, applied to XoH.g()
            // instead of a parsed date.
            string result = XoH.g().a(outputFormat, true);
            return result;
        }
    }


    /// <summary>
    /// Produces the markup and script for a button built with YAHOO.widget.Button, prefixed by
    /// three XlW.b results for stylesheets, scripts and clearBody.
    /// </summary>
    class XlT : jr
    {
       
        public string xM()
        {
            string funcDef = "<rsb:info title='[rss:attr | yuibutton(id[, label][, callback][, href])]' desc='Creates a button UI element.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='id' desc='Unique Id for the button element.' required='true' default=''/><input name='label' desc='The optional label of the button.' default=''/><input name='callback' desc='The optional name of a JavaScript function to call on click.' default=''/><input name='href' desc='The optional destination of the button click event. If not specified a submit button is created.' default=''/><output desc='YUI button element.'/></rsb:info>";
            return funcDef;
        }

        /// <summary>
        /// Parameters are positional: id, label, callback and href. Example: id save with no href
        /// gives type 'submit', value 'savevalue', a variable named saveButton and the container
        /// saveHolder.
        /// </summary>
        public string Lh(string[] attrVals, string[] parms)
        {
            string rval = "";
            string label = "";
            string id = "";
            string type = "submit";
            string href = "";
            string jsCallback = "";

            // The id is required, so an empty parameter array throws XHa.
            if (parms.Length < 1)
            {
                throw new XHa(Xor.EQ(this), "YuiSplitButton Formatter requires an Id parameter.");
            }
            if (parms.Length > 0)
            {
                id = parms[0];
                // The id is written into variable names and element ids without encoding, so it is
                // limited to zero or more letters, decimal digits, '_' and '$'; an empty id also
                // passes this check.
                if (!System.Text.RegularExpressions.Regex.IsMatch(id ?? "", @"^[\p{L}\p{Nd}_$]*\z"))
                {
                    throw new XHa(Xor.EQ(this), "YuiSplitButton Formatter requires a valid Id parameter.");
                }
            }
            if (parms.Length > 1)
            {
                label = parms[1];
            }
            // Supplying a fourth parameter, even an empty one, makes the button a link instead of
            // a submit button.
            if (parms.Length > 3)
            {
                type = "link";
                href = parms[3];
            }

            // The callback is read after the href but does not depend on it, so a callback can be
            // given without an href.
            if (parms.Length > 2)
            {
                jsCallback = parms[2];
            }

            // Each XlW.b call gets a comma-separated list of resource paths, or "clearBody", and a
            // kind string; its results precede the generated script.
            rval += XlW.b(@"/build/menu/assets/skins/sam/menu.css,/build/button/assets/skins/sam/button.css", "css");
            rval += XlW.b(@"/build/yahoo-dom-event/yahoo-dom-event.js,/build/container/container_core-min.js,/build/menu/menu-min.js,/build/element/element-min.js,/build/button/button-min.js", "javascript");
            rval += XlW.b(@"clearBody", "clearBody");

            // Lines are passed to pW one at a time, and generatedJS.ToString() is appended after
            // rval at the end.
            Xra generatedJS = new Xra();

            // The generated text begins by closing a div element before the script block.
            generatedJS.pW("</div>\r\n");

            generatedJS.pW("<script>\r\n");
            generatedJS.pW("    YAHOO.util.Event.onDOMReady(function(){\r\n");
            // The script names its variable by appending "Button" to the id, so an id of save
            // declares saveButton.
            generatedJS.pW("        var " + id + "Button = new YAHOO.widget.Button({\r\n");
            generatedJS.pW("            type: '" + type + "',\r\n");
            // The label and the href are passed through JavaScriptStringEncode before being placed
            // inside single-quoted script strings.
            generatedJS.pW("            label: '" + System.Web.HttpUtility.JavaScriptStringEncode(label) + "',\r\n");
            generatedJS.pW("            id: '" + id + "',\r\n");
            generatedJS.pW("            name: '" + id + "',\r\n");
            // type is "link" only when a fourth parameter was given.
            if (type.ToLower().Equals("link"))
            {
                generatedJS.pW(" href: '" + System.Web.HttpUtility.JavaScriptStringEncode(href) + "',\r\n");
            }
            else
            {
                // A submit button gets a value formed from the id followed by "value".
                generatedJS.pW(" value: '" + id + "value',\r\n");
            }
            // The button is placed in the element whose id is the given id followed by "Holder",
            // which this method writes after the script.
            generatedJS.pW("container: '" + id + "Holder'\r\n");
            generatedJS.pW("});\r\n");

            // The click handler is registered only when Xor.Xk returns false for the callback; the
            // callback text is inserted as given.
            if (!Xor.Xk(jsCallback))
            {
                generatedJS.pW(id + "Button.on('click', " + jsCallback + ");\r\n");
            }
            generatedJS.pW("});\r\n");
            generatedJS.pW("</script>\r\n");

            // The holder div comes after the script, and the script waits for onDOMReady before
            // building the button in it.
            generatedJS.pW("<div id='" + id + "Holder'></div>\r\n");

            return rval + generatedJS.ToString();
        }
    }

}
