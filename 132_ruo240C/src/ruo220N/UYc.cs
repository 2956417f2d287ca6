namespace ruo220N {
using System.Data.Common;





using System.Xml.Serialization;


internal class UYc {
    public UYp U;
    public byte[] k;

    public UYc() : this(new UYp()) {
    }

    /// <summary>
    /// Keeps the given UYp reference without copying; the default constructor supplies a fresh one.
    /// </summary>
    public UYc(UYp private_ds) {
        U = private_ds;
    }
}

}
