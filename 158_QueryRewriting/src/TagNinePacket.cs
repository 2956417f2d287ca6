/*
 * Only sets up the base value packet with 9, 6, false and indent 3.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagNinePacket:TypedValuePacket
{
  public TagNinePacket()
  {
    InitializeWithFlag(9, 6, false);
    indentLevel=3;
  }
}

}
