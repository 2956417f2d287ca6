/*
 * Reads SSO settings from two layers. The first is an SSOProperties string parsed once into a
 * case-insensitive map. The second is the plain connection options, which are consulted only when
 * a lookup passes useConnection. Each getter chooses its names, their order and a fallback
 * connection option, and LookupValue decides between the layers.
 */
using System;
namespace DataProvider{
  internal class ConnectionSettings2 {
    private readonly IPropertyStore properties;
    public ConnectionSettings2(IDatabase database) : this((IPropertyStore)new SettingsAccessor(database)) {
    }
    /// <summary>
    /// Keys compare with CurrentCultureIgnoreCase, so "idpurl" and "IdpUrl" find the same entry.
    /// </summary>
    private readonly OrderedMap<string,string> ssoProperties=new OrderedMap<string,string>((System.Collections.Generic.IComparer<string>)System.StringComparer.CurrentCultureIgnoreCase);
    public ConnectionSettings2(IPropertyStore properties) {
      try {
        this.properties=properties;
        string ssoText=properties.GetOption("SSOProperties");
        if(!StringUtil.IsNullOrEmpty(ssoText)){
          ConnectionStringParser parser=new ConnectionStringParser(ssoText);
          SettingEntry entry;
          while((entry=parser.ReadPair())!=null){
            // The first occurrence of a key wins, and entries with a null Value are skipped.
            if(entry.Value!=null&&!ssoProperties.ContainsKey(entry.Value)){
              string value=entry.Label==null?"":entry.Label;
              // All whitespace is removed, so a value written as "a b" is stored as "ab".
              value=StringUtil.ReplacePattern(value,"\\s+","");
              ssoProperties.Put(entry.Value,value);
            }
          }
        }
      }catch(Exception ex){
        // Any parse failure is rewrapped as a DetailedException with the original exception
        // attached.
        throw new DetailedException("",StringUtil.GetExceptionMessage(ex),ex);
      }
    }
    public string GetFirstValue(string[] names) {
      return GetFirstNonEmpty(names,(string)null,false);
    }
    public string GetFirstNonEmpty(string[] names,string defaultValue,bool useConnection) {
      foreach(string name in names){
        string value=GetValueAllowingSource(name,useConnection);
        if(!StringUtil.IsNullOrEmpty(value)){
          return value;
        }
      }
      return defaultValue;
    }
    public string GetValue(string name) {
      return LookupValue(name,(string)null,false);
    }
    public string GetValueAllowingSource(string name,bool useConnection) {
      return LookupValue(name,(string)null,useConnection);
    }
    public string GetValueOrDefault(string name,string defaultValue) {
      return LookupValue(name,defaultValue,false);
    }
    public string LookupValue(string name,string defaultValue,bool useConnection) {
      // The map wins only with a non-empty value. An empty entry falls through to the connection
      // option (when useConnection is true) and then to defaultValue.
      if(ssoProperties.ContainsKey(name)&&!StringUtil.IsNullOrEmpty(ssoProperties.Get(name))){
        return ssoProperties.Get(name);
      }
      if(useConnection&&!StringUtil.IsNullOrEmpty(properties.GetOption(name))){
        return properties.GetOption(name);
      }
      return defaultValue;
    }
    public string GetMfaPassCode() {
      return LookupValue("MFAPassCode","",true);
    }
    public bool GetMfaRememberDevice() {
      string value=GetValueAllowingSource("MFARememberDevice",true);
      // A missing or empty setting parses as true, so remember-device is on unless it is turned
      // off.
      return StringUtil.ParseBool(value,true);
    }
    public string GetProviderName() {
      string provider=null;
      string[] names=new string[]{"IdpName","IdProvider","SSOProvider","IdPType"};
      foreach(string name in names){
        // SSOProvider is considered only when the usesso option parses as true. The other names
        // are tried in order, and the first non-empty one wins.
        if(name.Equals("SSOProvider")&&!StringUtil.ParseBool(properties.GetOption("usesso"),false)){
          continue;
        }
        string value=GetValueAllowingSource(name,true);
        if(!StringUtil.IsNullOrEmpty(value)){
          provider=value;
          break;
        }
      }
      if(StringUtil.IsNullOrEmpty(provider)){
        provider=properties.GetOption("");
      }
      return provider;
    }
    public string GetUserName() {
      string[] names=new string[]{"IdpSystemUserName","SSOUser","IdpUser"};
      // For example, when only IdpUser is set, its value is returned. When none of the three names
      // is set, the "user" connection option is used.
      return GetFirstNonEmpty(names,properties.GetOption("user"),true);
    }
    public string GetPassword() {
      string[] names=new string[]{"IdpSystemPassword","SSOPassword","IdPPassword"};
      return GetFirstNonEmpty(names,properties.GetOption("password"),true);
    }
    public string GetLoginUrl(SsoScheme scheme) {
      string[] names;
      // Okta accepts two embed-link names before IdpUrl, while every other scheme reads IdpUrl
      // only. All schemes fall back to SSOLoginUrl.
      if(scheme==SsoScheme.Okta){
        names=new string[]{"OktaAppEmbedLink","AppEmbedLink","IdpUrl"};
      }else{
        names=new string[]{"IdpUrl"};
      }
      return GetFirstNonEmpty(names,properties.GetOption("SSOLoginUrl"),true);
    }
  }
}
