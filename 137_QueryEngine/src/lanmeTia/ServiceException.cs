/*
 * Subclass of oVX whose single constructor forwards a code and message to the base.
 */
using System.Xml.Serialization;
using System.Xml.Serialization.Configuration;
using System.Net.Security;
using System.Net.Cache;
namespace lanmeTia
{
    internal class ServiceException : oVX
    {
        public ServiceException(int code, string message) : base(code, message) { }
    }
}
