/*
 * Parses a stored procedure call: the name into byt and byu, then an optional parameter list of
 * name = value pairs or bare values, each stored as a Node. Bare literals and bare names are also
 * added to byv. A second constructor builds the node from an existing name and list, and oS
 * returns the parameters whenever a list exists.
 */
using System;

namespace dpp230u
{
  public class Procedure : GOU
  {

    private GOn<GOT> parameters;

    public Procedure(GXl s, Em u) : base(u)
    {
      s.l();
      ParseName(s);
      ParseParameters(s);
    }

    public Procedure(GXr self, GOn<GOT> parameters, Em u) : base(u)
    {
      this.parameters = parameters;
      byu = self;
      byt = self.F();
    }

    public Procedure(Em u) : base(u)
    {
    }

    public override void yI(GEq u)
    {
      byu.yI(u);
    }

    public override GOn<GOT> oS()
    {
      GOn<GOT> f;
      if (this.parameters != null)
      {
        f = this.parameters;
      }
      else
      {
        f = base.oS();
      }
      return f;
    }

    public override object oN()
    {
      Procedure s = new Procedure((Em)null);
      s.Df(this);
      object u = s;
      return u;
    }

    protected override void Df(GOU u)
    {
      base.Df(u);
      Procedure s = (Procedure)u;
      this.parameters = s.parameters == null ? null : (GOn<GOT>)s.parameters.oN();
    }

    protected void ParseName(GXl s)
    {
      GXr cp = Gsm.tG(s, byr);
      bool u = !YW.AW(cp.F());
      if (!u)
      {
        throw s.Y(GmC.c("Expected stored procedure name but statement ended prematurely.", new object[0]));
      }
      byt = cp.F();
      byu = new GXr(cp.c(), cp.J(), byt, byt);
    }

    protected void ParseParameters(GXl s)
    {
      // With nothing left no list is made; a next token for which i() is true is consumed and also
      // leaves parameters null.
      bool m = !s.m();
      if (m)
      {
        bool num = !s.Y().i();
        if (!num)
        {
          s.l();
        }
        else
        {
          this.parameters = new GOn<GOT>();

          while (!s.m())
          {
            GOF name = null;
            GOF value = null;
            GXK token = s.Y();
            // A ? placeholder is parsed as an expression by Gsm.k; other parameter or word tokens
            // become a string-named GXs and are consumed.
            bool num2 = token.b == GhB.Parameter && token.n("?");
            if (num2)
            {
              name = Gsm.k(s, this);
            }
            else
            {
              bool num3 = token.b == GhB.Parameter || token.b == GhB.Word;
              if (num3)
              {
                name = new GXs(token.cbd);
                s.l();
              }
            }
            token = s.Y();
            bool flag5 = token.n("=");
            if (flag5)
            {
              s.l();
              token = s.Y();
              // After =, a token passing E() is parsed by Gsm.k; decimal, null and integer tokens
              // become typed literals and anything else a string literal.
              if (token.E())
              {
                value = Gsm.k(s, this);
              }
              else if (token.b == GhB.Decimal)
              {
                value = new GXs(GXC.Decimal, token.cbd);
                s.l();
              }
              else if (token.b == GhB.Null)
              {
                value = new GXs(GXh.Y());
                s.l();
              }
              else if (token.b == GhB.Integer)
              {
                value = new GXs(GXC.Integer, token.cbd);
                s.l();
              }
              else
              {
                value = new GXs(GXC.String, token.cbd);
                s.l();
              }
            }
            else
            {
              // No name and no =: the token itself is the value, kept as a literal and added to
              // byv.
              bool flag6 = name == null;
              if (flag6)
              {
                if (token.b == GhB.Decimal)
                {
                  value = new GXs(GXC.Decimal, token.cbd);
                }
                else if (token.b == GhB.Integer)
                {
                  value = new GXs(GXC.Integer, token.cbd);
                }
                else if (token.b == GhB.Null)
                {
                  value = new GXs(GXh.Y());
                }
                else
                {
                  value = new GXs(GXC.String, token.cbd);
                }
                byv.Add((GXs)value);
                s.l();
              }
              else
              {
                // A name with no = is a bare value, not a name: it moves to value and the Node
                // gets a null name; it is added to byv unless s.V() is ?.
                bool flag7 = !s.V().n("?");
                if (flag7)
                {
                  byv.Add((GXs)name);
                }
                value = name;
                name = null;
              }
            }
            // Example: a Parameter token, =, then an Integer token gives a Node named by the first
            // token with an Integer literal value; name must be a GXs at this point or the cast
            // fails.
            Node item = new Node(name != null ? ((GXs)name).F() : null, value);
            this.parameters.Add(item);
            token = s.Y();
            bool flag9 = !token.n(",");
            if (flag9)
            {
              break;
            }
            s.l();
          }
        }
      }
    }
  }
}
