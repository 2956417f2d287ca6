/*
 * Fills one row per parsed document by walking an aqr column tree in step with the parser's VM, Rl
 * and Rj callbacks. column follows the current element by name through column.d, and path stacks
 * the columns of open documents and arrays. For a column with p set, a scalar stores its last
 * value string. A document or array is captured as an aGJ subtree and stored as JSON text from
 * aYG. The finished row goes to U.RI.
 */
namespace mivavik170g
{
  using System;
  using System.Collections.Generic;

  internal sealed class aYH : aYC, aGN
  {
    protected internal aYH(aTm m, aYX a, aqr n) : base(m, a)
    {
      this.path = new ColumnStack();
      this.schema = n.K();
      this.parser = new aGu(this);
      this.root = n;
    }

    public override void XB(byte[] a, int b, int c)
    {
      this.parser.r(a, b, c);
    }

    public void VI(int a, String b)
    {
    }

    public void Rl(string a)
    {
      // While a subtree is being captured, the value lands on the newest node, and binary nodes
      // (type 5) also take their subtype.
      this.lastValue = a;
      if (this.node != null)
      {
        this.node.P = a;
        if (this.node.bwz == 5)
        {
          this.node.l = this.parser.g();
        }
      }
    }

    public void Rj(string a)
    {
      if (this.node != null)
      {
        // node climbs one level on every end. After a captured container closes, node is its
        // holder, and the holder's first child is the container itself.
        this.node = this.node.m;
      }
      if (this.column != null && this.column.p)
      {
        if (this.node != null && this.node.j.W() > 0)
        {
          aGJ first = this.node.j.TU(0);
          aYG writer = new aYG(this.m.I, this.m.byk);
          writer.Rf(first);
          this.row[this.column.T] = writer.GT();
          this.node = null;
        }
        else
        {
          this.row[this.column.T] = this.lastValue;
        }
      }
      if (a != null)
      {
        // After a named element ends, column moves to column.byp; a document or array first pops
        // the column that VM pushed. If that leaves no column, the top of path is used.
        int type = this.parser.K();
        if (type == 3 || type == 4)
        {
          this.column = this.path.Pop();
          if (this.column != null)
          {
            this.column = this.column.byp;
          }
        }
        else if (this.column != null)
        {
          this.column = this.column.byp;
        }
        if (this.column == null)
        {
          this.column = this.path.Peek();
        }
        return;
      }
      if (this.U != null)
      {
        try
        {
          this.U.RI(this.row);
        }
        catch (System.Exception)
        {
        }
      }
    }

    /// <summary>
    /// Named documents and arrays push their column even when the lookup found none, which keeps
    /// path balanced with the pops in Rj. A p column starts capture with an empty holder node.
    /// </summary>
    public void VM(string a, int b)
    {
      if (null == a)
      {
        this.row = new object[this.schema.J()];
        this.column = this.root;
        this.path.Push(this.column);
      }
      else
      {
        if (this.column != null)
        {
          this.column = this.column.d(a);
        }
        if (b == 3 || b == 4)
        {
          if (this.column != null && this.column.p)
          {
            aGJ container = new aGJ();
            this.node = container;
          }
          this.path.Push(this.column);
        }
      }
      if (this.node != null)
      {
        aGJ child = new aGJ();
        child.bwz = b;
        child.t = a;
        child.m = this.node;
        this.node.j.Add(child);
        this.node = child;
      }
    }

    private readonly CSr schema;

    private readonly aYH.ColumnStack path;

    private readonly aGu parser;

    private readonly aqr root;

    private aGJ node;

    private object[] row;

    private string lastValue;

    private aqr column;

    private sealed class ColumnStack
    {
      private System.Collections.Generic.LinkedList<aqr> items;

      public ColumnStack()
      {
        this.items = new LinkedList<aqr>();
      }

      public aqr Peek()
      {
        aqr last = this.items.Last.Value;
        return last;
      }

      public aqr Pop()
      {
        aqr last = this.items.Last.Value;
        this.items.RemoveLast();
        aqr result = last;
        return result;
      }

      public void Push(aqr b)
      {
        this.items.AddLast(b);
      }
    }
  }
}
