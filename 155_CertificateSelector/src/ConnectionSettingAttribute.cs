using System;

namespace CertificateSelector {
    /// <summary>
    /// Marks a connection setting needed to reach the data source.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    internal sealed class ConnectionSettingAttribute : Attribute {
    }
}
