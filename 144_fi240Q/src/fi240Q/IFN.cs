/*
 * Parses a byte buffer holding a parenthesised filter, starting at a given position, into a CLj
 * tree. Parse calls ParseFilterSet once and caches the result in element. For &, | and ! sets,
 * GetFilterComp finds each balanced sub-expression and a new IFN over the same buffer parses it;
 * any other set goes to ParseFilterItem. The shared position cursor advances as each step reads,
 * and failures are rethrown as IUF with code 335.
 */
using System;

namespace fi240Q{
/// <summary>
/// Summary description for IFN.
/// </summary>
internal sealed class IFN 
{
  byte[] data;
  int position;
  /// <summary>
  /// Null until the first Parse call; after that it holds the cached result.
  /// </summary>
  CLj element = null;

  internal IFN(byte[] d, int p)
  {
    data = d;
    position = p;
  }

  #region Parser
  /// <summary>
  /// Skips spaces and bytes 9 to 13, then returns null unless the next byte is '(', which ends the
  /// loops in ParseFilterSet at a closing ')'. Otherwise it scans to the matching ')' and returns
  /// an IFN starting at that '(', leaving position just past it. For "(a=1)(b=2)" the first call
  /// returns the child at "(a=1)" and leaves position on the second '('.
  /// </summary>
  private IFN GetFilterComp()
  {
    while( (data[position] == ' ') || (data[position] >= 9 && data[position] <= 13) )
      position++;

    int nest = 0;
    int start = position;
    IFN filter = null;
    if(data[position] == '(')
    {
      while(true)
      {
        byte b = data[position++];
        switch(b)
        {
          case (byte)'\\':
            // Skips the byte after a backslash so an escaped parenthesis does not change nest.
            position++;
            break;
          case (byte)'(':
            nest++;
            break;
          case (byte)')':
            nest--;
            break;
          default:
            break;
        }
        if(nest == 0)
        {
          filter = new IFN(data,start);
          break;
        }
        else if(position >= data.Length)
        {
          throw new IUF(335,"Error in filter.");
        }
      }
    }
    return filter;
  }

  /// <summary>
  /// For "cn:dn:rule", ind is 2, so uri takes offsets 0 to 2 and attr2 starts at offset 6. For
  /// "cn:dn", ind+4 is 6, which is past the length of 5, so attr2 stays empty.
  /// </summary>
  private void AddItemExtension(CLj filter, string attr, string val)
  {
    int ind = attr.IndexOf(":dn", StringComparison.Ordinal);
    bool dn = ind >= 0;
    string attr2 = "";
    string uri = "";

    if( ind >= 0 )
    {
      uri = KWe.OO(attr,0,ind);
      attr2 = (ind+4 <= attr.Length) ? KWe.FV(attr,ind+4) : "";
    }else
    {
      ind = attr.IndexOf(":", StringComparison.Ordinal);
      if( ind > -1 )
      {
        uri = KWe.OO(attr,0,ind);
        attr2 = KWe.FV(attr,ind+1);
      }else
      {
        uri = attr;
      }
    }

    // Empty parts are not added. The value and the dn flag are always added, under codes 131 and
    // 132.
    if( attr2.Length > 0 )
      filter.o(KWe.Fj(attr2),129);

    if( uri.Length > 0 )
      filter.o(KWe.Fj(uri),130);
    
    filter.o(KWe.Fj(val),131);
    // The dn flag is true only when ":dn" was found.
    filter.C(dn,132);
    
    filter.m(169);
  }

  /// <summary>
  /// Stops on the first '='. If there is no '=', indexing runs off the buffer and the caller's
  /// catch turns that into IUF 335.
  /// </summary>
  private void GetAttributeType()
  {
    while(data[position] != '=')
      position++;
  }

  /// <summary>
  /// Reads one "attr op value)" item, starting just after its '('. The byte before '=' selects the
  /// type: '~' gives 168, '&gt;' gives 165, '&lt;' gives 166, ':' marks an extension, and anything
  /// else leaves 0 for a plain '=' that the value scan refines.
  /// </summary>
  private CLj ParseFilterItem()
  {
    int start = position;
    int filterType = 0;
    CLj filter = new CLj();
    CLj temp = null;
    string exErr;

    try 
    {
      GetAttributeType();
      byte b = data[position-1];

      switch(b)
      {
        case (byte)'~':
          filterType = 168;
          break;
        case (byte)'>':
          filterType = 165;
          break;
        case (byte)'<':
          filterType = 166;
          break;
        case (byte)':': // Extension...
          
          // attr excludes the ':' before '='. val runs from after '=' to the end of the buffer and
          // is cut at its first ')' when that is not at index 0.
          string attr = KWe.Oh(data,start,(position-1)-start);
          string val = KWe.Oh(data,(position+1),data.Length-(position+1));

          if( val.IndexOf(")",StringComparison.Ordinal) > 0 ) 
            val = KWe.OO(val,0,val.IndexOf(")", StringComparison.Ordinal));

          AddItemExtension(filter,attr,val);
          
          temp = new CLj();
          temp.eR(filter);

          // The extension returns at once, wrapped in a new CLj, without moving position past the
          // value.
          return temp;
        default:
          break;
      }

      // For '~', '>' and '<' the operator byte is left out of the attribute name.
      int offset = (filterType == 0 ? position: position-1);

      byte[] attributeType = new byte[offset-start];
      KUK.w(data,start,attributeType,0,offset-start); 
      
      filter.F(attributeType);
      // position is on '=' at this point, so this steps over it.
      position++;// Read over > < ~ :
      
      KUN strStream = new KUN();

      // Trace of "cn=a*b*c)": 'a' sets 163; the first '*' switches to 164 and stores "a" under
      // 128; the next '*' stores "b" under 129; ')' stores "c" under 130. "cn=*)" stays 135 and
      // returns the present form.
      while(true)
      {
        byte strByte = data[position++];
        if(strByte == (byte)'*')
        {
          switch(filterType)
          {
            case 0:
              filterType = 135;
              break;
            case 135:
              filterType = 164;
              break;
            case 163:
              filterType = 164;
              temp = new CLj();
              temp.o(strStream.I(),128);
              break;
            case 164:
              byte[] temp2 = strStream.I();
              
              if(temp2.Length > 0)
                temp.o(temp2,129);

              break;
            // A '*' in a '~', '>' or '<' value throws.
            default:
              throw new IUF(335,"Error in filter.");
          }

          // Each '*' starts a fresh chunk buffer.
          strStream = new KUN();
          continue;
        }
        else if(strByte == (byte)')')
        {
          switch(filterType)
          {
            case 135:
              filter = new CLj();
              filter.o(attributeType,filterType);
              return filter;
            case 164:
              byte[] temp2 = strStream.I();

              if(temp2.Length > 0)
              {
                temp.o(temp2,130);
              }
              temp.es();
              filter.eR(temp);// Filter Substring
              break;
            case 167:// Filter Present
              break;
            case 163:
            case 165:
            case 166:
            case 168:
              filter.F(strStream.I());
              break;
            default:
              break;
          }
          filter.m(filterType);
          return filter;
        }
        else
        {
          switch(filterType)
          {
            case 0:
              filterType = 163;
              break;
            case 135:
              filterType = 164;
              temp = new CLj();
              break;
            default:
              break;
          }

          // If a backslash is followed by a hex digit, IhK.D is given the buffer at that spot and
          // two bytes are skipped. Otherwise the next byte is taken literally.
          if(strByte  == (byte)'\\')
          {
            bool Error = !((data[position] >= '0' && data[position] <= '9') ||
                           (data[position] >= 'A' && data[position] <= 'F') ||
                           (data[position] >= 'a' && data[position] <= 'f'));
            if(!Error)
            {
              strByte = IhK.D(data, position);
              position+=2;
            }
            else
            {
              strByte = data[position++];
            }
          }
          strStream.MMY(strByte);
        }
      }
    } catch (Exception e) 
    {
      exErr = "Error in filter: " + IUF.n(e);
      throw new IUF(335,exErr);
    }
  }

  /// <summary>
  /// Requires '(' first. The set types map to 160, 161 and 162, each child is parsed by its own
  /// IFN, and a plain item is appended as the single child.
  /// </summary>
  private void ParseFilterSet()
  {
    try
    {
      if (data[position++] != '(') 
      {
        throw new IUF(335,"Error in filter.");
      }
      
      element = new CLj();
      
      switch(data[position])
      {
        case (byte)'&':
          position++;
          IFN l;
          while((l = GetFilterComp()) != null)
            element.eR(l.Parse());
          
          element.m(160);
          break;
        case (byte)'|':
          position++;
          while((l = GetFilterComp()) != null)
            element.eR(l.Parse());
          
          element.m(161);
          break;
        case (byte)'!':
          position++;
          while((l = GetFilterComp()) != null)
            element.eR(l.Parse());
          
          element.m(162);
          break;
        default:
          element.eR(ParseFilterItem());
          break;
      }
    } catch (Exception e) 
    {
      string exErr;

      exErr = "Error in filter: " + IUF.n(e);
      throw new IUF(335,exErr);
    }
  }

  /// <summary>
  /// Only the first call parses, so each instance parses the filter at its start position once.
  /// </summary>
  internal CLj Parse()
  {
    if(element == null)
      ParseFilterSet();
    
    return element;
  }

  #endregion
}
}
