/*
 * Parses the FlattenArrays setting into FlattenArraysEntry records and looks one up by name; L
 * holds the flag passed in. o returns the first record in list order whose F is "*" or equals the
 * name, so a wildcard placed earlier hides later named records.
 */
using System;

namespace dgp220H {
    internal sealed class lNr {
        public readonly bool L;
        public readonly Xma<FlattenArraysEntry> S;

        public lNr(bool enabled, string flattenArrays) {
            this.L = enabled;

            this.S = new Xma<FlattenArraysEntry>();
            try {
                string[] groups = yh.gV(flattenArrays, ",");
                foreach (string group in groups) {
                    string[] parts = yh.gV(group, "=");
                    FlattenArraysEntry setting = new FlattenArraysEntry();
                    // Pieces ["items","2"] give F=items with D from yh.oV("2", 0), and a single
                    // piece gives F="*". With no pieces, the record keeps F null and D 0 but is
                    // still added.
                    if (1 < parts.Length) {
                        setting.F = parts[0];
                        setting.D = yh.oV(parts[1], 0);
                    }
                    else if (0 < parts.Length) {
                        setting.F = "*";
                        setting.D = yh.oV(parts[0], 0);
                    }

                    S.Add(setting);
                }
            }
            catch (System.Exception ex) {
                // Any exception during parsing is rethrown as what lNg.X returns, naming
                // FlattenArrays.
                throw lNg.X(null,
                    "Invalid Property Setting for {0}, {1}",
                    "FlattenArrays", yh.FM(ex));
            }
        }

        public FlattenArraysEntry o(string name) {
            aPO<FlattenArraysEntry> iterator = S.n();
            while (iterator.MoveNext()) {
                FlattenArraysEntry setting = iterator.get_Current();
                if ("*".Equals(setting.F)) {
                    return setting; //Wildcard group.
                }
                else if (name.Equals(setting.F)) {
                    return setting;
                }
            }

            return null;
        }
    }
}
