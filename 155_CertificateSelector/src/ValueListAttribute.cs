using System;

namespace CertificateSelector {
    /// <summary>
    /// The comma-separated choices of a connection setting, read by the value-list converter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    internal sealed class ValueListAttribute : App.AllowedValuesAttribute {
        public ValueListAttribute(string values) : base(values) {
        }
    }
}
