/*
 * Orders two strings with String.Compare, ignoring differences in letter case.
 */
using System;
using System.Collections.Generic;

namespace Archiving {
    internal class CaseInsensitiveComparer : IComparer<String> {
        public int Compare(String a, String c) {
            return String.Compare(a, c, true);
        }
    }
}
