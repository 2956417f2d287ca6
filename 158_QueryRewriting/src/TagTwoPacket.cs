/*
 * Only sets up the base value packet with 2, 2, false and indent 3.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagTwoPacket:TypedValuePacket
{
  public TagTwoPacket()
  {
    InitializeWithFlag(2, 2, false);
    indentLevel=3;
  }
}

}
