/*
 * Attach passes this object, as an IChannelHandler, to the host's c and Detach passes null the
 * same way; Write hands the whole data array to d and ignores id and flags.
 */
using System.Security.Cryptography;

#pragma warning disable 1591

namespace QueryRewriting {
  internal class BufferedChannel : StreamBase, IChannelHandler, IChannelListener {
    protected internal override void Attach(ChannelHost host) {
      host.c((IChannelHandler)this);
    }

    protected internal override void Detach(ChannelHost host) {
      host.c((IChannelHandler)null);
    }

    public virtual void Write(int type, long id, int flags, byte[] data) {
      base.d(type, data, 0, data.Length);
    }
  }
}
