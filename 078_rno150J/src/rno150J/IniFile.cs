/*
 * Reads an INI-style file into sections of entries and answers lookups by section and key without
 * regard to case. Load checks the file name, opens a stream itself or through an optional loader,
 * and hands it to Parse, which reads the text with the encoding name utf-8, splits it into lines
 * and routes each line either into a new section or into the current one. sectionIndexes maps a
 * lower-cased section name to its position in sections; position 0 is the unnamed section made by
 * the constructor, so keys before the first header live there and are reached with a null or empty
 * section name. DecodeChars undoes backslash escapes and quoting, and IniSection uses it for keys
 * and values.
 */
using System.IO;

namespace rno150J {

  internal class IniFile {
    /// <summary>
    /// Maps a lower-cased section name to its index in sections; the name kept inside IniSection
    /// keeps its original case.
    /// </summary>
    private XFF<string, int> sectionIndexes = new XFF<string, int>();
    /// <summary>
    /// Sections in file order; index 0 is always the unnamed section added by the constructor.
    /// </summary>
    private XFW<IniSection> sections = new XFW<IniSection>();

    public IniFile() {
      // The index is read with sections.b() before the Add, so it matches the position the new
      // section takes.
      sectionIndexes.c("", sections.b());
      sections.Add( new IniSection(null));
    }

    /// <summary>
    /// Passes a null pattern, so the section decides how to treat an absent filter.
    /// </summary>
    public XFW<string> GetKeys( string section ) {
      XFW<string> keys = GetKeys( section, null );
      return keys;
    }
    /// <summary>
    /// Returns null when the section does not exist, and otherwise the section's list, which may be
    /// empty; callers must tell the two apart.
    /// </summary>
    public XFW<string> GetKeys( string section, string pattern ) {
        XFW<string> keys;
      // A null section means the unnamed leading section.
      bool flag = section != null;
      if ( !flag ) {
      section = "";
      }

      section=section.ToLower();

      flag = sectionIndexes.ContainsKey(section);
      if ( !flag ) {
        keys=null;
      } else {
        keys = sections.G( sectionIndexes.c(section) ).GetKeys(pattern);
      }
      return keys;
    }
    /// <summary>
    /// True for null or empty input, because the constructor always registers the "" section.
    /// </summary>
    public bool HasSection( string section ) {
        bool result;
      bool flag = section != null;
      if ( !flag ) {
      section = "";
      }
      result = sectionIndexes.ContainsKey(section.ToLower());
      return result;
    }
    /// <summary>
    /// Gives null for a missing section, a missing key, or a key line that had no '=' or ':'
    /// separator.
    /// </summary>
    public string GetValue(string section, string key)
    {
        string value;
        bool flag = section != null;
        if (!flag)
        {
            section = "";
        }

        // Lower-casing matches the lower-cased names stored by Parse.
        section = section.ToLower();

        flag = sectionIndexes.ContainsKey(section);
        if (!flag)
        {
            value = null;
        }
        else
        {
            value = sections.G(sectionIndexes.c(section)).GetValue(key);
        }
        return value;
    }
    /// <summary>
    /// Opens the file directly, with no loader.
    /// </summary>
    public static IniFile Load( string fileName )
    {
      IniFile file = Load( (XqY) null, fileName );
      return file;
      }

    /// <summary>
    /// Validates fileName, opens a stream, and parses it; each failure is reported as an XUW
    /// exception.
    /// </summary>
    public static IniFile Load(XqY loader, string fileName)
    {
        XqT stream;
        IniFile file;
        // The XUG.DB check throws when it is true for fileName.
        bool flag = !XUG.DB(fileName);
        if (!flag)
        {
            throw new XUW("Filename must be set.");

        }
        // This existence check runs before the loader branch, so a loader-supplied file must also
        // pass XUG.DP.
        flag = XUG.DP(fileName);
        if (!flag)
        {
            throw new XUW("\"" + fileName + "\" is not exist.");
        }
        stream = null;

        flag = loader != null;
        if (!flag)
        {
            try
            {
                // A file that disappears between the check and the open raises
                // FileNotFoundException, which is rethrown as XUW.
                stream = new XOG( fileName );
            }
            catch ( FileNotFoundException e )
            {
                throw new XUW( "Cannot open file: " + XUG.Wx( e ) );
            }
        }
        else
        {
            // The loader's result is cast to XqT, so a loader returning another type throws
            // InvalidCastException here.
            stream = (XqT)XUG.i(loader, fileName);
        }
        file = Parse(stream);
        return file;
    }

    /// <summary>
    /// Builds a new IniFile from the whole stream; a null stream throws XUW before anything is
    /// read.
    /// </summary>
    internal static IniFile Parse( XqT stream ) {
        IniFile file;
        string text;
        string[] lines;
        IniSection section;
        int i;
        string line, name;
        IniFile result;

        bool flag = stream != null;
        if ( !flag ) {
        throw new XUW( "InputStream is null." );
        }

        file = new IniFile();
        // The stream content is decoded with the encoding name "utf-8" before splitting.
        text = XUG.Cq(XUG.Q(stream), "utf-8");
        // Lines are split on "\n" only, so each line passes through XUG.DZ before it is
        // classified.
        lines = XUG.N( text, false, "\n" );
        // Lines before the first header go to the unnamed section at index 0.
        section = file.sections.G(0);

        for ( i = 0 ; i < lines.Length ; i++ ) {
          line = XUG.DZ( lines[ i ] );

          // A header is a line that starts with '[' and ends with ']' after XUG.DZ; spaces inside
          // the brackets stay part of the name, so "[ a ]" is not found by "a".
          flag = line.StartsWith( "[" ) && line.EndsWith( "]" );
          if ( flag ) {
            // Takes the text between the brackets; "[]" yields an empty name.
            name = XFY.E( line, 1, line.Length - 1 );
            section = new IniSection( name );
            // Registered before the Add, as in the constructor, so the stored index is the new
            // section's position.
            file.sectionIndexes.c(name.ToLower(), file.sections.b() );
            file.sections.Add( section );
          } else {
            // Every other line, comments and blanks included, goes to the current section, which
            // keeps them in order.
            section.AddLine( line );
          }
        }
        result=file;
        return result;
    }

    /// <summary>
    /// Undoes the quoting and backslash escapes of one key or value. Null gives the text of an
    /// untouched buffer. Unknown or incomplete escapes are kept as written: "\q" stays "\q" and a
    /// lone trailing backslash stays.
    /// </summary>
    public static string DecodeChars( string text ) {
        XOW buffer = new XOW();
        int i;
        char ch, next, hex1, hex2, hex3, hex4, decoded;
        string result;
        bool flag = text != null;
        if ( !flag )
        {
            result = buffer.ToString();
        }
        else
        {
            // Only a matching pair of outer quotes of at least two characters is removed: "\"ab\""
            // becomes ab, while "\"ab'" keeps both quotes.
            flag = text.Length >= 2 && (( text.StartsWith( "\"" ) && text.EndsWith( "\"" )) ||
                ( text.StartsWith( "'" ) && text.EndsWith( "'" )));
            if ( flag )
            {
                text = XFY.E( text, 1, text.Length - 1 );
            }

            for ( i = 0 ; i < text.Length ; i++ )
            {
                ch = text[ i ];

            // A backslash in the last position has nothing to escape and is copied as it is.
            flag = ch == '\\' && i < (text.Length- 1);
                if ( flag )
                {
                    next = text[i+1];
                    switch ( next )
                    {
                        // Each named escape maps to its control character and skips the escaped
                        // letter with ++i.
                        case '0':
                            buffer.CB('\0');
                            ++i;
                            break;

                        case 'b':
                            buffer.CB('\b');
                            ++i;
                            break;

                        case 'f':
                            buffer.CB('\f');
                            ++i;
                            break;

                        case 'n':
                            buffer.CB('\n');
                            ++i;
                            break;

                        case 'r':
                            buffer.CB('\r');
                            ++i;
                            break;

                        case 't':
                            buffer.CB('\t');
                            ++i;
                            break;

                        // These punctuation escapes yield the character itself, so "\=" gives a
                        // literal '=' that AddLine did not treat as a separator.
                        case '"':
                        case '\'':
                        case '#':
                        case ';':
                        case ':':
                        case '=':
                        case '\\':
                            buffer.CB( next );
                            ++i;
                            break;

                        case 'x':
                            // Requires four more characters after "\x", so i + 5 is a valid index.
                            flag = i < (text.Length - 5);
                            if ( flag )
                            {
                                hex1 = text[ i + 2 ];
                                hex2 = text[ i + 3 ];
                                hex3 = text[ i + 4 ];
                                hex4 = text[ i + 5 ];

                                flag = IsHexChar( hex1 ) && IsHexChar( hex2 ) && IsHexChar( hex3 ) && IsHexChar( hex4 );
                                if (flag )
                                {
                                    // Combines the four hex digits into one UTF-16 character;
                                    // "\x0041" gives 0x41, the letter A.
                                    decoded = (char) ((HexValue( hex1 ) << 12) +
                                                ( HexValue( hex2 ) << 8) +
                                                ( HexValue( hex3 ) << 4) +
                                                  HexValue( hex4 ));
                                    buffer.CB( decoded );
                                    // Skips the 'x' and the four digits; the loop's own i++ moves
                                    // past the last one.
                                    i += 5;
                                    break;
                                }


                            }
                            // A short or non-hex "\x" sequence copies only the backslash; the 'x'
                            // and what follows are copied as plain characters in later passes.
                            buffer.CB( ch );
                            break;

                        // An unrecognised escape keeps the backslash, and the next character is
                        // copied in the following pass.
                        default:
                            buffer.CB(ch);
                            break;
                    }
                }
                else
                {
                    buffer.CB( ch );
                }
            }
            result = buffer.ToString();
        }
        return result;
    }

    /** Utility method used by DecodeChars to test whether a character
     * is a valid hex character.
     *
     * @param ch a character to test
     * @return a boolean telling whether the specified character is a
     *         valid hex digit.
     */
    private static bool IsHexChar( char ch ) {
        // Accepts only ASCII 0-9, A-F and a-f; any other digit fails.
        bool isHex;
        if (ch >= '0' && ch <= '9') {
            isHex = true;
        } else if (ch >= 'A' && ch <= 'F') {
            isHex = true;
        } else if (ch >= 'a' && ch <= 'f') {
            isHex = true;
        } else {
            isHex = false;
        }
        bool result = isHex;
        return result;
    }

    /** Utility method used to convert a hex character to its
     * integer value.
     *
     * @param ch a character to convert
     * @return the converted integer.
     */
    private static int HexValue( char ch ) {
        // Works from the ASCII code: '7' gives 55-48=7; 'F' gives 70-48=22, minus 7 is 15; 'a'
        // gives 97-48=49, minus 32 is 17, minus 7 is 10. Results are only right for characters
        // IsHexChar accepts, which is checked before every call.
        int value = ch - 48;
        int result;
        bool flag = ch >= 'a' && ch <= 'f';
        if (flag) {
            value -= 32;
        }
        flag = value > 9;
        if (flag) {
            value -= 7;
        }
        result = value;
        return result;
    }


  }


}
