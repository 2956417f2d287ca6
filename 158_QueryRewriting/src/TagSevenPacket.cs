/*
 * Only sets up the base value packet with 7, 5, false and indent 3.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagSevenPacket:TypedValuePacket
{
  public TagSevenPacket()
  {
    InitializeWithFlag(7, 5, false);
    indentLevel=3;
  }
}

}
