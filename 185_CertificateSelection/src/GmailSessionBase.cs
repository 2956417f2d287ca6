/*
 * Passes owner and context straight to ImapProtocolBase and adds no members.
 */
namespace CertificateSelection
{
    internal class GmailSessionBase : ImapProtocolBase
    {
	  public GmailSessionBase(object owner, object context) : base(owner, context)
	  {
	  }
    }
}
