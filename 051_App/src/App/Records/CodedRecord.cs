/*
 * Sealed, internal exception type built from a numeric code and a message, both passed unchanged
 * to the XmppException base constructor.
 */
namespace App.Records
{
 internal sealed class CodedRecord : XmppException
  {
   public CodedRecord( int code, string message ): base( code, message )
   {
   }
  }
}
