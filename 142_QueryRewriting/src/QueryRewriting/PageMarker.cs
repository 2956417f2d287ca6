/*
 * Keeps a paging marker with a page count and last index; Reset, run by the constructor, restores
 * -1, 0 and the initial marker.
 */
using QueryRewriting;

namespace QueryRewriting {
  internal sealed class PageMarker {
    private int lastIndex = -1;

    private int pageCount = 0;

    private TextBuffer marker = new TextBuffer();

    public PageMarker() {
      Reset();
    }

    public void Reset() {
      lastIndex = -1;
      pageCount = 0;
      marker.i();
    }

    /// <summary>
    /// target goes through i() before re receives the marker text and K() count.
    /// </summary>
    public void CopyMarkerInto(TextBuffer target) {
      target.i();
      target.re(marker.L(), marker.K());
    }

    public string GetMarker() {
      string value = marker.L();
      return value;
    }

    public void SetMarker(string value) {
      marker.U(value);
    }

    public int GetPageCount() {
      int value = pageCount;
      return value;
    }

    public void SetPageCount(int value) {
      pageCount = value;
    }

    /// <summary>
    /// Shallow copy that shares the marker buffer with its source.
    /// </summary>
    public object Clone() {
      object copy = MemberwiseClone();
      return copy;
    }
  }
}
