/*
 * Holds one section's lines in file order and indexes the key entries by lower-cased key. AddLine
 * classifies each line as blank, comment or key entry, splits a key entry at the first unquoted,
 * unescaped '=' or ':' and decodes both sides with IniFile.DecodeChars; blank and comment entries
 * are stored to keep the order but are not indexed. GetKeys walks the stored entries in order and
 * GetValue uses the index.
 */
namespace rno150J {
  internal sealed class IniSection {
    private string name = null;
    /// <summary>
    /// Maps a lower-cased key to its position in entries.
    /// </summary>
    private XFF<string, int> keyIndexes = new XFF<string, int>();
    private XFW<IniEntry> entries = new XFW<IniEntry>();

    public IniSection( string name ) {
      this.name = name;
    }

    /// <summary>
    /// Returns key entries in file order with their original case; a key that appears twice in the
    /// file is listed twice.
    /// </summary>
    public XFW<string> GetKeys( string pattern ) {
      XFW<string> keys = new XFW<string>();
      XFW<string> result;
      int i = 0;
      while ( i < entries.b() ) {
        IniEntry entry = entries.G( i );
          bool flag = entry.Type == 0;
        if (flag) {
          // A key is kept when XUG.DB is true for pattern, when pattern is "*", or when pJe.l
          // accepts the lower-cased key and pattern, so the match ignores case.
          flag = !XUG.DB(pattern) &&
          ! pattern.Equals( "*" ) && !pJe.l( entry.Key.ToLower(), pattern.ToLower() );
          if ( !flag ) {
            keys.Add( entry.Key );
          }

        }
        i++;
      }
      result = keys;
      return result;
    }

    /// <summary>
    /// A null key is looked up as "".
    /// </summary>
    public string GetValue( string key ) {
      string value;
      bool flag = key != null;
      if ( !flag ) {
      key = "";
      }
      key=key.ToLower();
      flag = keyIndexes.ContainsKey(key);
      if ( !flag ) {
        // Null for an unknown key; a key line with no separator also gives null, since its Value
        // was never set.
        value=null;
      } else {
        value = entries.G( keyIndexes.c(key) ).Value;
      }
      return value;
    }

    /// <summary>
    /// Classifies one line and stores it as an entry; the line is run through XUG.DZ again here, so
    /// the check below sees the processed text.
    /// </summary>
    public void AddLine( string line ) {
      line = XUG.DZ( line );
      IniEntry entry = new IniEntry();
      bool inQuotes;
      char quote;
      int pos;
      char ch;

      bool flag = XUG.DB( line );

      if ( flag ) {
        entry.Type = 2;
        entry.Value = line;
      } else {
        // Only a leading ';' or '#' marks a comment, so a ';' later in the line stays part of the
        // value.
        flag = line.StartsWith( ";" ) || line.StartsWith( "#" );
        if ( flag ) {
          entry.Type=1;
          entry.Value=line;
        } else {
          entry.Type = 0;


          // A key that opens with a quote is scanned from index 1 until the same quote character
          // closes it; separators inside the quotes do not end the key.
          inQuotes=line.StartsWith( "\"" ) || line.StartsWith( "'" );

          quote = line[ 0 ];

          for ( pos = inQuotes ? 1 : 0 ; pos < line.Length ; pos++ ) {
            ch = line[ pos ];

            // A backslash makes the scan skip the next character, so an escaped '=' or ':' is not
            // taken as a separator.
            flag = ch == '\\' && pos < ( line.Length - 1 );
            if ( flag ) {
              pos++;
            } else {
              flag = inQuotes && ch == quote;
              if ( flag ) {
                inQuotes = false;
              } else {
                // The first '=' or ':' outside quotes ends the key; with none, pos ends at
                // line.Length and the whole line becomes the key.
                flag = !inQuotes && ( ch == '=' || ch == ':' );
                if ( flag ) {
                  break;
                }
              }
            }
          }
          // Example: for "\"a=b\" = 5", the '=' at index 2 is inside quotes, the scan stops at the
          // '=' at index 6, the key slice goes through XUG.DZ and DecodeChars, which strips the
          // outer quotes to a=b, and the value becomes 5.
          entry.Key = IniFile.DecodeChars( XUG.DZ( XFY.E( line, 0, pos ) ) );
          // The value starts just after the separator, so ':' and '=' are treated alike.
          flag = pos < line.Length;
          if ( flag ) {
            entry.Value = IniFile.DecodeChars( XUG.DZ( XFY.A( line, pos + 1 ) ) );
          }

          // The key is indexed with entries.b() read before the Add below, so the index points at
          // this entry.
          this.keyIndexes.c(entry.Key.ToLower(), entries.b() );
        }
      }

      // Every line is stored, including comments and blanks, so entry positions follow the file
      // order.
      entries.Add( entry );
    }
  }
}
