/*
 * Only sets up the base value packet with 6, 1, false and indent 3.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagSixPacket:TypedValuePacket
{
  public TagSixPacket()
  {
    InitializeWithFlag(6, 1, false);
    indentLevel=3;
  }
}

}
