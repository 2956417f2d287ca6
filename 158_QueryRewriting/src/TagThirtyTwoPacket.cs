/*
 * Only sets up the base value packet with 32, 4, false and indent 3.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagThirtyTwoPacket:TypedValuePacket
{
  public TagThirtyTwoPacket()
  {
    InitializeWithFlag(32, 4, false);
    indentLevel=3;
  }
}

}
