using System;

namespace App.Records {
    /// <summary>
    /// Marks a connection setting needed to reach the SAP system.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    internal sealed class ConnectionRequiredAttribute : Attribute {
    }
}
