/*
 * Named expression node with an optional alias, bound value and source. Constructors without an
 * alias string use the name as alias and set hasAlias false; those with one set it true. PK
 * reports whether the bound value's oz is of kind GXC.Null, and PQ defers to Gsm.V.
 */
using System;

namespace dpp230u
{
  internal class Node : GOT, GEI
  {
    protected readonly GXr source;
    private readonly GOF value;
    private readonly bool hasAlias;
    private readonly string extra;

    public Node(string b) : this(null, b, b, null, false)
    {
    }

    public Node(string b, string e) : this(null, b, e, null, true)
    {
    }

    public Node(string b, GOF e) : this(null, b, b, e, false)
    {
    }

    public Node(string b, string e, GOF f) : this(null, b, e, f, true)
    {
    }

    public Node(GXr b, string e) : this(b, e, e, null, false)
    {
    }

    public Node(GXr b, string e, string f) : this(b, e, f, null, true)
    {
    }

    public Node(GXr b, string e, string f, GOF g) : this(b, e, f, g, true)
    {
    }

    public Node(GXr b, string e, GOF f) : this(b, e, e, f, false)
    {
    }

    /// <summary>
    /// Here hasAlias is taken as given, so a caller sets it independently of whether the alias
    /// differs from the name.
    /// </summary>
    public Node(GXr b, string e, string f, GOF g, bool j) : this(b, e, f, g, j, null)
    {
    }

    public Node(GXr b, string e, string f, GOF g, bool j, string k) : base(e, f)
    {
      this.source = b;
      this.value = g;
      this.hasAlias = j;
      this.extra = k;
    }

    public override GOF Pf()
    {
      GOF result = value;
      return result;
    }

    public override bool PQ()
    {
      bool result = Gsm.V(value);
      return result;
    }

    public override bool PK()
    {
      bool result;
      try
      {
        GOF gof = Pf();
        bool flag = gof != null;
        if (flag)
        {
          // Any exception while reading the value is swallowed, so PK falls back to false; a null
          // value also gives false.
          result = (gof.oz().F() == GXC.Null);
          return result;
        }
      }
      catch (Exception)
      {
      }
      result = false;
      return result;
    }

    public override object oN()
    {
      // The clone goes through the five-argument constructor, so extra is not carried over; value
      // is shared, not cloned.
      Node copy = new Node(source, i(), W(), value, hasAlias);
      copy.DQ(this);
      object result = copy;
      return result;
    }

    public override bool Equals(string b)
    {
      // An empty argument per YW.AW never matches.
      bool flag = !YW.AW(b);
      bool result;
      if (flag)
      {
        result = Bdz.l(b, i());
      }
      else
      {
        result = false;
      }
      return result;
    }

    public override bool ox()
    {
      bool result = false;
      return result;
    }

    public override GXh oz()
    {
      GXh result = GXh.Y();
      return result;
    }

    public override GXr Pb()
    {
      GXr result = source;
      return result;
    }

    public override bool PC()
    {
      bool result = hasAlias;
      return result;
    }
  }
}
