/*
 * Mutable record of six public numeric fields, zero after construction.
 */
namespace ruo220N {
using System.Data.Common;


internal class PacketHeader {
    public short r;
    public short d;
    public int E;
    public int H;
    public short Q;
    public byte A;

    public PacketHeader() {
    }
}
}
