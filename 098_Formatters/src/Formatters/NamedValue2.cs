/*
 * Pairs a name with any object value. The constructor leaves Position at 0 and sets TypeName to
 * String whatever the value's runtime type.
 */
using System;
using EvdeFen.ODBCm;
namespace Formatters {
    internal class NamedValue2 {
        public string Name;
        public object Value;
        public int Position;
        public string TypeName;
        public NamedValue2(string name, object value) {
            Name = name;
            Value = value;
            TypeName = "String";
        }
    }
}
