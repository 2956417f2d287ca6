/*
 * A VtV subclass that can be built from a byte array range.
 */
using dmp200O;

namespace dmp200O {
internal sealed class Vth : VtV {
internal Vth() {
}

internal Vth(byte[] data, int offset, int count) : this() {
X(data, offset, count);
}

internal Vth(byte[] data) : this(data, 0, data.Length) {
}

/// <summary>
/// Each call returns a new Vte converter.
/// </summary>
protected internal override IntegerByteConverter uw() {
IntegerByteConverter codec = new Vte();
return codec;
}
}
}
