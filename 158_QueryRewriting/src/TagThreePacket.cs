/*
 * Only sets up the base value packet with 3, 6, false and indent 3.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagThreePacket:TypedValuePacket
{
  public TagThreePacket()
  {
    InitializeWithFlag(3, 6, false);
    indentLevel=3;
  }
}

}
