/*
 * Only sets up the base value packet with 16, 3, false and indent 3.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagSixteenPacket:TypedValuePacket
{
  public TagSixteenPacket()
  {
    InitializeWithFlag(16, 3, false);
    indentLevel=3;
  }
}

}
