/*
 * Describes one part through five text values kept in TextBuffer fields, plus an integer index and
 * a long length, each reached by its own getter and setter. Clone makes a copy that holds separate
 * buffers.
 */
using System;
using QueryRewriting;

namespace QueryRewriting {
  /// <summary>
  /// Instances of this class are used to configure requests
  /// </summary>
  internal sealed class PartInfo : System.ICloneable {

    /// <summary>
    /// Constructs an instance with default values.
    /// </summary>
    public PartInfo() {
    }

    public string GetPartName() {
      string sx = this.partName.L();
      return sx;
    }

    public string GetPartPath() {
      string sx = this.partPath.L();
      return sx;
    }

    public string GetPartType() {
      string sx = this.partType.L();
      return sx;
    }

    public string GetPartHash() {
      string sx = this.partHash.L();
      return sx;
    }

    public string GetPartTag() {
      string sx = this.partTag.L();
      return sx;
    }

    public int GetPartIndex() {
      int sx = this.partIndex;
      return sx;
    }

    public long GetPartLength() {
      long sx = this.partLength;
      return sx;
    }

    public void SetPartName(string sx) {
      this.partName.k(sx);
    }

    public void SetPartPath(string sx) {
      this.partPath.k(sx);
    }

    public void SetPartType(string sx) {
      this.partType.k(sx);
    }

    public void SetPartHash(string sx) {
      this.partHash.k(sx);
    }

    public void SetPartTag(string sx) {
      this.partTag.k(sx);
    }

    public void SetPartIndex(int sx) {
      this.partIndex = sx;
    }

    public void SetPartLength(long sx) {
      this.partLength = sx;
    }
    /// <summary>
    /// Returns a clone of this PartInfo object.
    /// </summary>
    public object Clone() {
      // The text fields get their own buffers holding the original's text; the index and length are copied.
      PartInfo sx = (PartInfo)this.MemberwiseClone();
      // MemberwiseClone copied the buffer references, so fresh buffers are put in place before any
      // text is handed over; otherwise the clone's setters would write into the original's
      // buffers.
      sx.partName = new TextBuffer();
      sx.partPath = new TextBuffer();
      sx.partType = new TextBuffer();
      sx.partHash = new TextBuffer();
      sx.partTag = new TextBuffer();
      // The text is read from this object's buffers and given to the clone's new ones, so the
      // original is only read here.
      sx.partName.k(this.partName.L());
      sx.partPath.k(this.partPath.L());
      sx.partType.k(this.partType.L());
      sx.partHash.k(this.partHash.L());
      sx.partTag.k(this.partTag.L());
      return sx;
    }
    private TextBuffer partName = new TextBuffer();
    private TextBuffer partPath = new TextBuffer();
    private TextBuffer partType = new TextBuffer();
    private TextBuffer partHash = new TextBuffer();
    private TextBuffer partTag = new TextBuffer();
    /// <summary>
    /// No constructor sets partIndex or partLength, so a new PartInfo reports 0 for both until
    /// SetPartIndex and SetPartLength are called; Clone carries them over through MemberwiseClone.
    /// </summary>
    private int partIndex;
    private long partLength;


  }
}
