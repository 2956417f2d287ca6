/*
 * Holds a snapshot of named values from a kdZ, stored under the key bigquery_retry in the object
 * returned by MF.wi, so Restore can write them back later. SaveValues stores each of a name's
 * values as name#1, name#2 and so on, and level is simply kept for GetLevel.
 */
using System;
using Interop.QueryBuilder;

namespace dbo220V {
class RetryContext : MU {

private readonly int level;

private kCw<String, String> values;

public RetryContext(int inLevel) {
    level = inLevel;
    values = new kCw<String, String>();
}

public static RetryContext Load(kqR inS) {
    object stored = MF.wi(inS).Wg("bigquery_retry");
    return (RetryContext) stored;
}

public static void Remove(kqR inS) {
    MF.wi(inS).Wm("bigquery_retry");
}

public void Store(kqR inS) {
    MF.wi(inS).YJ("bigquery_retry", this);
}

public void SaveValue(kdZ inMd, String name) {
    values.w(name, inMd.nB(name));
}

public void SaveValues(kdZ inMd, String name) {
    int count = inMd.nY(name);
    for (int i = 0; i < count; i++) {
        String key = name + "#" + (i + 1);
        values.w(key, inMd.RQ(name, i));
    }
}

public int GetLevel() {
    return level;
}

public void Restore(kdZ inMd) {
    kol keys = Uv.RK<String, String>(values);
    while (keys.gX()) {
        String key = (String) keys.gT();
        inMd.RV(key, values.w(key));
    }
}

public void uQ() {
}
}
}
