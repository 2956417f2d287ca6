/*
 * Holds a byte payload and a header collection loaded from FtpCommand items, and tracks whether
 * both are present. Either setter first drops any request context together with content, headers
 * and content type. It then stores its own part and recomputes hasContent.
 */
namespace DataProvider {
  internal sealed class ResponseBuffer {
    public ResponseBuffer() {
    }
    private void ClearRequestContext() {
      this.requestContext = null;
      this.content = null;
      this.headers.Clear();
      this.hasContent = false;
      this.contentType = "";
    }
    private void ThrowMissingRequestContext() {
      throw new ArchiveException(4002, "Cannot obtain HTTP request context");
    }
    /// <summary>
    /// A missing payload yields ByteConstants.DefaultKey when no request context is held, and error
    /// 4002 when one is.
    /// </summary>
    public byte[] GetContent() {
      byte[] result;
      if (this.content == null) {
        if (this.requestContext == null) {
          result = ByteConstants.DefaultKey;
          return result;
        }
        this.ThrowMissingRequestContext();
      }
      result = this.content;
      return result;
    }
    public HeaderCollection GetSegments() {
      HeaderCollection result = this.headers;
      return result;
    }
    /// <summary>
    /// A null or empty array is stored as null; hasContent needs a non-empty payload and at least
    /// one header key.
    /// </summary>
    public void SetContent(byte[] data) {
      if (this.requestContext != null) {
        this.ClearRequestContext();
      }
      if (data != null && data.Length != 0) {
        this.content = data;
      } else {
        this.content = null;
      }
      this.hasContent = this.content != null && this.content.Length > 0 && this.headers.GetKeys().Count > 0;
    }
    /// <summary>
    /// Headers are replaced, not merged; a null list leaves them empty.
    /// </summary>
    public void LoadSegments(ItemList items) {
      if (this.requestContext != null) {
        this.ClearRequestContext();
      }
      this.headers.Clear();
      if (items != null) {
        for (int i = 0; i < items.Count; i++) {
          FtpCommand item = (FtpCommand)items[i];
          this.headers.Add(item.IsEnabled(), item.GetText());
        }
      }
      this.hasContent = this.content != null && this.content.Length > 0 && this.headers.GetKeys().Count > 0;
    }
    private object requestContext = null;
    private HeaderCollection headers = new HeaderCollection();
    private byte[] content = null;
    private string contentType = "";
    private bool hasContent = false;
  }
}
