/*
 * Base class for batched commands. It holds the command, its text, a copy of every parameter set
 * added, and the row-index and error pairs produced by execution. p records one execution: the
 * subclass's OT builds the row, then the parameters are copied. g runs the whole batch through BG,
 * which reports its results through n.
 */
using System;
using EvdeFen.Redshift;

namespace frp200W {
  internal abstract class JJa {
    private UTl command;
    private string commandText;
    private Uxx<UdT> parameterSets;
    /// <summary>
    /// Filled in step with errors by n, so entry k in each list describes the same row.
    /// </summary>
    private Uxx<int> rowIndexes;
    private Uxx<System.Exception> errors;
    public bool b(UTl c) {
      bool h = BS(c);
      return h;
    }
    public UdT L(int c) {
      UdT h = this.parameterSets.lW(c);
      return h;
    }
    public int D() {
      int c = this.parameterSets.dv();
      return c;
    }
    public UTl x() {
      UTl c = command;
      return c;
    }
    public int I(int c) {
      int h = rowIndexes.lW(c);
      return h;
    }
    public System.Exception e(int c) {
      System.Exception h = this.errors.lW(c);
      return h;
    }
    public void g(JxR c) {
      BG(c);
    }
    protected internal JJa(UTl command, string commandText) {
      this.command = command;
      this.parameterSets = new Uxx<UdT>();
      rowIndexes = new Uxx<int>();
      this.errors = new Uxx<System.Exception>();
      this.commandText = commandText;
    }
    protected internal string r() {
      string text = commandText;
      return text;
    }
    protected internal void n(int index, System.Exception error) {
      rowIndexes.Add(index);
      this.errors.Add(error);
    }
    protected internal abstract bool BS(UTl command);
    /// <summary>
    /// OT sees the caller's parameter set before it is copied. The stored set holds each
    /// parameter's F() result, and a null set is stored as null, so L can return null.
    /// </summary>
    public void p(UbV c, UdT h) {
      OT(c, h);
      UdT copy = null;
      if (h != null) {
        copy = new UdT();
        Uox<Udc> enumerator = h.m();
        try {
          while (enumerator.MoveNext()) {
            Udc parameter = enumerator.Current;
            copy.Add((Udc)parameter.F());
          }
        }
        finally {
          if (enumerator != null) {
            ((System.IDisposable)enumerator).Dispose();
          }
        }
      }
      this.parameterSets.Add(copy);
    }
    protected internal abstract void OT(UbV statement, UdT parameters);
    protected internal abstract void BG(JxR connection);
  }
}
