/*
 * Base class for the workbook operations, providing the static helpers they share. These check
 * whether the requested file version is supported, build an Skn settings object from context
 * values, and resolve "sheet#range" or named-range references to a sheet. Other helpers map column
 * names to indexes and write a row of values. Most helpers read inputs through context.kc and fall
 * back to a default when the value is empty. The shared static WJc instance dou is used by the
 * Close operation.
 */
using System;
using evdefen.core;
using evdefen.util;
using System.IO;
using System.Globalization;

namespace rxo220u {
/// <summary>
/// Contains functionality that can be shared by the workbook operations.
/// </summary>
	internal class SkS {
  /// <summary>
  /// Extensions accepted when the version is AUTO; compared against the lower-cased file extension.
  /// </summary>
  public static string[] X  = new string[]{".xlsx", ".xlsm"};
  
  /// <summary>
  /// Returns true without further checks when SZn.U accepts the handle or when the file is a
  /// stream. Otherwise version "2007" is accepted outright, while AUTO, the default, accepts only
  /// .xlsx or .xlsm. Any other version is rejected, and a file with no extension throws.
  /// </summary>
  protected static bool m(cef context) {
    string handle = context.kc("handle");
    if (pO.YF(handle) || !SZn.U(handle)) {
      if (!f(context)) {
        string version = m(context, "version", "AUTO");
        string extension = pO.V(context.kc("file"));
        if (pO.YF(extension)) {
          throw Skh.Y("ExcelException", "You must specify an Excel file: Set the URI property to an .xlsx file.", new object[0]);
        }
        bool supported = version.CompareTo("2007") == 0;
        if (!supported && version.CompareTo("AUTO") == 0) {
          supported = extension != null && System.Array.IndexOf(X, extension.ToLower()) > -1;
        }
        return supported;
      } else {
        return true;
      }
    } else {
      return true;
    }
  }
  
  /// <summary>
  /// Stream detection is by the runtime type of the raw file value, not by its text.
  /// </summary>
  protected static bool f(cef context) {
    object file = context.kX("file");
    return file is System.IO.Stream;
  }
  
  /// <summary>
  /// Makes names unique ignoring case by appending the first free counter. For example
  /// ["Id","id","ID"] becomes ["Id","id1","ID2"], because "id" and then "id1" are already taken.
  /// The input array itself is modified and returned.
  /// </summary>
  protected static string[] T(string[] names) {
    SZB<string, string> seen = new SZB<string, string>();
    for (int index = 0; index < names.Length; index++) {
      string name = names[index];
      string key = name.ToLower();
      int suffix = 0;
      while (seen.f(key)) {
        key = name.ToLower() + (suffix = (suffix + 1));
      }
      if (suffix > 0) {
        name = name + suffix;
      }
      names[index] = name;
      seen.h(name.ToLower(), "");
    }
    return names;
  }
  
  /// <summary>
  /// A Stream file value sets r and h and clears the path; any other value becomes the path in x.
  /// CloseFile falls back to true, while overwrite, ignorecalcerror and hascrosssheetreferences
  /// fall back to false. NullValues is split on commas into j.
  /// </summary>
  protected static Skn b(cef context) {
    Skn settings = new Skn();
    ReadHeaderLocations(context, settings);
    ReadTypeDetection(context, settings);
    object file = context.kX("file");
    if (file is System.IO.Stream) {
      settings.r = true;
      settings.x = null;
      settings.h = file;
    } else {
      settings.r = false;
      settings.x = context.kc("file");
      settings.h = null;
    }
    settings.F = context.kc("handle");
    settings.G = pO.QH(context.kc("CloseFile"), true);
    settings.P = m(context, "logfile", "");
    settings.f = pO.QH(context.kc("overwrite"), false);
    settings.w = false;
    settings.dpd = false;
    String emptyValueMode = context.kc("emptyvaluemode");
    // Only the exact modes "readasnull" and "readasempty", compared case-insensitively, switch
    // these flags on; any other text leaves them false.
    if (!pO.YF(emptyValueMode) && emptyValueMode.ToLower().Equals("readasnull")) {
      settings.w = true; // EmptyValueMode
    }
    String nullValueMode = context.kc("nullvaluemode");
    if (!pO.YF(nullValueMode) && nullValueMode.ToLower().Equals("readasempty")) {
      settings.dpd = true; // NullValueMode
    }
    settings.dpe = pO.QH(context.kc("ignorecalcerror"), false);
    settings.k = false;
    if (pO.QH(context.kc("hascrosssheetreferences"), false)) {
      settings.k = true;
    }
    settings.d = GetCulture("Current", System.Globalization.CultureInfo.InvariantCulture);
    settings.dpc = context.kc("Dimension");
    settings.j = pO.bH(context.kc("NullValues"), ',');
    return settings;
  }
  
  /// <summary>
  /// Orientations are set as follows. "top" is vertical with a header and "none" is vertical
  /// without one. "left" is horizontal with a header and "nonevertical" is horizontal without one.
  /// Any other value is vertical without a header. The default_property_key_name entry sets the
  /// workbook-wide t and e, and every other name gets its own entry in l and dpb.
  /// </summary>
  private static void ReadHeaderLocations(cef context, Skn settings) {
    clp<string, string> locations = C(m(context, "headerlocation", "NONE"));
    cuV keys = locations.U();
    settings.t = "vertical";
    settings.e = false;
    settings.l = new clp<string, bool>();
    settings.dpb = new clp<string, string>();
    while (keys.Ft()) {
      string name = pO.Wg((string) keys.FB());
      if (!locations.ContainsKey(name)) {
        continue;
      }
      string location = locations.m(name).ToLower();
      bool hasHeader = false;
      string orientation = "vertical";
      if (location.CompareTo("top") == 0) {
        orientation = "vertical";
        hasHeader = true;
      } else if (location.CompareTo("none") == 0) {
        orientation = "vertical";
        hasHeader = false;
      } else if (location.CompareTo("left") == 0) {
        orientation = "horizontal";
        hasHeader = true;
      } else if (location.CompareTo("nonevertical") == 0) {
        orientation = "horizontal";
        hasHeader = false;
      }
      if (pO.QN("default_property_key_name", name)) {
        settings.t = orientation;
        settings.e = hasHeader;
      } else {
        settings.l.HJ(name, hasHeader);
        settings.dpb.HJ(name, orientation);
      }
    }
  }
  
  /// <summary>
  /// Items come from pO.fj as parallel name and value lists. An item whose value is empty is stored
  /// under default_property_key_name with its name as the value, so it acts as the default setting.
  /// </summary>
  protected static clp<string, string> C(string text) {
    clp<string, string> result = new clp<string, string>();
    if (pO.YF(text)) {
      return result;
    }
    cup names = new cup();
    cup values = new cup();
    pO.fj(text, names, values);
    for (int index = 0; index < names.O(); index++) {
      string name = pO.YO((string) names.C(index));
      string value = (string) values.C(index);
      if (pO.YF(value)) {
        result.HJ("default_property_key_name", name);
      } else {
        result.HJ(name, value);
      }
    }
    return result;
  }
  
  /// <summary>
  /// R encodes the detection scheme: 0 for none, the rowScandepth value for rowscan, and -1 for
  /// columnformat. Empty or unknown schemes also give -1, and so does rowscan when the depth is
  /// missing.
  /// </summary>
  private static void ReadTypeDetection(cef context, Skn settings) {
    settings.R = -1;
    string scheme = m(context, "typedetectionscheme", "");
    if (!pO.YF(scheme)) {
      if (pO.QN(scheme, "none")) {
        settings.R = 0;
      } else if (pO.QN(scheme, "rowscan")) {
        settings.R = pO.Qw(context.kc("rowScandepth"), -1);
      } else if (pO.QN(scheme, "columnformat")) {
        settings.R = -1;
      }
    }
  }
  
  /// <summary>
  /// Opens through SZn.O, loads, resolves the sheet and returns its column list. The workbook is
  /// released in every case, whether or not a handle was given.
  /// </summary>
  protected static cud<SZY> U(cef context, string sheetName) {
    SZh workbook = null;
    try {
      Skn settings = b(context);
      workbook = SZn.O(settings, false);
      workbook.m();
      SZX sheet = S(workbook, sheetName);
      return sheet.p();
    } finally {
      if (workbook != null) {
        workbook.n();
      }
    }
  }
  
  /// <summary>
  /// Aligns ';'-separated names and values with columns, matching each name to the first equal
  /// column. For example, columns [A,B,C] with names "C;A" and values "3;1" give [1,null,3].
  /// Unmatched columns stay null.
  /// </summary>
  protected static string[] l(string[] columns, string names, string values) {
    string[] result = new string[columns.Length];
    if (!pO.YF(names)) {
      string[] nameList = pO.bE(names, ";");
      string[] valueList = pO.bE(values, ";");
      if (nameList == null) {
        return result;
      }
      for (int nameIndex = 0; nameIndex < nameList.Length; nameIndex++) {
        string name = nameList[nameIndex];
        for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++) {
          if (!pO.QN(name, columns[columnIndex])) {
            continue;
          }
          result[columnIndex] = valueList[nameIndex];
          break;
        }
      }
    }
    return result;
  }
  
  /// <summary>
  /// Each name is matched first against the dpf of the sheet's columns; a name with no match is
  /// resolved through sheet.b. A "RowId" name with no matching column is not passed to sheet.b.
  /// </summary>
  protected static int[] p(SZX sheet, string[] names) {
    if (names == null) {
      return new int[0];
    }
    cud<SZY> columns = sheet.p();
    int[] indexes = new int[names.Length];
    bool found = false;
    for (int i = 0; i < names.Length; i++) {
      found = false;
      for (int j = 0; j < columns.w(); j++) {
        SZY column = columns.A(j);
        if (pO.QN(column.dpf, names[i])) {
          indexes[i] = column.J;
          found = true;
          break;
        }
      }
      if (!found && !pO.QN("RowId", names[i])) {
        indexes[i] = sheet.b(names[i]);
      }
    }
    return indexes;
  }
  
  /// <summary>
  /// Up to eight hex digits taken from the hash code of a new GUID.
  /// </summary>
  protected static string b() {
    String id = System.Guid.NewGuid().GetHashCode().ToString("x");
    return id;
  }
  
  /// <summary>
  /// Collects every value stored under name, leaving null where a value is the same reference as
  /// SpJ.Q.
  /// </summary>
  protected static string[] E(cef context, string name) {
    cOA items = context.JQ();
    int count = items.My(name);
    string[] values = new string[count];
    for (int i = 0; i < count; i++) {
      string value = items.ND(name, i);
      if (!object.ReferenceEquals(SpJ.Q, value)) {
        values[i] = items.ND(name, i);
      }
    }
    return values;
  }
  
  /// <summary>
  /// Writes one row, skipping columns whose index is -1. A value starting with '=' is written as a
  /// formula without the '=' when allowFormulas is true. Otherwise the cell type comes from the
  /// matching format code, with 16 (string) as the fallback, e.g. format "2" gives double. No
  /// formats at all means string.
  /// </summary>
  protected void n(Skk writer, int row, int[] columns, string[] values, string[] formats, bool allowFormulas) {
    writer.BB(row);
    for (int j = 0; j < columns.Length; j++) {
      if (columns[j] == -1) {
        continue;
      }
      writer.Bc(columns[j]);
      if (values[j] != null && values[j].StartsWith("=") && allowFormulas) {
        writer.BQ(values[j].Substring(1));
      } else {
        string cellType;
        if (formats != null && formats.Length > j) {
          int format = pO.Qw(formats[j], 16);
          cellType = GetCellTypeName(format);
        } else {
          cellType = "string";
        }
        writer.BP(cellType);
        writer.Bt(values[j]);
      }
    }
  }
  
  /// <summary>
  /// Splits a reference into [sheet, range]. "Data#A1:C5" splits at the first '#'. Otherwise the
  /// name is looked up as a named range, and "Data!$A$1:$C$5" gives sheet "Data", passed through
  /// WJS.l, and range "A1:C5". A name that is neither comes back as the sheet with an empty range.
  /// </summary>
  protected static string[] h(SZh workbook, string name) {
    string sheetName = name;
    string range = "";
    int separator = -1;
    if ((separator = name.IndexOf('#')) > -1) {
      sheetName = cuZ.m(name, 0, separator);
      range = cuZ.l(name, separator + 1);
    } else {
      string namedRange = workbook.n(name);
      if (!pO.YF(namedRange)) {
        separator = namedRange.IndexOf("!");
        if (separator > 0) {
          sheetName = cuZ.m(namedRange, 0, separator);
          sheetName = WJS.l(sheetName);
          range = pO.fM(cuZ.l(namedRange, separator + 1), "$", "");
        }
      }
    }
    string[] parts = new string[2];
    parts[0] = sheetName;
    parts[1] = range;
    return parts;
  }
  
  /// <summary>
  /// The range, when present, is applied to the sheet through p before it is returned.
  /// </summary>
  protected static SZX S(SZh workbook, string name) {
    string[] parts = h(workbook, name);
    string sheetName = parts[0];
    SZX sheet = workbook.K(sheetName);
    if (!pO.YF(parts[1])) {
      sheet.p(parts[1]);
    }
    return sheet;
  }
  
  protected static string m(cef context, string name, string defaultValue) {
    String value = context.kc(name);
    if (pO.YF(value)) {
      value = defaultValue;
    }
    return value;
  }
  
  /// <summary>
  /// An empty name yields the default culture; "invariant" is matched case-insensitively.
  /// </summary>
  private static System.Globalization.CultureInfo GetCulture(string name, System.Globalization.CultureInfo defaultCulture) {
    System.Globalization.CultureInfo culture;
    if (!pO.YF(name)) {
      if (cuZ.U(name, "Current")) {
        culture = System.Globalization.CultureInfo.CurrentCulture;
      } else if (name.ToLowerInvariant().Equals("invariant")) {
        culture = System.Globalization.CultureInfo.InvariantCulture;
      } else {
        culture = System.Globalization.CultureInfo.GetCultureInfo(name);
      }
    } else {
      culture = defaultCulture;
    }
    return culture;
  }
  
  /// <summary>
  /// V and S shift an index by one in either direction; SkB uses S to turn a RowId into a row
  /// index.
  /// </summary>
  protected static int V(int index) {
    int result = index + 1;
    return result;
  }
  
  protected static int S(int index) {
    int result = index - 1;
    return result;
  }
  
  /// <summary>
  /// Maps a format code to a cell type name, e.g. 7 gives double, 3 gives bool and 17 gives
  /// datetime. Code 16 and every unlisted code give string.
  /// </summary>
  private static string GetCellTypeName(int format) {
    switch (format) {
      case 16:
        return "string";
      case 2:
      case 7:
      case 8:
      case 10:
      case 11:
      case 12:
      case 15:
        return "double";
      case 3:
        return "bool";
      case 5:
      case 6:
      case 17:
        return "datetime";
      default:
        return "string";
    }
  }
  
  protected static WJc dou = new WJc();
}
}
