/*
 * Only sets up the base value packet with 27, 4, false and indent 3.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagTwentySevenPacket:TypedValuePacket
{
  public TagTwentySevenPacket()
  {
    InitializeWithFlag(27, 4, false);
    indentLevel=3;
  }
}

}
