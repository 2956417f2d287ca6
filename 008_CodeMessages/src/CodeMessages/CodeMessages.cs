/*
 * Opens files for writing through constructors that chain to one choosing append or create mode,
 * and defines a failure that carries a numeric code.
 */
namespace CodeMessages {
  internal sealed class FileWriteStream: FileStreamBase {
    
    internal FileWriteStream(string path): this(path, false) {
    }
    
    internal FileWriteStream(string path, bool append): this(path, append, System.IO.FileShare.None) {
    }
    
    internal FileWriteStream(string path, bool append, System.IO.FileShare share) {
      try {
        k = FileOpener.Q(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
      } catch (System.Exception ex) {
        // Wrapping keeps the original message and inner exception, so callers only see
        // IOException.
        throw new System.IO.IOException(ex.Message, ex);
      }
    }
  }
  
  internal sealed class CodedFailure: FailureBase {
    
    public CodedFailure(int code, string message) : base(code, message)
    {
    }
  }
}
