/*
 * Gives the partial ProviderInstance class, derived from ProviderBase, one shared static instance.
 */
using System.Net.Mail;
using System.Net.Security;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Data.Common;
using System.Xml.Serialization;
using MelmeTro;

namespace ODBCmRest{
internal sealed partial class ProviderInstance:ProviderBase{


/// <summary>
/// Initialized before its first read.
/// </summary>
public static ProviderInstance Instance = new ProviderInstance();
}

}
