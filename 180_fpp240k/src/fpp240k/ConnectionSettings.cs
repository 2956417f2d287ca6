/*
 * Abstract settings holder that keeps option values in typed protected internal fields of bool,
 * string and int type. Subclasses and other code in the assembly read and write these fields
 * directly. Alongside them sits an abstract name-based API for resetting, listing, checking,
 * removing, reading, writing and loading settings, which each concrete subclass implements. Create
 * is the factory entry and returns a new DefaultConnectionSettings.
 */
using System;
using System.Collections.Generic;

namespace fpp240k {
  internal abstract class ConnectionSettings {
    /// <summary>
    /// No initializer or constructor here assigns these fields, so each starts at its CLR default:
    /// false, null or 0.
    /// </summary>
    protected internal bool option01;
    protected internal string option02;
    protected internal bool option03;
    protected internal string option04;
    protected internal string option05;
    protected internal string option06;
    protected internal string option07;
    protected internal string option08;
    protected internal int option09;
    protected internal string option10;
    protected internal bool option11;
    protected internal string option12;
    protected internal string option13;
    protected internal string option14;
    protected internal bool option15;
    protected internal string option16;
    protected internal int option17;
    protected internal string option18;
    protected internal string option19;
    protected internal string option20;
    protected internal bool option21;
    protected internal bool option22;
    protected internal string option23;
    protected internal int option24;
    protected internal string option25;
    protected internal string option26;
    protected internal string option27;
    protected internal string option28;
    protected internal bool option29;
    protected internal bool option30;
    protected internal string option31;
    protected internal string option32;
    protected internal string option33;
    protected internal string option34;
    protected internal string option35;
    protected internal string option36;
    protected internal string option37;
    protected internal string option38;
    protected internal string option39;
    protected internal string option40;
    protected internal int option41;
    protected internal string option42;
    protected internal string option43;
    protected internal string option44;
    protected internal bool option45;
    protected internal bool option46;
    protected internal string option47;
    protected internal bool option48;
    protected internal int option49;
    protected internal int option50;
    protected internal string option51;
    protected internal int option52;
    protected internal string option53;
    protected internal string option54;
    protected internal string option55;
    protected internal string option56;
    protected internal string option57;
    protected internal string option58;
    protected internal string option59;
    protected internal string option60;
    protected internal string option61;
    protected internal string option62;
    protected internal string option63;
    protected internal string option64;
    protected internal string option65;
    protected internal bool option66;
    protected internal string option67;
    protected internal string option68;
    protected internal string option69;
    protected internal bool option70;
    protected internal bool option71;
    protected internal string option72;
    protected internal string option73;
    protected internal string option74;
    protected internal string option75;
    protected internal string option76;
    protected internal string option77;
    protected internal string option78;
    protected internal string option79;
    protected internal string option80;
    protected internal string option81;
    protected internal string option82;
    protected internal string option83;
    protected internal string option84;
    protected internal string option85;
    protected internal string option86;
    protected internal string option87;
    protected internal string option88;
    protected internal string option89;
    protected internal int option90;
    protected internal string option91;
    protected internal bool option92;
    protected internal string option93;
    protected internal bool option94;
    protected internal bool option95;
    protected internal string option96;
    protected internal string option97;
    protected internal string option98;

    public abstract void Reset();
    public abstract bool Contains(string name);
    public abstract List<string> GetNames();
    public abstract bool Remove(string name);
    /// <summary>
    /// TryGetValue follows the Try pattern: it returns success as a bool and hands back the value
    /// as object, while GetValue returns a string.
    /// </summary>
    public abstract bool TryGetValue(string name, out object value);
    /// <summary>
    /// SetValue and Remove both return a bool, so each one reports its outcome to the caller
    /// through its return value.
    /// </summary>
    public abstract bool SetValue(string name, object value);
    public abstract string GetValue(string name);
    public abstract void Load(SettingsSource source);

    /// <summary>
    /// Returns a new DefaultConnectionSettings instance on every call, so no two callers share
    /// settings through this method.
    /// </summary>
    public static ConnectionSettings Create(string connectionString) {
      ConnectionSettings settings = new DefaultConnectionSettings();
      return settings;
    }

    /// <summary>
    /// Ordinal, case-insensitive comparison: "Port" and "PORT" compare equal, and no culture rules
    /// apply. It is protected, so subclasses can reuse it when matching names.
    /// </summary>
    protected StringComparer comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Protected, so only subclasses construct an instance. The comparer field initializer has
    /// already run before this body executes.
    /// </summary>
    protected ConnectionSettings() {
    }
  }
}
