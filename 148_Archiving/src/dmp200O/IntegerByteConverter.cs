/*
 * Declares a pair of operations converting a long to and from a byte range.
 */
namespace dmp200O {
abstract internal class IntegerByteConverter {
public abstract void ap(long value, byte[] buffer, int offset, int count);
public abstract long CR(byte[] buffer, int offset, int count);
}
}
