using System;

namespace Interop {
    /// <summary>
    /// Marks a connection setting that carries the user's credentials.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    internal sealed class CredentialAttribute : Attribute {
    }
}
