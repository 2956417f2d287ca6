/*
 * Declares three internal channel types that only forward optional settings objects to their HTTP
 * base classes; each parameterless constructor passes null settings.
 */
using System;

namespace GoogleDrive.Metadata {
  internal class RequestChannel : HttpRequestBase {
    public RequestChannel() : this(null) {
    }
    
    public RequestChannel(RequestSettings colexpr) : base(colexpr) {
    }
  }
  
  internal class ResponseChannel : HttpResponseBase {
    public ResponseChannel() : this(null) {
    }
    
    public ResponseChannel(ResponseSettings colexpr) : base(colexpr) {
    }
  }
  
  internal class StreamChannel : HttpStreamBase {
    public StreamChannel() : this(null) {
    }
    public StreamChannel(StreamSettings colexpr) : base(colexpr) {
    }
    /// <summary>
    /// Calls the inherited ClearEmpty with the argument, then ClearTail, in that order.
    /// </summary>
    public void Write(System.String @param) {
      this.ClearEmpty(param);
      this.ClearTail();
    }
  }
}
