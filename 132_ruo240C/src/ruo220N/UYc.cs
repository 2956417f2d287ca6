namespace ruo220N {
using System.Data.Common;





using System.Xml.Serialization;


internal class UYc {
    public PacketHeader U;
    public byte[] k;

    public UYc() : this(new PacketHeader()) {
    }

    /// <summary>
    /// Keeps the given PacketHeader reference without copying; the default constructor supplies a fresh one.
    /// </summary>
    public UYc(PacketHeader private_ds) {
        U = private_ds;
    }
}

}
