/*
 * Only sets up the base value packet with 4, 5, false and indent 3.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagFourPacket:TypedValuePacket
{
  public TagFourPacket()
  {
    InitializeWithFlag(4, 5, false);
    indentLevel=3;
  }
}

}
