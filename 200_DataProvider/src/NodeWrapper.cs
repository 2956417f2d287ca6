/*
 * Makes the MIME document create each next part as a new TransportEndpoint that receives this
 * document.
 */
using System.Data.SqlClient;
using System.Net.Sockets;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;

namespace DataProvider
{
  internal sealed class NodeWrapper : MimeDocument
  {

    /// <summary>
    /// The base constructor gets null as its first argument and the caller's object as its second.
    /// </summary>
    public NodeWrapper (object aa) : base (null, aa)
    {
    }

    protected internal override MimePart CreateNextPart ()
    {
      // Each call builds a fresh part, passing false and this document.
      MimePart aa = new TransportEndpoint (false, this);
      return aa;
    }
  }
}
