/*
 * Holds a name with its group, prefix and alias, builds a prefixed path from them, and tests a
 * given value against the alias, the name and that path.
 */
using System;
using System.Data.Common;

namespace dds230x {
    sealed class NamedEntry {
        public string Name;
        public string Group;
        public string Prefix;
        public string Alias;

        public NamedEntry() {
            Name = "";
            Group = "";
            Prefix = "";
            Alias = "";
        }

        public NamedEntry(string name) {
            Name = name;
            Group = "";
            Prefix = "";
            Alias = name;
        }

        public NamedEntry(string group, string name, string prefix, string alias) {
            Name = name;
            Group = group;
            Prefix = prefix;
            Alias = alias;
        }

        public string GetFullPath(){
            string path=Name;
            // A slash goes between prefix and name only when the prefix is non-empty and lacks a
            // trailing one: prefix "a" with name "b" gives "a/b", and so does prefix "a/".
            if(!(Prefix.Length <= 0 || Prefix.EndsWith("/"))){ path = "/" + path;}
            path = Prefix + path;
            return path;
        }

        public bool Matches(string value){
            return hhD.i(Alias,value) || hhD.i(Name, value) || hhD.i(value, GetFullPath());
        }
    }
}
