/*
 * Implements the converter by forwarding both operations, arguments unchanged, to VMB.B and VMB.U.
 */
namespace dmp200O {
internal sealed class Vte : IntegerByteConverter {
public override void ap(long value, byte[] buffer, int offset, int count) {
VMB.B(value, buffer, offset, count);
}

public override long CR(byte[] buffer, int offset, int count) {
long result = VMB.U(buffer, offset, count);
return result;
}
}
}
