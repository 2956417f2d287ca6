/*
 * Resolves a value against one shared map, reached through the static Instance. When location
 * equals Messages.SupportedLanguage, pUrl is looked up in protocolToPort; in every other case pUrl
 * is returned unchanged. CreateRemoteError wraps an exception as a DetailedException with code
 * "300".
 */
using System;
using System.Xml.Serialization;



using System.Security.Cryptography;

namespace DataProvider
{
	internal class ConfigResolver : SettingsBase
	{
    private ConnectionProperties<string, string> protocolToPort = null;

    protected internal ConfigResolver()
    {
      protocolToPort = new ConnectionProperties<string, string>();
    }

    public string ResolveValue(string location, string pUrl)
    {
      string value = pUrl;

      string password;

      // location must not be null, because Equals is called on it. The lookup result replaces pUrl
      // only when StringUtil.vO returns false for it.
      if (location.Equals(Messages.SupportedLanguage))
      {
        password = protocolToPort.j(pUrl);
        if(!StringUtil.vO(password))
          value = password;
      } 
      string ret = value;

      return ret;
    }

    public static DetailedException CreateRemoteError(Exception ex)
    {
      DetailedException err = new DetailedException("300", StringUtil.xB(ex));
      return err;
    }

    public static ConfigResolver Instance = new ConfigResolver();
  }
}
