using System;

namespace cos160I {
    /// <summary>
    /// Marks a connection setting needed to reach the MS Project site.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    internal sealed class ConnectionRequiredAttribute : Attribute {
    }
}
