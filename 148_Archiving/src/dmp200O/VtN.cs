/*
 * Implements the converter by forwarding both operations, arguments unchanged, to VMB.Q and VMB.W.
 */
namespace dmp200O {
internal sealed class VtN : IntegerByteConverter {
public override void ap(long value, byte[] buffer, int offset, int count) {
VMB.Q(value, buffer, offset, count);
}

public override long CR(byte[] buffer, int offset, int count) {
long result = VMB.W(buffer, offset, count);
return result;
}
}
}
