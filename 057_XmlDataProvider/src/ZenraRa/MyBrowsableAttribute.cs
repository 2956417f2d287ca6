using System;

namespace ZenraRa {
    /// <summary>
    /// Property marker for connection settings shown in the designer.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class MyBrowsableAttribute : Attribute {
        public MyBrowsableAttribute() {
        }
    }
}
