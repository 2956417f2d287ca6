/*
 * Sets up the base value packet with 26, 1, false and indent 3; lookupTable starts null and is not
 * assigned here.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class TagTwentySixPacket:TypedValuePacket
{
  internal static int[] lookupTable=null;
  public TagTwentySixPacket()
  {
    InitializeWithFlag(26, 1, false);
    indentLevel=3;
  }
}

}
