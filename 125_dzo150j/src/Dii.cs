/*
 * Holds twenty-one string and int values and copies them, in declaration order, into a Gau row.
 */
namespace dzo150j
{
  sealed class Dii
  {
    internal string x;

    internal int s;
    internal int d;
    internal string W;

    internal string S;

    internal string m;

    internal int n;
    internal int B;
    internal int Y;

    internal int k;

    internal int R;

    internal int f;

    internal string v;

    internal int a;
    internal int p;

    internal string e;

    internal string Q;

    internal string A;
    internal int V;
    internal int g;

    internal int O;

    /// <summary>
    /// Parameters map to fields by position, from b to x through aq to O, with no checks.
    /// </summary>
    internal Dii(string b, int c, int i, string o, string q, string r, int u, int w, int z, int aa, int ab, int ac, string ad, int ae, int af, string ag, string ai, string an, int ao, int ap, int aq)
    {
      x = b;
      s = c;
      d = i;
      W = o;
      S = q;
      this.m = r;
      n = u;
      this.B = w;
      Y = z;
      k = aa;
      R = ab;
      f = ac;
      v = ad;
      a = ae;
      p = af;
      e = ag;
      Q = ai;
      A = an;
      this.V = ao;
      g = ap;
      O = aq;
    }

    /// <summary>
    /// Builds the row in field order; k, a and p equal to -1 become null cells, while every other
    /// int, including -1, is added as is.
    /// </summary>
    public Gau t()
    {
      Gau row = new Gau();
      row.Add(x);
      row.Add(s);
      row.Add(d);
      row.Add(W);
      row.Add(S);
      row.Add(this.m);
      row.Add(n);
      row.Add(this.B);
      row.Add(Y);
      // For example, k = -1 adds null at the tenth position, which keeps the later values in their
      // columns.
      if (k == -1)
      {
        row.Add(null);
      } else
      {
        row.Add(k);
      }
      row.Add(R);
      row.Add(f);
      row.Add(v);
      if (a == -1)
      {
        row.Add(null);
      } else
      {
        row.Add(a);
      }
      if (p == -1)
      {
        row.Add(null);
      } else
      {
        row.Add(p);
      }
      row.Add(e);
      row.Add(Q);
      row.Add(A);
      row.Add(this.V);
      row.Add(g);
      row.Add(O);
      Gau result = row;

      return result;
    }

    /// <summary>
    /// Returns g, the twentieth value in the row.
    /// </summary>
    public int F()
    {
      int result = g;

      return result;
    }

    /// <summary>
    /// Returns s, the second value in the row.
    /// </summary>
    public int j()
    {
      int result = s;

      return result;
    }
  }
}
