/*
 * Only sets up the base value packet with 10, 4, false and indent 3.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagTenPacket:TypedValuePacket
{
  public TagTenPacket()
  {
    InitializeWithFlag(10, 4, false);
    indentLevel=3;
  }
}

}
