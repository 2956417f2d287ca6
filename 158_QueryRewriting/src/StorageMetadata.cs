using System;
using QueryRewriting;

namespace QueryRewriting {
  /// <summary>
  /// Holds one metadata header name and value pair.
  /// </summary>
  internal sealed class StorageMetadata : System.ICloneable {
    /// <summary>
    /// Constructs an instance with default values.
    /// </summary>
    public StorageMetadata() {
    }

    public string GetHeaderName() {
      string sx = this.headerName.L();
      return sx;
    }

    /// <summary>
    /// Strips the x-amz-meta- (11 characters) or x-goog-meta- (12 characters) prefix, so
    /// "x-amz-meta-color" is stored as "color".
    /// </summary>
    public void SetHeaderName(string sx) {
      this.headerName.k(sx);
      if(this.headerName.IW("x-amz-meta-")){
        this.headerName.h(11);
      } else if(this.headerName.IW("x-goog-meta-")){
        this.headerName.h(12);
      }
    }

        public string GetHeaderValue() {
      string sx = this.headerValue.L();
      return sx;
    }
    public void SetHeaderValue(string sx) {
      this.headerValue.k(sx);
    }

    /// <summary>
    /// Returns a clone of this StorageMetadata object.
    /// </summary>
    public object Clone() {
      // The clone gets its own TextBuffer instances holding the same name and value.
      StorageMetadata sx = (StorageMetadata)this.MemberwiseClone();
      sx.headerName = new TextBuffer();
      sx.headerName.k(this.headerName.L());
      sx.headerValue = new TextBuffer();
      sx.headerValue.k(this.headerValue.L());
      return sx;
    }
    private TextBuffer headerName = new TextBuffer();
    private TextBuffer headerValue = new TextBuffer();

  }
}
