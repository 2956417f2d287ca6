namespace dwo240f {
  internal class PrintableNode : Ms {
    /// <summary>
    /// Starts at 1 and is read on each ToString call.
    /// </summary>
    internal int level = 1;
    internal PrintableNode() {
    }
    public override string ToString() {
      // A new Lh is built per call, so level changes show next time.
      Lh printer = new Lh((Ms)this, level);
      string text = printer.ToString();
      return text;
    }
  }
}
