/*
 * Keeps one postal address as plain strings plus mode flags, reads it from qbXML child elements
 * and writes it back as a run of child elements. ParseXml clears every value field, then
 * ParseAddress loads a QbXmlParser with the fragment and copies each recognised child element into
 * a field. BuildAddressXml goes the other way: it picks tags from isCompanyAddress,
 * allowExtraLines, linesOnly, skipEmptyTags and SupportsVersion checks, and can throw
 * RequestException 211. The FieldDescriptor overrides, ImportXml, ApplyXml and GetXml all route
 * through these two paths, while hasCompanyName and hasDefaultShipTo record whether Name and
 * DefaultShipTo were ever given.
 */
namespace QuickBooksAdapter 
{
using System;

/// <summary>
/// Address field class.
/// </summary>
internal sealed class Address : FieldDescriptor 
{
   private string addr1;

   private string addr2;

   private string addr3;

   private string addr4;

   private string addr5;

   private string city;

   /// <summary>
   /// Holds whichever of State, Province or County was parsed last. BuildAddressXml writes it back
   /// under one of those three tag names, depending on SupportsVersion and the prefix of the
   /// session version string.
   /// </summary>
   private string state;

   private string postalCode;

   private string country;

   private string note;


   /// <summary>
   /// Whether the address is used as a company address.
   /// </summary>
   internal bool isCompanyAddress = false;

   /// <summary>Whether address lines 3 to 5 are allowed for a company address.</summary>
   internal bool allowExtraLines = false;

   /// <summary>Whether only the address lines are written.</summary>
   internal bool linesOnly = false;

   private string initialValue;

   private string companyName;

   /// <summary>
   /// Kept apart from companyName so that an empty name given on purpose still produces a Name
   /// element; Clear resets it to false.
   /// </summary>
   private bool hasCompanyName;

   private bool defaultShipTo;

   /// <summary>
   /// Follows the same pattern as hasCompanyName: DefaultShipTo is written only when this is true,
   /// whether the stored value is true or false.
   /// </summary>
   private bool hasDefaultShipTo;

   /// <summary>Whether empty optional tags are left out.</summary>
   internal bool skipEmptyTags = false;

    internal object context = null;

    /// <summary>Constructor</summary>
    public Address(object parent, object context)
    {
        this.context = context;
        initialValue = "" ;
        // Clear sets the value fields and the has- flags here. It leaves isCompanyAddress,
        // allowExtraLines and linesOnly alone, which is why the next lines reset them explicitly.
        this.Clear();
        this.isCompanyAddress = false;
        this.linesOnly = false;
        this.allowExtraLines = false;
    }

    /// <summary>
    /// Resets the ten text fields to "" and the two has- flags, but not the mode flags or context,
    /// so reparsing through ParseXml keeps how the address is written.
    /// </summary>
    private void Clear()
    {
        this.addr1 = "";
        this.addr2 = "";
        this.addr3 = "";
        this.addr4 = "";
        this.addr5 = "";
        this.city = "";
        this.state = "";
        this.postalCode = "";
        country = "";
        this.note = "";
        this.companyName = "";
        this.hasCompanyName = false;
        this.defaultShipTo = false;
        this.hasDefaultShipTo = false;
    }
    
   /// <summary>Constructor</summary>
   internal Address(object owner, string value, string name, string tag, int option1, int option2, int option3) : 
	base(owner, name, tag, option1, option2, option3)
   {
      // Every text field, including note, starts with the same given value. companyName stays
      // empty and both has- flags stay false, so Name and DefaultShipTo are left out until they
      // are set.
      this.addr1 = value;
      this.addr2 = value;
      this.addr3 = value;
      this.addr4 = value;
      this.addr5 = value;
      this.note = value;
      this.city = value;
      this.state = value;
      this.postalCode = value;
      this.country = value;
      this.initialValue = value;
      this.context = null;
      this.companyName = "";
      this.hasCompanyName = false;
      this.defaultShipTo = false;
      this.hasDefaultShipTo = false; 
   }

   /// <summary>Set value of Addr1.</summary>
   public void SetAddr1( string value )
   {
      // The value is stored before QbXmlParser.CheckEscaping runs, so the field keeps the new
      // value even if that call throws; the other string setters use the same order.
      this.addr1 = value;

      QbXmlParser.CheckEscaping(value);
   }

   /// <summary>Get value of Addr1.</summary>
   public string GetAddr1()
   {
      string ret = this.addr1;
      return ret;
   }

   /// <summary>Set value of Addr2.</summary>
   public void SetAddr2( string value )
   {
      this.addr2 = value;

      QbXmlParser.CheckEscaping(value);
   }

   /// <summary>Get value of Addr2.</summary>
   public string GetAddr2()
   {
      string ret = this.addr2;
      return ret;
   }

   /// <summary>Set value of Addr3.</summary>
   public void SetAddr3( string value )
   {
      this.addr3 = value;

      QbXmlParser.CheckEscaping(value);
   }

   /// <summary>Get value of Addr3.</summary>
   public string GetAddr3()
   {
      string ret = this.addr3;
      return ret;
   }

   /// <summary>Set value of Addr4.</summary>
   public void SetAddr4( string value )
   {
      this.addr4 = value;

      QbXmlParser.CheckEscaping(value);
   }

    /// <summary>Get value of Addr4.</summary>
    public string GetAddr4()
    {
        string ret = this.addr4;
        return ret;
    }

   /// <summary>Set value of Addr5.</summary>
   public void SetAddr5( string value )
   {
      this.addr5 = value;

      QbXmlParser.CheckEscaping(value);
   }

   /// <summary>Set value of City.</summary>
   public void SetCity( string value )
   {
      this.city = value;

      QbXmlParser.CheckEscaping(value);
   }

   /// <summary>Set value of State.</summary>
   public void SetState( string value )
   {
      this.state = value;

      QbXmlParser.CheckEscaping(value);
   }

   /// <summary>Set value of PostalCode.</summary>
   public void SetPostalCode( string value )
   {
      this.postalCode = value;

      QbXmlParser.CheckEscaping(value);
   }

   /// <summary>Set value of Country.</summary>
   public void SetCountry( string value )
   {
      this.country = value;

      QbXmlParser.CheckEscaping(value);
   }

    /// <summary>Set value of Note.</summary>
    public void SetNote(string value)
    {
        this.note = value;

        QbXmlParser.CheckEscaping(value);
    }

    /// <summary>Set whether this is a company address.</summary>
    public void SetCompanyAddress(bool value)
    {
        this.isCompanyAddress = value;
    }

    /// <summary>Set whether extra address lines are allowed.</summary>
    public void SetAllowExtraLines(bool value)
    {
        this.allowExtraLines = value;
    }

    /// <summary>Set whether only the address lines are written.</summary>
    public void SetLinesOnly(Boolean value)
    {
        this.linesOnly = value;
    }

    /// <summary>Get whether extra address lines are allowed.</summary>
    public Boolean IsAllowExtraLines()
    {
        Boolean ret = this.allowExtraLines;
        return ret;
    }

    /// <summary>Get whether only the address lines are written.</summary>
    public Boolean IsLinesOnly()
    {
        Boolean ret = this.linesOnly;
        return ret;
    }

    /// <summary>Set value of company name.</summary>
    public void SetCompanyName(string value)
    {
        this.companyName = value;
        QbXmlParser.CheckEscaping(value);

        // Set after the escaping check and for any value, including "", so SetCompanyName("")
        // makes BuildAddressXml emit an empty Name element.
        this.hasCompanyName = true;
    }

    /// <summary>Get value of company name.</summary>
    public string GetCompanyName()
    {
        string ret = this.companyName;
        return ret;
    }

    /// <summary>Set value of DefaultShipTo.</summary>
    public void SetDefaultShipTo(bool value)
    {
        this.defaultShipTo = value;
        // Marks the value as given, so even SetDefaultShipTo(false) makes BuildAddressXml write
        // DefaultShipTo as false and makes IsEmpty return true.
        this.hasDefaultShipTo = true;
    }

    /// <summary>Get value of DefaultShipTo.</summary>
    public bool GetDefaultShipTo()
    {
        bool ret = this.defaultShipTo;
        return ret;
    }

    /// <summary>Set whether empty optional tags are left out.</summary>
    public void SetSkipEmptyTags(Boolean value)
    {
        this.skipEmptyTags = value;
    }

    /// <summary>Load the address from its XML representation.</summary>
    public void ParseXml(string entityAddress)
    {
        // Passes true, which ParseAddress takes as its wrap flag, so a bare sequence of sibling
        // child elements is accepted.
        this.ParseXml( entityAddress, true );
    }

    /// <summary>Load the address from its XML representation.</summary>
    public void ParseXml(string entityAddress, bool checkDefaultShipTo)
    {
        // Clearing first means any field absent from the new XML ends up empty instead of keeping
        // an older value.
        this.Clear();
        this.ParseAddress( entityAddress, checkDefaultShipTo );
    }

    /// <summary>Obtain the XML representation of this address.</summary>
    public string TryBuildAddressXml()
    {
        try
        {
            // Any exception from BuildAddressXml, including the RequestException 211 cases, is
            // swallowed here and turns into an empty string.
            return this.BuildAddressXml();
        }
        catch (System.Exception)
        {
            return "";
        }
    }

    /// <summary>
    /// Internal code only. Not visible to developer.
    /// </summary>
    internal override void ParseValue( string value )
    {
        this.ParseXml( value );
    }

    internal override string GetRawValue()
    {
        // Because this goes through TryBuildAddressXml, a disallowed state or third line gives ""
        // here, whereas ToXmlElement lets the same exception propagate.
        string ret = this.TryBuildAddressXml();
        return ret;
    }

    /// <summary>
    /// Internal code only. Not visible to developer.
    /// </summary>
    internal void ImportXml(string value)
    {
        this.ParseXml( value );
    }

    /// <summary>
    /// Internal code only. Not visible to developer.
    /// </summary>
    internal string GetXml()
    {
        string ret = "";
        ret = this.TryBuildAddressXml();

        return ret;
    }

    /// <summary>Application use.</summary>
    internal void ApplyXml(string value)
    {
        this.ParseXml( value );
    }

    /// <summary>Internal code.</summary>
    private void ParseAddress( string xml, bool wrap)
    {
        QbXmlParser ret = new QbXmlParser();
        try
        {
            ret.uA();

            ret.Sy( true );
            ItemList rs;

            if (wrap)
            {
                // Wrapping gives the fragment the single root element that XML requires. For
                // example, "<Addr1>1 Main St</Addr1><City>Springfield</City>" becomes a Dummy
                // element with two children.
                ret.SI("<Dummy>" + xml + "</Dummy>");
                ret.Sn("/Dummy");
            }
            else
            {
                ret.SI(xml);
                // Without wrapping, the input is used as given and must already be well-formed
                // with one root element.
                ret.Sn("/[1]");
            }

            rs = ret.ui();

            int i, j = rs.v();

            for (i=0; i < j; i++)
            {
               string t;
               XmlNode n;

               n = ( XmlNode )rs.v(i);
               // Node names are compared with String.Equals, which is ordinal and case-sensitive,
               // and names matching no branch are ignored. State, Province and County all land in
               // state. Name and DefaultShipTo go through their setters so the has- flags get set,
               // and DefaultShipTo is true only when its text lowercases to "true".
               t = n.u();

               if (t.Equals("Addr1"))
                   addr1 = n.J();
               else if(t.Equals("Addr2"))
                   this.addr2 = n.J();
               else if(t.Equals("Addr3"))
                   addr3 = n.J();
               else if(t.Equals("Addr4"))
                   addr4 = n.J();
               else if(t.Equals("Addr5"))
                   addr5 = n.J();
               else if(t.Equals("Note"))
                   note = n.J();
               else if(t.Equals("City"))
                   this.city = n.J();
               else if(t.Equals("State"))
                   this.state = n.J();
               else if(t.Equals("Province"))
                   this.state = n.J();
               else if(t.Equals("County"))
                   this.state = n.J();
               else if(t.Equals("PostalCode"))
                   postalCode = n.J();
               else if(t.Equals("Country"))
                   country = n.J();
               else if(t.Equals("Name"))
                   this.SetCompanyName(n.J());
               else if(t.Equals("DefaultShipTo"))
                   this.SetDefaultShipTo(n.J().ToLower().Equals("true"));
            }
        }
        catch (AccountingException w)
        {
          // Parser failures of type AccountingException are rethrown as RequestException 901,
          // carrying the message and the original xml; other exception types pass through
          // unchanged.
          throw new RequestException(901, "Error parsing XML in Address: " + w.GetErrorMessage(), xml);
        }
    }

    /// <summary>
    /// Checks the fields in order and returns true at the first non-empty text field or set has-
    /// flag. It returns false only when all ten strings are "" and neither flag is set.
    /// </summary>
    internal override bool IsEmpty()
    {
        // check for presence of any values
        if (!addr1.Equals(""))
            return true;

        if (!this.addr2.Equals(""))
            return true;

        if (!addr3.Equals(""))
            return true;

        if (!addr4.Equals(""))
            return true;

        if (!addr5.Equals(""))
            return true;

        if (!note.Equals(""))
            return true;

        if (!this.city.Equals(""))
            return true;

        if (!state.Equals(""))
            return true;

        if (!postalCode.Equals(""))
            return true;

        if (!country.Equals(""))
            return true;

        if (this.hasCompanyName)
            return true;

        if (this.hasDefaultShipTo)
            return true;

        return false;
    }

    /// <summary>
    /// Accepts a trimmed postal code of 5 or 9 digits, or of 10 characters with a hyphen at index 5
    /// and digits elsewhere. For example, "12345", "123456789" and "12345-6789" pass, while
    /// "1234-56789", "12345-678" and "" fail.
    /// </summary>
    internal bool IsValidZipCode()
    {
        int index = 0;
        int length;
        string code = postalCode.Trim();

        length = code.Length;

        // US required (5 character or 5-4 hyphenated postal code)
        if (length == 5 || length == 9)
        {
            for (index = 0; index < length; index++)
            {
                if (code[index] < '0' || code[index] > '9')
                    return false;
            }
        }
        else if (length == 10)
        {
            for (index = 0; index < length; index++)
            {
                if (index == 5)
                {
                    if (code[index] != '-')
                        return false;
                }
                else
                {
                    if (code[index] < '0' || code[index] > '9')
                        return false;
                }
            }
        }
        else
            return false;  // inappropriate number or location of '-'

        return true;
    }

    /// <summary>
    /// Internal code only. Not available to the developer.
    /// </summary>
    internal bool HasState()
    {
        bool ret = (this.state.Length > 0);
        return ret;
    }

   /// <summary>Internal code only. Do not use.</summary>
    internal Boolean IsValidForShipping()
    {
        // These two early returns skip every line, city, state and postal-code check when J() is
        // true or extra lines are allowed.
        if (this.J() == true)
        {
            return true;
        }

        if (this.IsAllowExtraLines() == true)
        {
            return true;
        }

        // Otherwise the address needs one of the first three lines, a city, a state and a valid
        // postal code. Addr2 "Suite 4", City "Springfield", State "IL" and PostalCode "62701" give
        // true; the same with PostalCode "627" gives false.
        bool ret = (this.addr1.Equals("") == false ||
                this.addr2.Equals("") == false || addr3.Equals("") == false);

        ret = ret && (this.city.Equals("") == false && this.HasState());

        ret = ret && this.IsValidZipCode();
        
        return ret;
    }

   /// <summary>Used internally, do not call.</summary>
    public string GetNullValue()
    {
        string ret = null;
        return ret;
    }

   /// <summary> Internal code, do not call </summary>
    internal string BuildTag(string tagName, string value)
    {
        // Forcing means the element is written even for an empty value; for example,
        // BuildTag("City", "") yields "<City></City>".
        string ret = this.BuildOptionalTag(tagName, value, true);
        return ret;
    }
    
   /// <summary> Internal code, do not call </summary>
   internal string BuildOptionalTag( string tagName, string value, bool force )
   {
       string ret;

      // Only an empty value with force false is dropped. Callers pass !skipEmptyTags as force, so
      // empty optional lines are kept unless skipEmptyTags is set.
      if (value.Length == 0 && !force)
      {
         ret = "";
      }
      else
      {
         // The value is passed through QbXmlParser.EscapeXml, while the tag name is inserted
         // without escaping.
         ret = "<" + tagName + ">" + QbXmlParser.EscapeXml(value) + "</" + tagName + ">";
      }
      return ret;
   }

    /// <summary>Whether the session supports the given version.</summary>
    internal bool SupportsVersion( string version )
    {
        bool ret;

        // When s() returns null, every version counts as supported, so all version-gated elements
        // are written.
        if (s() == null)
        {
            ret = true;
        }
        else
        {
            ret = s().CheckVersion(version);
        }

        return ret;
    }

    /// <summary> Internal code, do not call </summary>
    internal string BuildAddressXml()
    {
        string ret = "";
        string stateTag = "State";
        string result;

        // The tag choice applies only when version 7.0 is not supported and J() is true, so s() is
        // non-null here. A qbxmlVersion starting with "CA" gives Province, a company address with
        // any state throws RequestException 211, and any other case gives County.
        if (this.SupportsVersion("7.0") == false)
        {
            if (this.J() == true)
            {
                if (s().qbxmlVersion.StartsWith("CA"))
                    stateTag = "Province";
                else if (this.isCompanyAddress == true)
                {
                    if (state.Length > 0)
                        throw new RequestException(211, "Address state/county is not allowed in UK, AU, or OZ Employee addresses.");
                }
                else
                    stateTag = "County";
            }
        }

        // Lines-only mode writes Addr1 and Addr2 always and Addr3 to Addr5 subject to
        // skipEmptyTags. It ignores every other field and the company-address checks.
        if ((this.SupportsVersion("6.0") == true) && this.IsLinesOnly() == true)
        {
            ret += this.BuildTag("Addr1", addr1);
            ret += this.BuildTag("Addr2", this.addr2);
            ret += this.BuildOptionalTag("Addr3", addr3, !this.skipEmptyTags);
            ret += this.BuildOptionalTag("Addr4", addr4, !this.skipEmptyTags);
            ret += this.BuildOptionalTag("Addr5", addr5, !this.skipEmptyTags);

            result = ret;
        }
        else
        {
            // Only a non-empty third line is rejected for a company address without
            // allowExtraLines; in that case values in Addr4 and Addr5 are simply not written.
            if (addr3.Length > 0 && (this.isCompanyAddress == true && !allowExtraLines))
            {
                throw new RequestException(211, "Address line 3 is not allowed for this operation.");
            }

            if (this.hasCompanyName)
            {
                ret += this.BuildTag("Name", this.companyName);
            }

            ret += this.BuildTag("Addr1", addr1);
            ret += this.BuildTag("Addr2", this.addr2);

            // Addr3 needs no version, Addr4 needs 2.0 and Addr5 needs 6.0; Addr5 is left out when
            // empty regardless of skipEmptyTags.
            if (this.isCompanyAddress == false || allowExtraLines)
            {
                ret += this.BuildOptionalTag("Addr3", addr3, !this.skipEmptyTags);

                if (this.SupportsVersion("2.0") == true)
                {
                    ret += this.BuildOptionalTag("Addr4", addr4, !this.skipEmptyTags);
                }

                if (this.SupportsVersion("6.0") == true)
                {
                    ret += this.BuildOptionalTag("Addr5", addr5, false);
                }
            }

            // City, the chosen state tag and PostalCode are always written, empty or not. They
            // come after the lines and before Country, Note and DefaultShipTo.
            ret += this.BuildTag("City", this.city);
            ret += this.BuildTag(stateTag, state);
            ret += this.BuildTag("PostalCode", postalCode);

            // Country and Note are written only for non-company addresses; Note also needs 6.0 and
            // is dropped when empty.
            if (this.isCompanyAddress == false)
            {
                ret += this.BuildOptionalTag("Country", country, !this.skipEmptyTags);
            }

            if (this.SupportsVersion("6.0") && !this.isCompanyAddress)
            {
                ret += this.BuildOptionalTag("Note", this.note, false);
            }
            
            if (this.hasDefaultShipTo)
            {
                ret += this.BuildTag("DefaultShipTo", defaultShipTo ? "true" : "false");
            }

            result = ret;
        }

        return result;
    }

    /// <summary>Internal code.</summary>
    internal override string ToXmlElement()
    {
        string ret;
        // MX() supplies the element name on both sides, and exceptions from BuildAddressXml are
        // not caught here.
        ret = "<" + this.MX() + ">" + this.BuildAddressXml() + "</" + this.MX() + ">";

        return ret;
    }

    /// <summary>Internal code, do not call.</summary>
    public string Config(string setting)
    {
        // Handles just two names, Name and DefaultShipTo. When option.m() is true it returns the
        // current value; otherwise it applies option.d() or option.n() through the normal setter,
        // so the has- flag is set, and returns "".
        ConnectionOptions option = new ConnectionOptions(setting);
        string ret;

        if (option.i("Name"))
        {
            if (option.m())
            {
                ret = this.GetCompanyName();
            }
            else
            {
                this.SetCompanyName(option.d());
                ret = "";
            }
        }
        else if (option.i("DefaultShipTo"))
        {
            if (option.m())
            {
                // Concatenating a bool yields "True" or "False" with a capital letter, unlike the
                // lowercase text that BuildAddressXml writes.
                ret = "" + this.GetDefaultShipTo();
            }
            else
            {
                this.SetDefaultShipTo(option.n());
                ret = "";
            }
        }
        else
        {
           // Any other property name throws AccountingException 202.
           throw new AccountingException(202, "Unknown config property name.");
        }

        return ret;
    }

    /// <summary>Internal code, do not call.</summary>
    public void ClearShippingFields()
    {
        this.SetShippingFieldsEmpty( true );
    }

    /// <summary>Internal code, do not call.</summary>
    public void SetShippingFieldsEmpty(bool empty)
    {
    }
}

}
