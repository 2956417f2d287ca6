/*
 * ToString tests bits 1, 2, 4 and 8 of the first body byte and adds one label per set bit; later
 * bytes are ignored. For example, 9 yields the v1 and v2 SEIPD labels.
 */
using System.Security.Cryptography;


namespace QueryRewriting{
internal sealed class FeaturesPacket:TypedValuePacket
{
  public FeaturesPacket()
  {
    InitializeWithFlag(30, 4, false);
    indentLevel=3;
  }
  public override string ToString()
  {
    base.ToString();
    byte[] FBuf=GetBytes();
    if((FBuf!=null) && (FBuf.Length>0))
    {
      M.B("\r\n\t\t\tFeatures:");
      if((FBuf[0]&1)!=0) M.B(" [v1 SEIPD]");
      if((FBuf[0]&2)!=0) M.B(" [Reserved (AEAD Encrypted Data Packet (packet 20) and v5 SKESK)]");
      if((FBuf[0]&4)!=0) M.B(" [Reserved (v5 Public Key and 32 octets fingerprint)]");
      if ((FBuf[0] & 8) != 0) M.B(" [v2 SEIPD]");
    }
    return M.L();
  }
}

}
