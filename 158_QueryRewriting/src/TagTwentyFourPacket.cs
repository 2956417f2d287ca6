/*
 * Only sets up the base value packet with 24, 1, false and indent 3.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagTwentyFourPacket:TypedValuePacket
{
  public TagTwentyFourPacket()
  {
    InitializeWithFlag(24, 1, false);
    indentLevel=3;
  }
}

}
