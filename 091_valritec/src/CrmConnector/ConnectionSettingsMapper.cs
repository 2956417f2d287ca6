/*
 * Copies connection settings from a source attribute set into a target one, skipping every setting
 * that is empty so unset options never overwrite the target. Some keys are renamed on the way,
 * such as defaultprecision to pricingdecimalprecision and _userconnection to connectionid, and a
 * few values are normalized. The STS URL alone may be computed: when it is neither configured nor
 * cached, it is resolved for the hosted and IFD versions and cached back into source.
 * ConnectionFields is a separate holder of plain string fields.
 */
using System;
using System.Data.Common;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Security.Cryptography;
using System.Net.Security;
using System.Xml.Serialization;
using System.Reflection.Emit;

namespace  CrmConnector {

  internal class ConnectionSettingsMapper {

    /// <summary>
    /// crmVersion is written to target as crmversion and also decides whether an STS URL must be
    /// resolved. Attributes this method does not set are left in target as they were.
    /// </summary>
    public static void CopyConnectionAttributes(IExecutionContext context, AttributeContainer source, AttributeContainer target, string crmVersion) {
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("user"))) {
        target.SetAttr("user", source.GetAttr("user"));
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("password"))) {
        target.SetAttr("password", source.GetAttr("password"));
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("url"))) {
        target.SetAttr("url", source.GetAttr("url"));
      }
      // The scheme is uppercased, and KERBEROSDELEGATION is sent as PROPRIETARY. For example,
      // "KerberosDelegation" becomes "PROPRIETARY" and "ntlm" becomes "NTLM".
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("AuthScheme"))) {
        string authScheme = source.GetAttr("authscheme").ToUpper();
        if (authScheme.Equals("KERBEROSDELEGATION")) {
          authScheme = "PROPRIETARY";
        }
        target.SetAttr("authscheme", authScheme);
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("organizationname"))) {
        target.SetAttr("organizationname", source.GetAttr("organizationname"));
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("urnaddress"))) {
        target.SetAttr("urnaddress", source.GetAttr("urnaddress"));
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("RecordToFile"))) {
        target.SetAttr("recordtofile", source.GetAttr("RecordToFile"));
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("CaseSensitiveTableNames"))) {
        target.SetAttr("CaseSensitiveTableNames", source.GetAttr("CaseSensitiveTableNames"));
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("devicename"))) {
        target.SetAttr("devicename", source.GetAttr("devicename"));
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("devicepassword"))) {
        target.SetAttr("devicepassword", source.GetAttr("devicepassword"));
      }
      {
        // A callerId input on the context takes precedence over the configured callerid. When both
        // are empty, callerid is not set at all.
        string configuredCaller = source.GetAttr("callerid");
        string inputCaller = context.GetInput("callerId");
        if (!AttributeHelper.IsNullOrEmpty(inputCaller)) {
          target.SetAttr("callerid", inputCaller);
        } else if (!AttributeHelper.IsNullOrEmpty(configuredCaller)) {
          target.SetAttr("callerid", configuredCaller);
        }
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("GetLookUpFields"))) {
        target.SetAttr("getlookupfields", source.GetAttr("getlookupfields"));
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("defaultprecision"))) {
        target.SetAttr("pricingdecimalprecision", source.GetAttr("defaultprecision"));
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("devicecredentiallocation"))) {
        target.SetAttr("devicecredentiallocation", source.GetAttr("devicecredentiallocation"));
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("devicecredentialpassword"))) {
        target.SetAttr("devicecredentialpassword", source.GetAttr("devicecredentialpassword"));
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("pagesize"))) {
        target.SetAttr("pagesize", source.GetAttr("pagesize"));
      }
      if (!AttributeHelper.IsNullOrEmpty(crmVersion)) {
        target.SetAttr("crmversion", crmVersion);
      }
      // A charset of "default", in any letter case, is treated like no charset and is not copied.
      if (!(AttributeHelper.IsNullOrEmpty(source.GetAttr("Charset")) || source.GetAttr("Charset").ToLower().Equals("default"))) {
        target.SetAttr("charset", source.GetAttr("charset"));
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("CRM4.0Services"))) {
        target.SetAttr("usev4services", source.GetAttr("CRM4.0Services"));
      }
      {
        AttributeHelper.CopyCommonAttributes(target, source);
      }
      // STS URL precedence is an explicit stsurl first, then the value cached in _persist_stsurl,
      // then a freshly resolved one for the five listed versions. Any other version gets no
      // stsurl.
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("stsurl"))) {
        target.SetAttr("stsurl", source.GetAttr("stsurl"));
      } else if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("_persist_stsurl"))) {
        target.SetAttr("stsurl", source.GetAttr("_persist_stsurl"));
      } else if (!AttributeHelper.IsNullOrEmpty(crmVersion)) {
        bool needsStsUrl = crmVersion.Equals("CRMOnline") || crmVersion.Equals("CRMOnlineWLID") || crmVersion.Equals("CRMOnlineOffice365") || crmVersion.Equals("CRM2011IFD") || crmVersion.Equals("CRM2013IFD");
        if (needsStsUrl) {
          // The resolver receives target after the settings above have been copied into it, so
          // this step must stay after them. Its result is also written into source as
          // _persist_stsurl, so a later call on the same source takes the cached branch instead of
          // resolving again.
          ConnectionUrlResolver resolver = new ConnectionUrlResolver();
          resolver.Resolve(context, target);
          source.SetAttr("_persist_stsurl", resolver.StsUrl);
          target.SetAttr("stsurl", resolver.StsUrl);
        }
      }
      {
        string settings = source.GetAttr(ConnectionAttributes.SettingsKey);
        if (!AttributeHelper.IsNullOrEmpty(settings)) {
          target.SetAttr(ConnectionAttributes.SettingsKey, settings);
        }
      }
      // The stored user connection reaches the target as connectionid, and httptestfile below
      // reaches it as __httptestfile.
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("_userconnection"))) {
        target.SetAttr("connectionid", source.GetAttr("_userconnection"));
      }
      if (!AttributeHelper.IsNullOrEmpty(source.GetAttr("httptestfile"))) {
        target.SetAttr("__httptestfile", source.GetAttr("httptestfile"));
      }
    }


    public static string PickListValueAttribute = "UseNameForPickListValue";

  }

  /// <summary>
  /// Holder of connection details. Every field starts as an empty string, so a read returns ""
  /// rather than null until it is assigned.
  /// </summary>
  internal sealed class ConnectionFields {

    public string Id = "";
    public string Name = "";
    public string Url = "";
    public string User = "";
    public string Password = "";
    public string Organization = "";
    public string Domain = "";
    public string Device = "";
    public string Token = "";
    public string Ticket = "";
    public string Region = "";
    public string StsUrl = "";
    public string Charset = "";

  }
}
