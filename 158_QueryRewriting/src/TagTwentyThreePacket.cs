/*
 * Only sets up the base value packet with 23, 4, false and indent 3.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagTwentyThreePacket:TypedValuePacket
{
  public TagTwentyThreePacket()
  {
    InitializeWithFlag(23, 4, false);
    indentLevel=3;
  }
}

}
