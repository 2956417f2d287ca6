/*
 * Holds the properties of one file as a mutable record: names of the file, share and directory, a
 * page token, content properties, lease and copy details, and counters such as retries, status
 * code and copy depth. Nothing here validates or derives values; each setter stores its argument
 * and each getter returns the stored value. Reset puts every field back to its starting value, and
 * the constructor runs it, so a new instance and a reset one match.
 */
using QueryRewriting;

namespace QueryRewriting {
  internal sealed class FileProperties {
    private bool isSealed = false;

    private long contentLength = 0L;

    private bool isEncrypted = false;

    private bool isPending = false;

    private int retryCount = 0;

    /// <summary>
    /// statusCode and lastOffset start at -1 rather than 0, both here and in Reset, so code that
    /// treats 0 as unset would misread a fresh instance.
    /// </summary>
    private int statusCode = -1;

    private long lastOffset = -1L;

    private bool isSnapshot = false;

    private int copyDepth = 0;

    /// <summary>
    /// Each string property lives in a TextBuffer created once per instance; setters call U on that
    /// existing buffer instead of assigning a new one, which matters for Clone.
    /// </summary>
    private TextBuffer fileName = new TextBuffer();

    private TextBuffer shareName = new TextBuffer();

    private TextBuffer directoryName = new TextBuffer();

    private TextBuffer pageToken = new TextBuffer();

    private TextBuffer lastModified = new TextBuffer();

    private TextBuffer etag = new TextBuffer();

    private TextBuffer contentType = new TextBuffer();

    private TextBuffer contentEncoding = new TextBuffer();

    private TextBuffer cacheControl = new TextBuffer();

    private TextBuffer contentLanguage = new TextBuffer();

    private TextBuffer contentMd5 = new TextBuffer();

    private TextBuffer contentDisposition = new TextBuffer();

    private TextBuffer leaseState = new TextBuffer();

    private TextBuffer leaseStatus = new TextBuffer();

    private TextBuffer copyId = new TextBuffer();

    private TextBuffer copyStatus = new TextBuffer();

    /// <summary>
    /// The field initializers already give these values; Reset repeats them so one method defines
    /// the defaults for both construction and reuse.
    /// </summary>
    public FileProperties() {
      Reset();
    }

    /// <summary>
    /// This must list every field: a field added without a line here keeps its old value across
    /// Reset.
    /// </summary>
    public void Reset() {
      isSealed = false;
      contentLength = 0L;
      isEncrypted = false;
      isPending = false;
      retryCount = 0;
      statusCode = -1;
      lastOffset = -1L;
      isSnapshot = false;
      copyDepth = 0;
      fileName.i();
      shareName.i();
      directoryName.i();
      pageToken.i();
      lastModified.i();
      etag.i();
      contentType.i();
      contentEncoding.i();
      cacheControl.i();
      contentLanguage.i();
      contentMd5.i();
      contentDisposition.i();
      leaseState.i();
      leaseStatus.i();
      copyId.i();
      copyStatus.i();
    }

    public string GetFileName() {
      string value = fileName.L();
      return value;
    }

    public void SetFileName(string value) {
      fileName.U(value);
    }

    public string GetShareName() {
      string value = shareName.L();
      return value;
    }

    public void SetShareName(string value) {
      shareName.U(value);
    }

    public bool GetIsSealed() {
      bool value = isSealed;
      return value;
    }

    public void SetIsSealed(bool value) {
      isSealed = value;
    }

    public string GetDirectoryName() {
      string value = directoryName.L();
      return value;
    }

    public void SetDirectoryName(string value) {
      directoryName.U(value);
    }

    public string GetPageToken() {
      string value = pageToken.L();
      return value;
    }

    public void SetPageToken(string value) {
      pageToken.U(value);
    }

    public string GetLastModified() {
      string value = lastModified.L();
      return value;
    }

    public void SetLastModified(string value) {
      lastModified.U(value);
    }

    public string GetEtag() {
      string value = etag.L();
      return value;
    }

    public void SetEtag(string value) {
      etag.U(value);
    }

    public string GetContentType() {
      string value = contentType.L();
      return value;
    }

    public void SetContentType(string value) {
      contentType.U(value);
    }

    public string GetContentEncoding() {
      string value = contentEncoding.L();
      return value;
    }

    public void SetContentEncoding(string value) {
      contentEncoding.U(value);
    }

    public long GetContentLength() {
      long value = contentLength;
      return value;
    }

    /// <summary>
    /// The value is stored as given, with no range check, so a negative length is kept.
    /// </summary>
    public void SetContentLength(long value) {
      contentLength = value;
    }

    public string GetCacheControl() {
      string value = cacheControl.L();
      return value;
    }

    public void SetCacheControl(string value) {
      cacheControl.U(value);
    }

    public string GetContentLanguage() {
      string value = contentLanguage.L();
      return value;
    }

    public void SetContentLanguage(string value) {
      contentLanguage.U(value);
    }

    public string GetContentMd5() {
      string value = contentMd5.L();
      return value;
    }

    public void SetContentMd5(string value) {
      contentMd5.U(value);
    }

    public string GetContentDisposition() {
      string value = contentDisposition.L();
      return value;
    }

    public void SetContentDisposition(string value) {
      contentDisposition.U(value);
    }

    public bool GetIsEncrypted() {
      bool value = isEncrypted;
      return value;
    }

    public void SetIsEncrypted(bool value) {
      isEncrypted = value;
    }

    public void SetIsPending(bool value) {
      isPending = value;
    }

    public int GetRetryCount() {
      int value = retryCount;
      return value;
    }

    public void SetRetryCount(int value) {
      retryCount = value;
    }

    public int GetStatusCode() {
      int value = statusCode;
      return value;
    }

    public void SetStatusCode(int value) {
      statusCode = value;
    }

    public string GetLeaseState() {
      string value = leaseState.L();
      return value;
    }

    public void SetLeaseState(string value) {
      leaseState.U(value);
    }

    public string GetLeaseStatus() {
      string value = leaseStatus.L();
      return value;
    }

    public void SetLeaseStatus(string value) {
      leaseStatus.U(value);
    }

    public void SetLastOffset(long value) {
      lastOffset = value;
    }

    public string GetCopyId() {
      string value = copyId.L();
      return value;
    }

    public void SetCopyId(string value) {
      copyId.U(value);
    }

    public bool GetIsSnapshot() {
      bool value = isSnapshot;
      return value;
    }

    public void SetIsSnapshot(bool value) {
      isSnapshot = value;
    }

    public string GetCopyStatus() {
      string value = copyStatus.L();
      return value;
    }

    public void SetCopyStatus(string value) {
      copyStatus.U(value);
    }

    public int GetCopyDepth() {
      int value = copyDepth;
      return value;
    }

    /// <summary>
    /// Any integer is accepted, including negative depths.
    /// </summary>
    public void SetCopyDepth(int value) {
      copyDepth = value;
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy. Numbers and flags are copied, but the clone shares
    /// every TextBuffer with its source, so a string setter or Reset on either object affects what
    /// both return for strings.
    /// </summary>
    public object Clone() {
      object copy = MemberwiseClone();
      return copy;
    }
  }
}
