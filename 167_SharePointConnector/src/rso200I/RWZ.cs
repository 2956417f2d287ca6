namespace rso200I {
  internal sealed class RWZ : RYh {
    private RYh inner;
    private long remaining;
    /// <summary>
    /// Holds a deferred skip failure, which rW throws on every call.
    /// </summary>
    private System.IO.IOException pendingError = null;
    private bool closeInner = true;

    internal RWZ(RYh source, long skip, long length, bool closeSource) {
      inner = source;
      try {
        // A short skip also counts as a failure, and it is stored rather than thrown here.
        if (source.aT(skip) != skip) {
          pendingError = new System.IO.IOException();
        }
      } catch (System.IO.IOException ex) {
        pendingError = ex;
      }
      // -1 means unlimited; otherwise rW stops after this many bytes.
      remaining = length;
      closeInner = closeSource;
    }

    public override int mn(byte[] buffer, int offset, int count) {
      // Clamp to the buffer: offset 8, count 10, length 12 reads at most 4.
      if (offset + count > buffer.Length) {
        count = buffer.Length - offset;
      }
      int read;
      for (read = 0; read < count; ++read) {
        int value = rW();
        // End of data ends the loop, so fewer bytes than count may be returned.
        if (value == -1) {
          break;
        }
        buffer[offset++] = (byte)value;
      }
      return read;
    }

    public override int rW() {
      if (pendingError != null) {
        throw pendingError;
      } else if (remaining == -1L) {
        return inner.rW();
      } else if (remaining > 0L) {
        --remaining;
        return inner.rW();
      } else {
        return -1;
      }
    }
    public override void rn() {
      if (closeInner) {
        inner.rn();
      }
    }
  }
}
