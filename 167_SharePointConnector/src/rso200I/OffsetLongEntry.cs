/*
 * Holds a long in a local field while L is null; otherwise it reads and writes it at O plus eight
 * through L, and Advance steps O over twelve-byte records.
 */
using System.Data.SqlTypes;
using System.IO.Compression;
namespace rso200I {
internal sealed class OffsetLongEntry : bRA {
private long detachedValue = 0;

public OffsetLongEntry(bRY buffer, int offset) : base(buffer, offset) {
}

public OffsetLongEntry() : base() {
}

public long GetValue() {
long value;
bool attached = !(this.L == null);
if (!attached) {
value = this.detachedValue;
} else {
value = this.L.P(this.O + 8);
}
return value;
}

public void SetValue(long value) {
bool attached = !(this.L == null);
if (!attached) {
this.detachedValue = value;
} else {
this.L.e(this.O + 8, value);
}
}

public static bRb ToEntry(OffsetLongEntry entry) {
bRb result = new bRb(entry.L, entry.O);
return result;
}

public int Advance(int count) {
// Each count moves twelve bytes, so from O 0 a count of 2 gives 24.
this.O = this.O + count * 12;
int offset = this.O;
return offset;
}
}
}
