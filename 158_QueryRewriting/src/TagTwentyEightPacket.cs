/*
 * Only sets up the base value packet with 28, 1, false and indent 3.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagTwentyEightPacket:TypedValuePacket
{
  public TagTwentyEightPacket()
  {
    InitializeWithFlag(28, 1, false);
    indentLevel=3;
  }
}

}
