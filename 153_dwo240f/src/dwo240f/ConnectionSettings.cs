/*
 * Declares the abstract shape of a connection settings object. It has 180 numbered fields of
 * string, bool or int type, which hold the values. It also has a case-insensitive name comparer
 * and abstract members for resetting, listing, checking, reading, writing and resolving settings
 * and for applying them to a JAC command. The Create factory ignores its name argument and returns
 * a new gZ instance on every call. Callers go through this contract and do not depend on the
 * concrete type.
 */
using System;
using System.Collections.Generic;

namespace dwo240f {

  internal abstract class ConnectionSettings {
    /// <summary>
    /// Uses ordinal case-insensitive comparison, so names that differ only in letter case compare
    /// as equal wherever derived classes use this comparer.
    /// </summary>
    protected System.StringComparer comparer = System.StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// The fields are protected internal, so derived classes and any code in the assembly can read
    /// or write them directly, bypassing TrySetValue. Until assigned, strings are null, bools are
    /// false and ints are 0.
    /// </summary>
    protected internal string Setting1;
    protected internal string Setting2;
    protected internal string Setting3;
    protected internal string Setting4;
    protected internal string Setting5;
    protected internal string Setting6;
    protected internal bool Setting7;
    protected internal string Setting8;
    protected internal string Setting9;
    protected internal string Setting10;
    protected internal string Setting11;
    protected internal string Setting12;
    protected internal string Setting13;
    protected internal string Setting14;
    protected internal string Setting15;
    protected internal string Setting16;
    protected internal string Setting17;
    protected internal string Setting18;
    protected internal string Setting19;
    protected internal string Setting20;
    protected internal string Setting21;
    protected internal string Setting22;
    protected internal bool Setting23;
    /// <summary>
    /// A default of 0 here looks the same as an explicit 0 when the field is read directly.
    /// </summary>
    protected internal int Setting24;
    protected internal string Setting25;
    protected internal string Setting26;
    protected internal string Setting27;
    protected internal string Setting28;
    protected internal bool Setting29;
    protected internal string Setting30;
    protected internal int Setting31;
    protected internal string Setting32;
    protected internal string Setting33;
    protected internal string Setting34;
    protected internal string Setting35;
    protected internal string Setting36;
    protected internal string Setting37;
    protected internal string Setting38;
    protected internal string Setting39;
    protected internal string Setting40;
    protected internal string Setting41;
    protected internal string Setting42;
    protected internal bool Setting43;
    protected internal string Setting44;
    protected internal string Setting45;
    protected internal int Setting46;
    protected internal string Setting47;
    protected internal string Setting48;
    protected internal string Setting49;
    protected internal string Setting50;
    protected internal bool Setting51;
    protected internal string Setting52;
    protected internal string Setting53;
    protected internal string Setting54;
    protected internal string Setting55;
    protected internal string Setting56;
    protected internal bool Setting57;
    protected internal bool Setting58;
    protected internal bool Setting59;
    protected internal string Setting60;
    protected internal bool Setting61;
    protected internal string Setting62;
    protected internal string Setting63;
    protected internal string Setting64;
    protected internal string Setting65;
    protected internal string Setting66;
    protected internal string Setting67;
    protected internal string Setting68;
    protected internal string Setting69;
    protected internal string Setting70;
    protected internal string Setting71;
    protected internal int Setting72;
    protected internal string Setting73;
    protected internal string Setting74;
    protected internal string Setting75;
    protected internal bool Setting76;
    protected internal bool Setting77;
    protected internal string Setting78;
    protected internal bool Setting79;
    protected internal int Setting80;
    protected internal int Setting81;
    protected internal string Setting82;
    protected internal int Setting83;
    protected internal string Setting84;
    protected internal string Setting85;
    protected internal string Setting86;
    protected internal string Setting87;
    protected internal string Setting88;
    protected internal string Setting89;
    protected internal string Setting90;
    protected internal string Setting91;
    protected internal string Setting92;
    protected internal string Setting93;
    protected internal string Setting94;
    protected internal bool Setting95;
    protected internal string Setting96;
    protected internal string Setting97;
    protected internal string Setting98;
    protected internal string Setting99;
    protected internal string Setting100;
    protected internal string Setting101;
    protected internal string Setting102;
    protected internal string Setting103;
    protected internal string Setting104;
    protected internal string Setting105;
    protected internal string Setting106;
    protected internal string Setting107;
    protected internal int Setting108;
    protected internal string Setting109;
    protected internal string Setting110;
    protected internal string Setting111;
    protected internal string Setting112;
    protected internal string Setting113;
    protected internal string Setting114;
    protected internal string Setting115;
    protected internal string Setting116;
    protected internal string Setting117;
    protected internal bool Setting118;
    protected internal string Setting119;
    protected internal string Setting120;
    protected internal int Setting121;
    protected internal string Setting122;
    protected internal string Setting123;
    protected internal string Setting124;
    protected internal string Setting125;
    protected internal bool Setting126;
    protected internal string Setting127;
    protected internal string Setting128;
    protected internal int Setting129;
    protected internal string Setting130;
    protected internal string Setting131;
    protected internal string Setting132;
    protected internal string Setting133;
    protected internal string Setting134;
    protected internal bool Setting135;
    protected internal string Setting136;
    protected internal string Setting137;
    protected internal string Setting138;
    protected internal string Setting139;
    protected internal string Setting140;
    protected internal string Setting141;
    protected internal string Setting142;
    protected internal string Setting143;
    protected internal string Setting144;
    protected internal bool Setting145;
    protected internal string Setting146;
    protected internal string Setting147;
    protected internal string Setting148;
    protected internal string Setting149;
    protected internal string Setting150;
    protected internal string Setting151;
    protected internal string Setting152;
    protected internal string Setting153;
    protected internal string Setting154;
    protected internal string Setting155;
    protected internal string Setting156;
    protected internal string Setting157;
    protected internal string Setting158;
    protected internal string Setting159;
    protected internal string Setting160;
    protected internal string Setting161;
    protected internal string Setting162;
    protected internal string Setting163;
    protected internal string Setting164;
    protected internal string Setting165;
    protected internal string Setting166;
    protected internal string Setting167;
    protected internal int Setting168;
    protected internal string Setting169;
    protected internal bool Setting170;
    protected internal string Setting171;
    protected internal string Setting172;
    protected internal bool Setting173;
    protected internal string Setting174;
    protected internal string Setting175;
    protected internal bool Setting176;
    protected internal string Setting177;
    protected internal string Setting178;
    protected internal string Setting179;
    protected internal string Setting180;

    /// <summary>
    /// The derived class decides which fields Reset returns to their starting values.
    /// </summary>
    public abstract void Reset();

    /// <summary>
    /// Takes a setting name; derived classes define how the name is matched.
    /// </summary>
    public abstract bool Contains(string name);

    public abstract List<string> GetNames();

    /// <summary>
    /// Separates a setting that was given from one still at its field default, which the raw fields
    /// alone cannot show.
    /// </summary>
    public abstract bool IsSet(string prop);

    /// <summary>
    /// Returns whether the name was handled and passes the value out as object, so callers must
    /// convert it to the field's string, bool or int type.
    /// </summary>
    public abstract bool TryGetValue(string prop, out object val);

    /// <summary>
    /// Returns false rather than throwing when the derived class rejects the name or value.
    /// </summary>
    public abstract bool TrySetValue(string prop, object val);

    public abstract string Resolve(string param);

    /// <summary>
    /// Passes the current settings to a JAC command; derived classes choose which ones.
    /// </summary>
    public abstract void Apply(JAC cmd);

    /// <summary>
    /// The name argument is not read. No instance is cached, so each call returns a separate gZ
    /// with its own state.
    /// </summary>
    public static ConnectionSettings Create(string name) {
    	ConnectionSettings res = new gZ();
      return res;
    }
  }
}
