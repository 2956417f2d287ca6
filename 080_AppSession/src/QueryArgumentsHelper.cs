/*
 * Copies the named arguments from one ConnectionInfo to another, skips empty values and writes
 * "limit" as "MaxOutputItems".
 */
using System;
namespace App.Session {
    class QueryArgumentsHelper {
        public static void CopyArguments(ConnectionInfo source, ConnectionInfo target, String[] names) {
            foreach (String name in names) {
                // The name is matched case-insensitively, so "LIMIT" or "Limit" both read the
                // source's "Limit" key rather than the name as given.
                if (global::StringUtil.EqualsIgnoreCase(name, "limit")) {
                    if (!StringUtil.IsNullOrEmpty(source.GetValue("Limit"))) {
                        target.SetValue("MaxOutputItems", StringUtil.DefaultIfEmpty(source.GetValue("Limit"), ""));
                    }
                } else {
                    String value = source.GetValue(name);
                    if (!StringUtil.IsNullOrEmpty(value)) {
                        target.SetValue(name, value);
                    }
                }
            }
        }
    }
}
