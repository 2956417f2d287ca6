/*
 * Maps between SSO provider names and the SsoScheme values, and copies SSOProperties pairs into an
 * attribute collection. It also pulls the SAMLResponse form value out of the HTML that an identity
 * provider returns. The provider name comes from ConnectionSettings2.GetProviderName.
 */
using System;
namespace DataProvider{
  internal class SchemeFactory {
    private SchemeFactory() {
    }
    public static SsoScheme ResolveScheme(IDatabase database) {
      return ResolveSchemeFromSettings(new SettingsAccessor(database));
    }
    public static SsoScheme ResolveSchemeFromSettings(IPropertyStore properties) {
      ConnectionSettings2 settings=new ConnectionSettings2(properties);
      string provider=settings.GetProviderName();
      SsoScheme scheme=SsoScheme.None;
      // Matching ignores case, and an empty or unrecognized name yields SsoScheme.None.
      if(!StringUtil.IsNullOrEmpty(provider)){
        if(StringUtil.EqualsIgnoreCase(provider,"OKTA")){
          scheme=SsoScheme.Okta;
        }else if(StringUtil.EqualsIgnoreCase(provider,"ADFS")){
          scheme=SsoScheme.Adfs;
        }else if(StringUtil.EqualsIgnoreCase(provider,"AzureAD")){
          scheme=SsoScheme.AzureAD;
        }else if(StringUtil.EqualsIgnoreCase(provider,"OneLogin")){
          scheme=SsoScheme.OneLogin;
        }else if(StringUtil.EqualsIgnoreCase(provider,"PingFederate")){
          scheme=SsoScheme.PingFederate;
        }else if(StringUtil.EqualsIgnoreCase(provider,"CyberArk")){
          scheme=SsoScheme.CyberArk;
        }
      }
      return scheme;
    }
    public static string GetSchemeName(SsoScheme scheme) {
      // Reverses ResolveSchemeFromSettings. None, or any value not listed, yields an empty string.
      string name="";
      if(scheme==SsoScheme.Okta){
        name="OKTA";
      }else if(scheme==SsoScheme.Adfs){
        name="ADFS";
      }else if(scheme==SsoScheme.AzureAD){
        name="AzureAD";
      }else if(scheme==SsoScheme.OneLogin){
        name="OneLogin";
      }else if(scheme==SsoScheme.PingFederate){
        name="PingFederate";
      }else if(scheme==SsoScheme.CyberArk){
        name="CyberArk";
      }
      return name;
    }
    public static void ReadProperties(IDatabase database,AttributeCollection2 attributes) {
      ReadPropertiesFrom(new SettingsAccessor(database),attributes);
    }
    public static void ReadPropertiesFrom(IPropertyStore properties,AttributeCollection2 attributes) {
      if(!StringUtil.IsNullOrEmpty(properties.GetOption("SSOProperties"))){
        try {
          ConnectionStringParser parser=new ConnectionStringParser(properties.GetOption("SSOProperties"));
          SettingEntry entry;
          // Every pair is copied, duplicates included, so whichever SetAttribute call comes last
          // for a name decides its value.
          while((entry=parser.ReadPair())!=null){
            attributes.SetAttribute(entry.Name,entry.Label);
          }
        }catch(Exception ex) {
          throw new DetailedException("",StringUtil.GetExceptionMessage(ex),ex);
        }
      }
    }
    /// <summary>
    /// Scans the HTML for an element whose name is SAMLResponse and returns its value. For example,
    /// &lt;input name="SAMLResponse" value="abc"&gt; yields abc. If no element matches, a
    /// ParseException is thrown.
    /// </summary>
    public static string ExtractSamlResponse(string html) {
      string[] patterns=new string[2];
      patterns[0]="<[^>]*name[^=]*=[^\"]*\"SAMLResponse\"[^>]*value[^=]*=[^\"]*\"(?<SAMLResponse>[^\"]+)\"[^>]*>";
      // The second pattern covers elements that list value before name, because the first pattern
      // matches only the name-then-value order.
      patterns[1]="<[^>]*value[^=]*=[^\"]*\"(?<SAMLResponse>[^\"]+)\"[^>]*name[^=]*=[^\"]*\"SAMLResponse\"[^>]*>";
      foreach(string pattern in patterns){
        RegexMatcher matcher=new RegexMatcher(pattern,4);
        MatchEnumerator match=matcher.Matches(html);
        if(match.HasCurrentMatch()){
          return match.GetGroupByName("SAMLResponse");
        }
      }
      throw new ParseException("No SAML found in the HTML server response!");
    }
  }
}
