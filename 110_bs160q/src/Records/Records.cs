/*
 * Defines a named value record and two classes with no members.
 */
using System;

namespace Records {
    class NamedValue {
        public String Name;
        public Object Value;
        public int Ordinal;
        public String TypeName;

        public NamedValue(String name, Object value) {
            Name = name;
            Value = value;
            // Set to "String" for any value; Ordinal stays zero.
            this.TypeName = "String";
        }
    }

    class Blank {
    }

    class Sentinel {
    }
}
