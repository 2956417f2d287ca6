/*
 * Attach passes this object, as an IStreamObserver, to the host's K, and Detach passes null there.
 */
#pragma warning disable 1591

namespace QueryRewriting {
  internal class ChannelWrapper : StreamBase, IStreamObserver {
    protected internal override void Attach(ChannelHost host) {
      host.K((IStreamObserver)this);
    }

    protected internal override void Detach(ChannelHost host) {
      host.K((IStreamObserver)null);
    }
  }
}
