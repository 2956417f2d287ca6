using System;

namespace cos160I {
    /// <summary>
    /// The comma-separated choices of a connection setting, read by the value-list converter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    internal sealed class AllowedValuesAttribute : App.AllowedValuesAttribute {
        public AllowedValuesAttribute(string values) : base(values) {
        }
    }
}
