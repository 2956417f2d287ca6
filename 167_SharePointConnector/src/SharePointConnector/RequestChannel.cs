/*
 * A channel that builds a new detached context, tied to itself, on each CreateContext call.
 */
namespace SharePointConnector {

  internal sealed class RequestChannel : ChannelBase {

    /// <summary>
    /// The base receives null first, then g as given.
    /// </summary>
    public RequestChannel(object g) : 
        base(null, g) {
    }

    protected internal override ChannelContext CreateContext() {
      ChannelContext g = new DetachedContext(false, this);
      return g;
    }
  }
}
