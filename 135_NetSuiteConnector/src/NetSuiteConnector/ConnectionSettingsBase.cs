/*
 * Holds a connector's connection settings as numbered text, flag and number fields, and declares
 * the abstract operations that read and write them. A subclass stores values straight into these
 * fields, since they are protected internal, and answers lookups by setting name through the
 * abstract members. Name matching goes through a case-insensitive ordinal comparer. New instances
 * come from the static Create factory, which always builds a ConnectionSettings object. Until
 * something writes to them, strings are null, flags are false and numbers are zero.
 */
using System;
using System.Collections.Generic;

namespace NetSuiteConnector {
  abstract class ConnectionSettingsBase {
    /// <summary>
    /// Case-insensitive ordinal comparison, so setting names that differ only in letter case are
    /// treated as the same name.
    /// </summary>
    protected StringComparer NameComparer = StringComparer.OrdinalIgnoreCase;
    /// <summary>
    /// Returns whatever NameComparer holds at the time of the call, so replacing NameComparer also
    /// changes what TextCompare returns.
    /// </summary>
    protected StringComparer TextCompare { get { return NameComparer; } }
    
    /// <summary>
    /// The numbered fields carry no meaning in this class; only the subclass that fills them
    /// decides which setting each one holds, so renumbering or reordering them means changing that
    /// subclass as well.
    /// </summary>
    protected internal string SettingText01;
    protected internal bool SettingFlag01;
    protected internal string SettingText02;
    protected internal string SettingText03;
    protected internal string SettingText04;
    protected internal string SettingText05;
    protected internal string SettingText06;
    protected internal bool SettingFlag02;
    protected internal string SettingText07;
    protected internal string SettingText08;
    protected internal string SettingText09;
    protected internal string SettingText10;
    protected internal bool SettingFlag03;
    protected internal string SettingText11;
    protected internal int SettingNumber01;
    protected internal string SettingText12;
    protected internal string SettingText13;
    protected internal string SettingText14;
    protected internal bool SettingFlag04;
    protected internal string SettingText15;
    protected internal int SettingNumber02;
    protected internal string SettingText16;
    protected internal string SettingText17;
    protected internal string SettingText18;
    protected internal bool SettingFlag05;
    protected internal bool SettingFlag06;
    protected internal bool SettingFlag07;
    protected internal bool SettingFlag08;
    protected internal bool SettingFlag09;
    protected internal bool SettingFlag10;
    protected internal string SettingText19;
    protected internal string SettingText20;
    protected internal string SettingText21;
    protected internal int SettingNumber03;
    protected internal string SettingText22;
    protected internal string SettingText23;
    protected internal string SettingText24;
    protected internal bool SettingFlag11;
    protected internal bool SettingFlag12;
    protected internal string SettingText25;
    protected internal bool SettingFlag13;
    protected internal int SettingNumber04;
    protected internal int SettingNumber05;
    protected internal int SettingNumber06;
    protected internal string SettingText26;
    protected internal int SettingNumber07;
    protected internal string SettingText27;
    protected internal string SettingText28;
    protected internal string SettingText29;
    protected internal string SettingText30;
    protected internal string SettingText31;
    protected internal string SettingText32;
    protected internal string SettingText33;
    protected internal string SettingText34;
    protected internal string SettingText35;
    protected internal string SettingText36;
    protected internal string SettingText37;
    protected internal string SettingText38;
    protected internal string SettingText39;
    protected internal string SettingText40;
    protected internal string SettingText41;
    protected internal string SettingText42;
    protected internal int SettingNumber08;
    protected internal string SettingText43;
    protected internal string SettingText44;
    protected internal string SettingText45;
    protected internal string SettingText46;
    protected internal string SettingText47;
    protected internal bool SettingFlag14;
    protected internal string SettingText48;
    protected internal string SettingText49;
    protected internal string SettingText50;
    protected internal string SettingText51;
    protected internal bool SettingFlag15;
    protected internal string SettingText52;
    protected internal string SettingText53;
    protected internal int SettingNumber09;
    protected internal string SettingText54;
    protected internal string SettingText55;
    protected internal string SettingText56;
    protected internal string SettingText57;
    protected internal bool SettingFlag16;
    protected internal bool SettingFlag17;
    protected internal bool SettingFlag18;
    protected internal string SettingText58;
    protected internal string SettingText59;
    protected internal string SettingText60;
    protected internal string SettingText61;
    protected internal string SettingText62;
    protected internal string SettingText63;
    protected internal string SettingText64;
    protected internal string SettingText65;
    protected internal string SettingText66;
    protected internal string SettingText67;
    protected internal int SettingNumber10;
    protected internal bool SettingFlag19;
    protected internal bool SettingFlag20;
    protected internal string SettingText68;
    protected internal string SettingText69;
    protected internal string SettingText70;
    protected internal string SettingText71;
    protected internal bool SettingFlag21;
    protected internal bool SettingFlag22;
    protected internal string SettingText72;
    protected internal string SettingText73;
    protected internal string SettingText74;
    protected internal string SettingText75;

    /// <summary>
    /// Expected to put every field back to its starting state before settings are applied again.
    /// </summary>
    public abstract void Reset();
    /// <summary>
    /// HasSetting and IsSettingDefined take a setting name that is matched with the
    /// case-insensitive comparer above.
    /// </summary>
    public abstract bool HasSetting(string option);
    public abstract List<string> ListSettingNames();
    public abstract bool IsSettingDefined(string option);
    /// <summary>
    /// Follows the Try pattern: false when the name is not known, with the value returned through
    /// the out parameter.
    /// </summary>
    public abstract bool TryGetSetting(string option, out object value);
    /// <summary>
    /// Returns a bool so the caller can tell whether the name was accepted, instead of an exception
    /// being thrown.
    /// </summary>
    public abstract bool SetSetting(string option, object value);
    public abstract string GetSettingText(string format);
    /// <summary>
    /// Copies the values from a parsed connection string into the fields.
    /// </summary>
    public abstract void ApplyRequest(ConnectionStringDictionary collection);

    /// <summary>
    /// The argument does not affect the result; every call returns a new ConnectionSettings.
    /// </summary>
    public static ConnectionSettingsBase Create(string n) {
      ConnectionSettingsBase provider = new ConnectionSettings();
      return provider;
    }
  }
}
