/*
 * Only sets up the base value packet with 25, 5, false and indent 3.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagTwentyFivePacket:TypedValuePacket
{
  public TagTwentyFivePacket()
  {
    InitializeWithFlag(25, 5, false);
    indentLevel=3;
  }
}

}
