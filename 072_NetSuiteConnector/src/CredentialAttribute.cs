using System;

namespace NetSuiteConnector {
    /// <summary>
    /// Marks a connection setting that carries the user's credentials.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    internal sealed class CredentialAttribute : Attribute {
    }
}
