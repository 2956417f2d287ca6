/*
 * Keeps nine TextBuilder fields and an integer position. Each getter returns its builder's E()
 * result, ResetAll calls s() on every builder and zeroes position, and Clone makes a shallow copy.
 */
namespace DataProvider {
  internal sealed class StateBundle : System.ICloneable {
    private TextBuilder title = new TextBuilder();
    private TextBuilder author = new TextBuilder();
    private TextBuilder version = new TextBuilder();
    private TextBuilder mode = new TextBuilder();
    private TextBuilder width = new TextBuilder();
    private TextBuilder flags = new TextBuilder();
    private TextBuilder extra = new TextBuilder();
    private TextBuilder source = new TextBuilder();
    private TextBuilder label = new TextBuilder();
    private int position;
    /// <summary>
    /// Covers all nine builders plus position, so any field added to the class needs a matching
    /// call here to be reset with the rest.
    /// </summary>
    public void ResetAll() {
      this.title.s();
      author.s();
      version.s();
      this.mode.s();
      this.position = 0;
      this.width.s();
      this.flags.s();
      this.extra.s();
      this.source.s();
      this.label.s();
    }
    public string GetTitle() {
      string O = this.title.E();
      return O;
    }
    public string GetAuthor() {
      string O = this.author.E();
      return O;
    }
    public string GetVersion() {
      string O = this.version.E();
      return O;
    }
    public string GetMode() {
      string O = this.mode.E();
      return O;
    }
    public int GetPosition() {
      int O = this.position;
      return O;
    }
    public string GetWidth() {
      string O = this.width.E();
      return O;
    }
    public string GetFlags() {
      string O = this.flags.E();
      return O;
    }
    public string GetExtra() {
      string O = this.extra.E();
      return O;
    }
    public string GetSource() {
      string O = this.source.E();
      return O;
    }
    public string GetLabel() {
      string O = this.label.E();
      return O;
    }
    /// <summary>
    /// MemberwiseClone copies references, so clone and original share the same TextBuilder
    /// instances and a ResetAll on either reaches both, while position is copied by value.
    /// </summary>
    public object Clone() {
      object O = this.MemberwiseClone();
      return O;
    }
  }
}
