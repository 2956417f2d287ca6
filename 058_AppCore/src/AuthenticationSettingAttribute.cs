namespace App.Core {
    using System;

    /// <summary>
    /// Marks a connection setting that takes part in authenticating to the server.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    internal sealed class AuthenticationSettingAttribute : Attribute {
    }
}
