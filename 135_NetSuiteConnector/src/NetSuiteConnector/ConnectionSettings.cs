/*
 * Puts the connection settings back to fixed defaults. The Reset override overwrites each listed
 * property in turn with a literal. It reads nothing and tests nothing, so the result is the same
 * whatever state the object was in. The `this.` prefix on some lines changes nothing about what is
 * assigned.
 */
namespace NetSuiteConnector {
  internal sealed partial class ConnectionSettings : ConnectionSettingsBase {
    /// <summary>
    /// Empty strings here set a value; they do not clear it to null.
    /// </summary>
    public override void Reset() {
      SettingText01 = "";
      SettingFlag01 = false;
      SettingText02 = "Ignore";
      SettingText03 = "";
      this.SettingText04 = "";
      SettingText05 = "Token";
      SettingText06 = "";
      SettingFlag02 = false;
      SettingText07 = "";
      SettingText08 = "";
      SettingText09 = "";
      // The %APPDATA% token is stored literally, not expanded, so whatever reads this setting has
      // to resolve it.
      SettingText10 = "%APPDATA%\\EvdeFen\\NetSuite Data Provider";
      SettingFlag03 = false;
      SettingText11 = "";
      SettingNumber01 = 600;
      SettingText12 = "";

      this.SettingText13 = "";
      SettingText14 = "";
      SettingFlag04 = false;
      SettingText15 = "";
      SettingNumber02 = 0;
      this.SettingText16 = "";
      SettingText17 = "NONE";
      this.SettingText18 = "";
      SettingFlag05 = false;
      SettingFlag06 = true;
      SettingFlag07 = false;
      SettingFlag08 = true;
      SettingFlag09 = false;
      SettingFlag10 = false;
      SettingText19 = "InternalId, Name";
      SettingText20 = "GETANDREFRESH";
      this.SettingText21 = "";
      SettingNumber03 = 255;
      // This default is a subfolder of the SettingText10 default, but nothing links the two, so
      // editing one default leaves the other alone.
      SettingText22 = "%APPDATA%\\EvdeFen\\NetSuite Data Provider\\Schema";
      this.SettingText23 = "";
      SettingText24 = "";
      SettingFlag11 = false;
      SettingFlag12 = false;
      // This numeric-looking value is stored as text, so readers must parse it.
      SettingText25 = "-1";
      SettingFlag13 = true;
      SettingNumber04 = 16000;
      SettingNumber05 = 0;
      this.SettingNumber06 = -1;
      SettingText26 = "100MB";
      SettingNumber07 = -1;
      // These are .NET custom date patterns: the first gives a two-digit month, day and four-digit
      // year joined by hyphens; the second uses the abbreviated month name.
      SettingText27 = "MM-dd-yyyy";
      SettingText28 = "MMM dd, yyyy";
      SettingText29 = "";
      SettingText30 = "";
      SettingText31 = "";
      SettingText32 = "";
      SettingText33 = "";
      SettingText34 = "";
      SettingText35 = "";
      SettingText36 = "";
      SettingText37 = "*";
      SettingText38 = "USER";
      SettingText39 = "RS256";
      SettingText40 = "";
      SettingText41 = "";
      SettingText42 = "";
      SettingNumber08 = 3600;
      SettingText43 = "";
      // %DSN% is kept as a literal placeholder inside the string.
      SettingText44 = "registry://%DSN%";
      SettingText45 = "";
      SettingText46 = "";
      SettingText47 = "AUTO";
      SettingFlag14 = false;
      SettingText48 = "";
      SettingText49 = "";
      SettingText50 = "";
      SettingText51 = "BASIC";
      SettingFlag15 = true;
      SettingText52 = "";

      SettingText53 = "";
      SettingNumber09 = 80;
      SettingText54 = "";
      this.SettingText55 = "AUTO";
      this.SettingText56 = "";
      SettingText57 = "";
      this.SettingFlag16 = false;
      SettingFlag17 = true;
      SettingFlag18 = false;
      SettingText58 = "";
      // This is text like SettingText25, not one of the SettingNumber properties.
      SettingText59 = "1000";
      SettingText60 = "";
      SettingText61 = "SuiteTalk";
      SettingText62 = "";
      SettingText63 = "";
      this.SettingText64 = "";
      this.SettingText65 = "";
      this.SettingText66 = "";
      SettingText67 = "";
      SettingNumber10 = 300;
      SettingFlag19 = false;
      SettingFlag20 = false;
      this.SettingText68 = "None";
      SettingText69 = "";
      this.SettingText70 = "";
      this.SettingText71 = "";
      this.SettingFlag21 = false;
      SettingFlag22 = false;
      SettingText72 = "1";
      this.SettingText73 = "2022_2";
      SettingText74 = "";
      this.SettingText75 = "";
    }
  }
}
