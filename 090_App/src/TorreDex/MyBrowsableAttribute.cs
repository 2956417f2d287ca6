using System;

namespace TorreDex {
    /// <summary>
    /// Property marker carrying one integer, NamedInt, set by name when the attribute is applied.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class MyBrowsableAttribute : Attribute {
        private int namedInt;

        public MyBrowsableAttribute() {
        }

        public int NamedInt {
            set {
                namedInt = value;
            }
            get {
                return namedInt;
            }
        }
    }
}
