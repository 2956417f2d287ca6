/*
 * Converts cell text into JSON value text for a row payload and gathers dotted column names into
 * nested objects. BigQueryColumn.WriteValue chooses a conversion by its date flag first and then
 * by its numeric Type code. It writes the literal null for null input and, in most branches, for
 * empty input. NestedColumnBuilder keeps one ea per root name: Add files each dotted value under
 * its root, AppendTo writes the roots after the row's plain fields, and Reset runs between rows
 * without removing any root key.
 */
using System;
using System.Globalization;
using Interop.QueryBuilder;

namespace dbo220V {
class BigQueryColumn {

public readonly String Name;

public readonly int Type;

public readonly bool ApplyTimeResolution;

public readonly bool ApplyDateResolution;

public BigQueryColumn(String inName, int inType, bool inApplyTimeResolution, bool inApplyDateResolution) {
    Name = inName;
    Type = inType;
    ApplyTimeResolution = inApplyTimeResolution;
    ApplyDateResolution = inApplyDateResolution;
}

public void WriteValue(String inValue, kop tr) {
    if (inValue == null) {
        tr.nC("null");
        return;
    }
    // ApplyDateResolution takes priority over Type, and the value is written through tr.nC as
    // given rather than through Uv.sq like the later branches.
    if (ApplyDateResolution) {
        if (inValue.Equals("")) {
            tr.nC("null");
        }
        else {
            tr.nC(inValue);
        }
        return;
    }
    if (Type == 6) {
        if (inValue.Equals("")) {
            tr.nC("null");
        }
        else {
            string t;
            // With ApplyTimeResolution the parsed value gets a pattern with fractional seconds and
            // offset, and FFFFFF drops trailing zero digits of the fraction.
            if (ApplyTimeResolution) {
                t = lM.X(inValue, false, true).FJ("yyyy-MM-dd'T'HH:mm:ss.FFFFFFzzz");
            }
            else {
                t = lM.X(inValue, false, true).FJ("");
            }
            Uv.sq(t, true, tr);
        }
        return;
    }
    if (Type == 5) {
        if (inValue.Equals("")) {
            tr.nC("null");
        }
        else {
            string t = lM.X(inValue, false, true).FJ("yyyy-MM-dd");
            Uv.sq(t, true, tr);
        }
        return;
    }
    if (Type == 17) {
        if (inValue.Equals("")) {
            tr.nC("null");
        }
        else {
            string t = lM.X(inValue, false, true).FJ("");
            Uv.sq(t, true, tr);
        }
        return;
    }
    if (Type == 3) {
        if (inValue.Equals("")) {
            tr.nC("null");
        }
        else {
            string em = Uv.Cj(inValue, false) ? "true" : "false";
            Uv.sq(em, true, tr);
        }
        return;
    }
    if (Type == 8) {
        if (Uv.QK(inValue)) {
            tr.nC("null");
        } else {
            // The value is parsed with the current culture and written with the invariant one, so
            // "1,5" under a comma-decimal culture comes out as 1.5.
            String normalEm = double.Parse(inValue, System.Globalization.CultureInfo.CurrentCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
            Uv.sq(normalEm ?? "", true, tr);
        }
        return;
    }
    if (Type == 12) {
        if (inValue.Equals("")) {
            tr.nC("null");
        }
        else {
            Uv.sq(inValue ?? "", true, tr);
        }
        return;
    }

    Uv.sq(inValue, true, tr);
}
}

class NestedColumnBuilder {

private kCw<String, ea> objects = new kCw<String, ea>();

private String GetRootName(String name) {
    int dotIndex = name.IndexOf('.');
    if (dotIndex == -1) {
        return null;
    }
    return koq.r(name, 0, dotIndex);
}

/// <summary>
/// Everything after the first dot is appended to /json/ with each remaining dot turned into a
/// slash, so a.b.c is stored at /json/b/c under root a.
/// </summary>
private String GetJsonPath(String name) {
    int dotIndex = name.IndexOf('.');
    String path = "/json/" + koq.w(name, dotIndex + 1).Replace(".", "/");
    return path;
}

public void Reset() {
    foreach (String key in objects.N()) {
        objects.w(key).w();
    }
}

public bool IsNested(String name) {
    return name.Contains(".");
}

public void Add(String name, String value) {
    String root = GetRootName(name);

    if (!objects.ContainsKey(root)) {
        objects.w(root, new ea());
        objects.w(root).l(false);
    }

    objects.w(root).y(GetJsonPath(name), value);
}

/// <summary>
/// first says whether the row has no field written yet; once it is false, every later root is
/// preceded by a comma.
/// </summary>
public void AppendTo(kop sb, bool first) {
    foreach (String key in objects.N()) {
        bool isFirst = first;
        if (!isFirst) {
            sb.nC(",");
        }
        sb.nC("\"").nC(key).nC("\": ");
        sb.nC(objects.w(key).ToString());
        first = false;
    }
}
}
}
