/*
 * Plain holder for a packet's label, kind, size, offset, code, and compressed, encrypted and final
 * flags.
 */
namespace App.Keyed
{
  internal class PacketHeader
  {

    public string Label;
    public byte Kind;
    public int Size;
    public int Offset;
    public int Code;
    public bool IsCompressed;
    public bool IsEncrypted;
    public bool IsFinal;

    public PacketHeader()
    {
    }

  }

}
