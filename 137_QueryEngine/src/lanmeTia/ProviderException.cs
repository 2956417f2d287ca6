/*
 * Subclass of oVX whose three constructors hand codes and messages straight to the base
 * constructors.
 */
using System.Xml.Serialization;
using System.Xml.Serialization.Configuration;
using System.Net.Security;
using System.Net.Cache;
namespace lanmeTia
{
    internal class ProviderException : oVX
    {
        /// <summary>
        /// Passes code 0 to the base.
        /// </summary>
        public ProviderException() : base(0) { }
        public ProviderException(int code, string message) : base(code, message) { }
        public ProviderException(string message) : base(message) { }
    }
}
