using System;

namespace fi240Q{
/// <summary>
/// Summary description for IFY.
/// </summary>
internal sealed class IFY : Cje
{
  int lDAPV3;
  string attributeType;
  byte[] value;
  IFs conn;

	public IFY() : this("","",0)
	{}

	public IFY(string attributeType, string val, int newLDAPV3)
		: this(attributeType, KWe.FG(val), newLDAPV3)
  {
    // Keeps the original string only when built from text; addValue clears it so it never goes
    // stale.
    this.stringValue = val;
  }

  public IFY(string attributeType, byte[] val, int newLDAPV3)
    : this(null, attributeType, val, newLDAPV3)
  {}

  string stringValue = null;

  public IFY(IFs conn, string attributeType, byte[] val, int newLDAPV3)
  {
    this.conn = conn;
    this.lDAPV3 = newLDAPV3;
    this.attributeType = attributeType;
    this.value = val;
  }

	public int getLDAPV3()
	{
		return lDAPV3;
	}
	
	public string getAttributeType()
	{
		return attributeType;
	}

	public byte[] getValue()
	{
		return value;
	}

	public byte[] getTranslatedValue()
	{
    return TranslateValue(getValue());
	}

  public string getStringValue()
  {
    return this.stringValue;
  }

	public void addValue(byte[] data)
	{
    value = data;
    this.stringValue = null;
	}

	public void setConnection(IFs conn)
	{
		this.conn = conn;
	}

  byte[] TranslateValue(byte[] val)
  {
    byte[] v = val;

		try 
    {
      // Translation needs a connection, a named attribute and a non-empty value; otherwise the raw
      // bytes are returned unchanged.
      if(conn != null && !KWe.Fe(attributeType) && val != null && val.Length > 0)
      {
        if(conn.m() && attributeType.EndsWith("GUID", StringComparison.Ordinal))
        {
          v = conn.Lu(KWe.Fs(val));
        }
        else if(conn.L() && attributeType.EndsWith("Sid",StringComparison.Ordinal) && val.Length >= 8)
        {
          int pos = 0;
          string SID = "S";
          
          SID += "-" + val[pos++]; // Revision byte.
          
          // Read the number of sub-autorities from second byte.
          int numSAs = val[pos++];
          
          // Next 6 bytes (2->7) are the Authority ID.
          SID += "-" + KWe.OI(val, pos, 6);
          pos += 6;
          
          // Pos is now at index 8. Each other sub-auth is 4 bytes.
          for (int saLoop = 0; saLoop < numSAs; saLoop++) 
          {
            // Sub-authority is in [8 through end of data], sequence
            // of four bytes, least-significant first. In string representation is
            // of most-significant first. Use subauth to hold intermediate result.
            SID += "-" + KWe.OK(val, pos, 4);
            // No length check is made here; a count larger than the data throws, and the catch
            // below returns the raw value.
            pos += 4;
          }
          
          v = conn.Lu(SID);
        }
      }
		} catch (Exception) 
    {
    }

		return v;
	}

  public override object Clone() { return this.MemberwiseClone(); }

	public override string McO()
	{
		// Connections reporting version 3 or higher use UTF-8.
		if( conn != null && conn.y() >= 3 )
			return "UTF-8";
		else
			return base.McO();
	}
}
}
