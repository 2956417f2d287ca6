/*
 * Returns one detail of the running environment, chosen by the lowercased first parameter:
 * "version", "osversion", "osname", "username" or "majorversion". A missing parameter, one for
 * which LBL.BH is true, or any other value yields ".net". fx returns the XML description.
 */
namespace bs160q 
{
  using System;
  
  internal class LHF : LBr, Ze
  {
    public String fx() {
      string val = "<rsb:info title='platform([detail])' desc='Returns various aspects" +
                   " of the current runtime.'><input name='detail' desc='The optional " +
                   "information sought about the platform. If detail is not specified, " +
                   "Java or .NET is returned. The allowed values are osname, " +
                   "osversion, version, username.' values='osname, osversion, version, username'/>" +
                   "<output desc='The platform information.'/></rsb:info>";
      
      return val;
    }

    public override String sQ(String attr, String[] parms)
    {
      String retVal = "";
      if(parms.Length < 1)
      {
        retVal = ".net";
        return retVal;
      }
      String val = parms[0];
      if(LBL.BH(val))
      {
        retVal = ".net";
        return retVal;
      }
      else 
        val = val.ToLower();
      
      if(val.Equals("version"))
      {
        // Full runtime version as major.minor.build.revision text.
        retVal = System.Environment.Version.ToString();
      }  
      else if(val.Equals("osversion")) 
      {
        retVal = System.Environment.OSVersion.Version.ToString();
      }
      else if(val.Equals("osname")) 
      {
        // The PlatformID enum name, such as Win32NT or Unix.
        retVal = System.Environment.OSVersion.Platform.ToString();
      }
      else if(val.Equals("username")) 
      {
        retVal = System.Environment.UserName.ToString();
      }
      else if(val.Equals("majorversion")) {
        retVal = System.Environment.Version.Major.ToString();
      }
      else 
      {
        retVal = ".net";
      }
      return retVal;
    }
  }
}
