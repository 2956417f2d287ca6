/*
 * Static lookups for connection options: a case-insensitive check against three known option
 * names, and a separator list built on first use that holds only "=".
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using App.Identity;
using System.Data.SqlTypes;
using EvdeFen.ODBC.Remoting;

namespace App.Identity {
    internal sealed class OptionHelper {
        public static bool IsEnabled = true;
        private static String[] separators;
        private static volatile Dictionary<string, bool> knownOptions;

        public static bool IsKnownOption(String option) {
            bool known;
            // The set is filled before it is stored in the volatile field, so readers never see it
            // half built; simultaneous first calls may each build one, and all of them hold the
            // same content.
            if (knownOptions == null) { Dictionary<string, bool> set = new Dictionary<string, bool>(); set.Add("oauth", true); set.Add("transactions", true); set.Add("limit", true); knownOptions = set; }
            // Lowercasing lets "OAuth" and "LIMIT" match; a null option throws here.
            known = knownOptions.ContainsKey(option.ToLower());
            return known;
        }

        public static String[] GetSeparators() {
            List<string> list; String[] result;
            if (separators == null) { list = new List<string>(); list.Add("="); separators = list.ToArray(); }
            result = separators;
            return result;
        }
    }
}
