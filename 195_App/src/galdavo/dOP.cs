/*
 * Builds schema-loading settings from the connection's properties, runs a dOW loader over them,
 * and wraps the outcome in a dOx.
 */
using System;
using System.Dynamic;
using CTable = System.Collections.Hashtable;

using galdavo;

namespace galdavo {
class dOP : bdr {

    /// <summary>
    /// A Dataverse parsing error leaves deg null, and loader failures are ignored, so the result
    /// depends only on what loader.c() holds afterwards. When blE.f matches the query's w(), a
    /// Loaded result with the single kind bzr.a comes back regardless. Otherwise the result is
    /// Loaded with the loaded tables, or Empty when the list is null or holds none.
    /// </summary>
    protected internal override bdl xr(brV query) {
        dOl settings = new dOl();
        settings.N = false;
        settings.F = (lI)this.xn();
        settings.w = query;
        settings.c = settings.F.vn("CouchbaseService");
        try {
            settings.deg = dOu.mR(settings.F.vn("Dataverse"));
        } catch (Exception) {
            settings.deg = null;
        }

        settings.X = settings.F.vn("PeriodsSeparator");
        settings.g = settings.F.vn("ChildSeparator");
        settings.S = settings.F.vn("FlavorSeparator");
        settings.B = settings.F.vn("DataverseSeparator");
        settings.M = xF.NW(settings.F.vn("FlexibleSchemas"), false);
        settings.l = xF.NW(settings.F.vn("NewChildJoinsMode"), false);
        settings.r = xF.NW(settings.F.vn(dOu.Yb), false);
        settings.h = false;
        settings.Y = false;
        settings.a = false;
        settings.j = false;
        settings.b = true;
        settings.i = true;
        settings.D = false;
        settings.O = false;
        dOW loader = new dOW();
        try {
            loader.M(settings, 1, 0);
        } catch (Exception) {}
        if(blE.f(query.w())) {
            bOy<object> kinds = new bOy<object>();
            kinds.Add(bzr.a);
            return new dOx(bzz.Loaded, kinds);
        }
        bOy<object> tables = loader.c();
        if(tables != null && tables.ty() > 0) {
            return new dOx(bzz.Loaded, tables);
        } else {
            return new dOx(bzz.Empty, null);
        }
    }
}
}
