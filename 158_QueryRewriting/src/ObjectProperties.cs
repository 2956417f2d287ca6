/*
 * Holds the properties of one stored object: a folder flag and a file flag, a size, and eight text
 * values, each kept in its own TextBuffer. Every value has a matching getter and setter. Reset
 * returns everything to defaults and runs at construction. Clone yields a copy whose buffers are
 * separate objects.
 */
using System;
using QueryRewriting;

namespace QueryRewriting {
  /// <summary>
  /// Instances of this class are used to configure requests for file get
  /// actions.
  /// </summary>
  internal sealed class ObjectProperties : System.ICloneable {

    /// <summary>
    /// Constructs an instance with default values.
    /// </summary>
    public ObjectProperties() {
      this.Reset();
    }

    /// <summary>
    /// The default state is a file rather than a folder, with size 0. Each TextBuffer is kept and
    /// has v() called on it rather than being replaced, so the buffer objects themselves survive a
    /// Reset.
    /// </summary>
    public void Reset() {
      this.isFolder = false;
      this.isFile = true;
      this.size = 0;

      this.bucketName.v();
      this.objectKey.v();
      this.etag.v();
      this.contentEncoding.v();
      this.contentMd5.v();
      this.versionId.v();
      this.owner.v();
      this.storageClass.v();
    }
    
    public bool GetIsFolder() {
      bool sx = this.isFolder;
      return sx;
    }

    public void SetIsFolder(bool sx) {
      this.isFolder = sx;
    }

    public string GetBucketName() {
      string sx = this.bucketName.L();
      return sx;
    }

    public void SetBucketName(string sx) {
      this.bucketName.k(sx);
    }

    public string GetObjectKey() {
      string sx = this.objectKey.L();
      return sx;
    }

    public void SetObjectKey(string sx) {
      this.objectKey.k(sx);
    }

    public bool GetIsFile() {
      bool sx = this.isFile;
      return sx;
    }

    public void SetIsFile(bool sx) {
      this.isFile = sx;
    }

    public string GetEtag() {
      string sx = this.etag.L();
      return sx;
    }

    public void SetEtag(string sx) {
      this.etag.k(sx);
    }

    public string GetContentEncoding() {
      string sx = this.contentEncoding.L();
      return sx;
    }

    public void SetContentEncoding(string sx) {
      this.contentEncoding.k(sx);
    }

    public string GetContentMd5() {
      string sx = this.contentMd5.L();
      return sx;
    }
    public void SetContentMd5(string sx) {
      this.contentMd5.k(sx);
    }

    public long GetSize() {
      long sx = this.size;
      return sx;
    }

    public void SetSize(long sx) {
      this.size = sx;
    }

    public string GetVersionId() {
      string sx = this.versionId.L();
      return sx;
    }

    public void SetVersionId(string sx) {
      this.versionId.k(sx);
    }

    public string GetOwner() {
      string sx = this.owner.L();
      return sx;
    }

    public void SetOwner(string sx) {
      this.owner.k(sx);
    }

    public string GetStorageClass() {
      string sx = this.storageClass.L();
      return sx;
    }

    public void SetStorageClass(string sx) {
      this.storageClass.k(sx);
    }

    /// <summary>
    /// Returns a clone of this ObjectProperties object.
    /// </summary>
    public object Clone() {
      // The bool and long fields are copied, and each TextBuffer field gets its own copy, so the
      // clone and the original can be changed independently.
      ObjectProperties sx = (ObjectProperties)this.MemberwiseClone();
      // MemberwiseClone copies the TextBuffer references along with the value fields. Without
      // these lines the clone and the original would share buffers, and a setter on either would
      // show up in both.
      sx.bucketName = CopyBuffer(this.bucketName);
      sx.objectKey = CopyBuffer(this.objectKey);
      sx.etag = CopyBuffer(this.etag);
      sx.contentEncoding = CopyBuffer(this.contentEncoding);
      sx.contentMd5 = CopyBuffer(this.contentMd5);
      sx.versionId = CopyBuffer(this.versionId);
      sx.owner = CopyBuffer(this.owner);
      sx.storageClass = CopyBuffer(this.storageClass);
      return sx;
    }

    /// <summary>
    /// Builds a new TextBuffer and hands it source.L() through k, so the result is a distinct
    /// object from source, and source is only read.
    /// </summary>
    private static TextBuffer CopyBuffer(TextBuffer source) {
      TextBuffer sx = new TextBuffer();
      sx.k(source.L());
      return sx;
    }

    /// <summary>
    /// isFolder and isFile are independent fields. Reset sets them to false and true together, but
    /// SetIsFolder and SetIsFile each change only their own flag, so nothing here stops both being
    /// true.
    /// </summary>
    private bool isFolder;
    private bool isFile;
    private long size;
    private TextBuffer bucketName = new TextBuffer();
    private TextBuffer objectKey = new TextBuffer();
    private TextBuffer etag = new TextBuffer();
    private TextBuffer contentEncoding = new TextBuffer();
    private TextBuffer contentMd5 = new TextBuffer();
    private TextBuffer versionId = new TextBuffer();
    private TextBuffer owner = new TextBuffer();
    private TextBuffer storageClass = new TextBuffer();

  }
}
