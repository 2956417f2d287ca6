/*
 * Resolves a connection setting name to the current value of one backing property on
 * ConnectionSettings, as the override of TryGetSetting from ConnectionSettingsBase. The lookup is
 * a single if/else-if chain that compares the requested name against 107 lowercase literals
 * through TextCompare.Compare, one after another, and stops at the first comparison that returns
 * zero. Each literal is tied to one property from the SettingText, SettingFlag or SettingNumber
 * families, and that property's value is passed back through the out parameter as object. The
 * boolean result says whether the name was recognized, not whether the property holds a value.
 */
namespace NetSuiteConnector {
  internal sealed partial class ConnectionSettings : ConnectionSettingsBase {
    /// <summary>
    /// A recognized name gives true plus the property value, and any other name gives false plus
    /// null. For example, "timeout" matches its branch and returns SettingNumber10 with true, while
    /// "foo" fails all 107 comparisons, falls into the final else, and returns null with false.
    /// </summary>
    public override bool TryGetSetting(string name, out object value) {
      // An out parameter must be assigned on every path before the method returns. Setting it to
      // null here covers the unmatched path, which never assigns it again.
      value = null;
      // Starting at true lets each matching branch assign only value. The final else is the one
      // place that sets it to false.
      bool found = true;
      // A zero result from TextCompare.Compare counts as a match. Branches run top to bottom and
      // the chain stops at the first match, so a literal added twice would make the later branch
      // unreachable. A name near the end also costs more comparisons than one near the start.
      if (TextCompare.Compare(name, "accountid") == 0) {
        value = SettingText01;
      } else if (TextCompare.Compare(name, "accountsupportssuiteanalyticsconnect") == 0) {
        value = SettingFlag01;
      } else if (TextCompare.Compare(name, "aggregatecolumnmode") == 0) {
        value = SettingText02;
      } else if (TextCompare.Compare(name, "applicationid") == 0) {
        value = SettingText03;
      } else if (TextCompare.Compare(name, "authkey") == 0) {
        value = SettingText04;
      } else if (TextCompare.Compare(name, "authscheme") == 0) {
        value = SettingText05;
      } else if (TextCompare.Compare(name, "authtoken") == 0) {
        value = SettingText06;
      } else if (TextCompare.Compare(name, "autocache") == 0) {
        value = SettingFlag02;
      } else if (TextCompare.Compare(name, "browsableschemas") == 0) {
        value = SettingText07;
      } else if (TextCompare.Compare(name, "cacheconnection") == 0) {
        value = SettingText08;
      } else if (TextCompare.Compare(name, "cachedriver") == 0) {
        value = SettingText09;
      } else if (TextCompare.Compare(name, "cachelocation") == 0) {
        value = SettingText10;
      } else if (TextCompare.Compare(name, "cachemetadata") == 0) {
        value = SettingFlag03;
      } else if (TextCompare.Compare(name, "cacheprovider") == 0) {
        value = SettingText11;
      } else if (TextCompare.Compare(name, "cachetolerance") == 0) {
        value = SettingNumber01;
      } else if (TextCompare.Compare(name, "callbackurl") == 0) {
        value = SettingText12;
      } else if (TextCompare.Compare(name, "customfieldpermissions") == 0) {
        value = SettingText13;
      } else if (TextCompare.Compare(name, "defaultdomain") == 0) {
        value = SettingText14;
      } else if (TextCompare.Compare(name, "enableforeignkeydetection") == 0) {
        value = SettingFlag04;
      } else if (TextCompare.Compare(name, "firewallpassword") == 0) {
        value = SettingText15;
      } else if (TextCompare.Compare(name, "firewallport") == 0) {
        value = SettingNumber02;
      } else if (TextCompare.Compare(name, "firewallserver") == 0) {
        value = SettingText16;
      } else if (TextCompare.Compare(name, "firewalltype") == 0) {
        value = SettingText17;
      } else if (TextCompare.Compare(name, "firewalluser") == 0) {
        value = SettingText18;
      } else if (TextCompare.Compare(name, "includechildtables") == 0) {
        value = SettingFlag05;
      } else if (TextCompare.Compare(name, "includecustomfieldcolumns") == 0) {
        value = SettingFlag06;
      } else if (TextCompare.Compare(name, "includecustomlisttables") == 0) {
        value = SettingFlag07;
      } else if (TextCompare.Compare(name, "includecustomrecordtables") == 0) {
        value = SettingFlag08;
      } else if (TextCompare.Compare(name, "includedualtable") == 0) {
        value = SettingFlag09;
      } else if (TextCompare.Compare(name, "includelongtextcolumns") == 0) {
        value = SettingFlag10;
      } else if (TextCompare.Compare(name, "includereferencecolumns") == 0) {
        value = SettingText19;
      } else if (TextCompare.Compare(name, "initiateoauth") == 0) {
        value = SettingText20;
      } else if (TextCompare.Compare(name, "jwtscope") == 0) {
        value = SettingText21;
      } else if (TextCompare.Compare(name, "limitkeysize") == 0) {
        value = SettingNumber03;
      } else if (TextCompare.Compare(name, "location") == 0) {
        value = SettingText22;
      } else if (TextCompare.Compare(name, "logfile") == 0) {
        value = SettingText23;
      } else if (TextCompare.Compare(name, "logmodules") == 0) {
        value = SettingText24;
      } else if (TextCompare.Compare(name, "mapbiginttovarchar") == 0) {
        value = SettingFlag11;
      } else if (TextCompare.Compare(name, "maptoint") == 0) {
        value = SettingFlag12;
      } else if (TextCompare.Compare(name, "maptolongvarchar") == 0) {
        value = SettingText25;
      } else if (TextCompare.Compare(name, "maptowvarchar") == 0) {
        value = SettingFlag13;
      } else if (TextCompare.Compare(name, "maximumcolumnsize") == 0) {
        value = SettingNumber04;
      } else if (TextCompare.Compare(name, "maximumconcurrentsessions") == 0) {
        value = SettingNumber05;
      } else if (TextCompare.Compare(name, "maxlogfilecount") == 0) {
        value = SettingNumber06;
      } else if (TextCompare.Compare(name, "maxlogfilesize") == 0) {
        value = SettingText26;
      } else if (TextCompare.Compare(name, "maxrows") == 0) {
        value = SettingNumber07;
      } else if (TextCompare.Compare(name, "netsuitedateformat") == 0) {
        value = SettingText27;
      } else if (TextCompare.Compare(name, "netsuitelongdateformat") == 0) {
        value = SettingText28;
      } else if (TextCompare.Compare(name, "netsuitemetadatafolder") == 0) {
        value = SettingText29;
      } else if (TextCompare.Compare(name, "oauthaccesstoken") == 0) {
        value = SettingText30;
      } else if (TextCompare.Compare(name, "oauthaccesstokensecret") == 0) {
        value = SettingText31;
      } else if (TextCompare.Compare(name, "oauthclientid") == 0) {
        value = SettingText32;
      } else if (TextCompare.Compare(name, "oauthclientsecret") == 0) {
        value = SettingText33;
      } else if (TextCompare.Compare(name, "oauthexpiresin") == 0) {
        value = SettingText34;
      } else if (TextCompare.Compare(name, "oauthjwtcert") == 0) {
        value = SettingText35;
      } else if (TextCompare.Compare(name, "oauthjwtcertpassword") == 0) {
        value = SettingText36;
      } else if (TextCompare.Compare(name, "oauthjwtcertsubject") == 0) {
        value = SettingText37;
      } else if (TextCompare.Compare(name, "oauthjwtcerttype") == 0) {
        value = SettingText38;
      } else if (TextCompare.Compare(name, "oauthjwtencryption") == 0) {
        value = SettingText39;
      } else if (TextCompare.Compare(name, "oauthjwtencryptionkey") == 0) {
        value = SettingText40;
      } else if (TextCompare.Compare(name, "oauthjwtheaders") == 0) {
        value = SettingText41;
      } else if (TextCompare.Compare(name, "oauthjwtissuer") == 0) {
        value = SettingText42;
      } else if (TextCompare.Compare(name, "oauthjwtvaliditytime") == 0) {
        value = SettingNumber08;
      } else if (TextCompare.Compare(name, "oauthrefreshtoken") == 0) {
        value = SettingText43;
      } else if (TextCompare.Compare(name, "oauthsettingslocation") == 0) {
        value = SettingText44;
      } else if (TextCompare.Compare(name, "oauthtokentimestamp") == 0) {
        value = SettingText45;
      } else if (TextCompare.Compare(name, "oauthverifier") == 0) {
        value = SettingText46;
      } else if (TextCompare.Compare(name, "oauthversion") == 0) {
        value = SettingText47;
      } else if (TextCompare.Compare(name, "offline") == 0) {
        value = SettingFlag14;
      } else if (TextCompare.Compare(name, "other") == 0) {
        value = SettingText48;
      } else if (TextCompare.Compare(name, "pagesize") == 0) {
        value = SettingText49;
      } else if (TextCompare.Compare(name, "password") == 0) {
        value = SettingText50;
      } else if (TextCompare.Compare(name, "proxyauthscheme") == 0) {
        value = SettingText51;
      } else if (TextCompare.Compare(name, "proxyautodetect") == 0) {
        value = SettingFlag15;
      } else if (TextCompare.Compare(name, "proxyexceptions") == 0) {
        value = SettingText52;
      } else if (TextCompare.Compare(name, "proxypassword") == 0) {
        value = SettingText53;
      } else if (TextCompare.Compare(name, "proxyport") == 0) {
        // proxyport reads SettingNumber09, while the other proxy keys read SettingFlag15 or
        // properties from SettingText51 to SettingText56. This is the same mix of families seen in
        // the firewall group.
        value = SettingNumber09;
      } else if (TextCompare.Compare(name, "proxyserver") == 0) {
        value = SettingText54;
      } else if (TextCompare.Compare(name, "proxyssltype") == 0) {
        value = SettingText55;
      } else if (TextCompare.Compare(name, "proxyuser") == 0) {
        value = SettingText56;
      } else if (TextCompare.Compare(name, "pseudocolumns") == 0) {
        value = SettingText57;
      } else if (TextCompare.Compare(name, "readonly") == 0) {
        value = SettingFlag16;
      } else if (TextCompare.Compare(name, "reportdoublesasdecimal") == 0) {
        value = SettingFlag17;
      } else if (TextCompare.Compare(name, "requestmemorizedtransactions") == 0) {
        value = SettingFlag18;
      } else if (TextCompare.Compare(name, "roleid") == 0) {
        value = SettingText58;
      } else if (TextCompare.Compare(name, "rowscandepth") == 0) {
        value = SettingText59;
      } else if (TextCompare.Compare(name, "rtk") == 0) {
        value = SettingText60;
      } else if (TextCompare.Compare(name, "schema") == 0) {
        value = SettingText61;
      } else if (TextCompare.Compare(name, "scope") == 0) {
        value = SettingText62;
      } else if (TextCompare.Compare(name, "sslservercert") == 0) {
        value = SettingText63;
      } else if (TextCompare.Compare(name, "suiteqldateformat") == 0) {
        value = SettingText64;
      } else if (TextCompare.Compare(name, "suiteqldatetimeformat") == 0) {
        value = SettingText65;
      } else if (TextCompare.Compare(name, "suiteqldatetimeformula") == 0) {
        value = SettingText66;
      } else if (TextCompare.Compare(name, "tables") == 0) {
        value = SettingText67;
      } else if (TextCompare.Compare(name, "timeout") == 0) {
        value = SettingNumber10;
      } else if (TextCompare.Compare(name, "uppercaseidentifiers") == 0) {
        value = SettingFlag19;
      } else if (TextCompare.Compare(name, "useasyncservices") == 0) {
        value = SettingFlag20;
      } else if (TextCompare.Compare(name, "useinternalnamesforcustomizations") == 0) {
        value = SettingText68;
      } else if (TextCompare.Compare(name, "user") == 0) {
        value = SettingText69;
      } else if (TextCompare.Compare(name, "userdefinedviews") == 0) {
        value = SettingText70;
      } else if (TextCompare.Compare(name, "usertimezoneoffset") == 0) {
        value = SettingText71;
      } else if (TextCompare.Compare(name, "usesimplenames") == 0) {
        value = SettingFlag21;
      } else if (TextCompare.Compare(name, "useupserts") == 0) {
        value = SettingFlag22;
      } else if (TextCompare.Compare(name, "verbosity") == 0) {
        value = SettingText72;
      } else if (TextCompare.Compare(name, "version") == 0) {
        value = SettingText73;
      } else if (TextCompare.Compare(name, "views") == 0) {
        value = SettingText74;
      } else if (TextCompare.Compare(name, "webservicehost") == 0) {
        value = SettingText75;
      } else {
        found = false;
      }
      // A true result can still carry a null value if the matched property holds null. Only the
      // returned flag, not a null check on value, separates an unknown name from a known one that
      // is unset.
      return found;
    }
  }
}
