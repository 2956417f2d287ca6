/*
 * Turns a parsed SQL statement into a request string that a subclass builds in sz. P reads the
 * statement and type set through v and k(gcX) and dispatches on the type: SELECT goes through sp,
 * INSERT and UPDATE collect column values, and UPDATE and DELETE walk the WHERE tree with yz.
 * Filters that can be sent to the server go into p, the same map that holds column values.
 * Conditions that cannot be sent are added to cve so they can be evaluated locally. Each path ends
 * by storing sz()'s output in J, which e() returns.
 */
using System;
using System.Net.Sockets;
using System.Data;
using bj200m;
using geo200m;
using EvdeFen.ODBCm;
namespace bj200m
{
  internal class AAL
  {
    protected internal Vf B;
    protected internal gWS cux;
    protected internal gcX cuy;
    protected internal gVW cuz;
    protected internal string y;
    protected internal string J;
    protected internal string cvc;
    protected internal int cvd;
    protected internal UgZ<string, AAh> p = new UgZ<string, AAh>();
    /// <summary>
    /// Lower-cased names of columns already sent as filters. It is cleared before each WHERE walk,
    /// so a column gets at most one pushed filter per statement.
    /// </summary>
    private readonly System.Collections.Generic.HashSet<string> filteredNames = new System.Collections.Generic.HashSet<string>();
    protected internal bool cva = false;
    private bool allowNullValues = false;
    /// <summary>
    /// Conditions yz could not send, each tagged gLB.Unsupported. They are read back through q().
    /// </summary>
    protected internal geB<Aem> cve = new geB<Aem>();
    public AAL()
    {
    }
    public virtual void P()
    {
      // Statement types other than these four leave J unchanged.
      bool skip = !(cuy == gcX.Select);
      if (!skip)
      {
        sp(cux);
      }
      else
      {
        skip = !(cuy == gcX.Insert);
        if (!skip)
        {
          F();
        }
        else
        {
          skip = !(cuy == gcX.Update);
          if (!skip)
          {
            k();
          }
          else
          {
            skip = !(cuy == gcX.Delete);
            if (!skip)
            {
              D();
            }
          }
        }
      }
    }
    public virtual void D()
    {
      geB<AAh> filters;
      bool skip = cux.fK() == null;
      if (!skip)
      {
        filters = new geB<AAh>();
        filteredNames.Clear();
        yz(cux.fK(), filters, false);
      }
      J = sz();
    }
    public virtual void k()
    {
      geB<AAh> filters;
      // Filters are parsed before g() adds the update values, so both are in p when sz reads it.
      bool skip = cux.fK() == null;
      if (!skip)
      {
        filters = new geB<AAh>();
        filteredNames.Clear();
        yz(cux.fK(), filters, false);
      }
      g();
      J = sz();
    }
    public virtual void F()
    {
      g();
      J = sz();
    }
    public virtual void g()
    {
      o(this.p);
    }
    /// <summary>
    /// For each column in the statement's column list, this reads its literal value and looks up
    /// the column's metadata by name. It normalises the text through A and stores the value in the
    /// given map under a lower-cased key.
    /// </summary>
    public virtual void o(UgZ<string, AAh> values)
    {
      gWX column;
      hQ valueInfo;
      AAh value;
      gLA columnInfo;
      bool skip;
      using (gWB<gWX> columns = cux.fT().h())
      {
        while (columns.MoveNext())
        {
          column = columns.Current;
          valueInfo = new hQ();
          // A column with no value is skipped. Later columns are still read.
          skip = !(column.Uy() == null);
          if (!skip)
          {
            continue;
          }
          yf.D((gcQ) column.Uy(), valueInfo);
          skip = valueInfo.e == null && !allowNullValues;
          if (!skip)
          {
            value = new AAh();
            columnInfo = this.B.n(column.c());
            value.W(columnInfo.M());
            value.v(columnInfo);
            value.u(valueInfo.e);
            this.A(value);
            values.R(value.u().ToLower(), value);
          }
        }
      }
    }
    /// <summary>
    /// Only non-null text of a column whose type code from Y().n() is 5 or 6 is parsed by mc.P and
    /// rewritten as yyyy-MM-dd'T'HH:mm:ssZ. Every value is written back through u, even when it is
    /// unchanged.
    /// </summary>
    public virtual void A(AAh value)
    {
      string text = value.A();
      int dataType = value.Y().n();
      bool skip = text == null || dataType != 5 && !(dataType == 6);
      if (!skip)
      {
        text = mc.P(text, false, true).mG("yyyy-MM-dd'T'HH:mm:ssZ");
      }
      value.u(text);
    }
    /// <summary>
    /// The order matters: columns first, then WHERE filters, then the W and q clause hooks, then
    /// each ORDER BY item. Only after all of these does sz run, so it sees everything the hooks
    /// gathered.
    /// </summary>
    public virtual void sp(gWS statement)
    {
      sQ(statement.fT());
      geB<AAh> filters;
      gSR orderItem;
      bool skip = statement.fK() == null;
      if (!skip)
      {
        filters = new geB<AAh>();
        filteredNames.Clear();
        yz(statement.fK(), filters, false);
      }
      skip = ((gSZ) statement).W() == null;
      if (!skip)
      {
        u(((gSZ) statement).W());
      }
      skip = ((gSZ) statement).q() == null;
      if (!skip)
      {
        F(((gSZ) statement).q());
      }
      skip = ((gSZ) statement).UU() == null;
      if (!skip)
      {
        using (gWB<gSR> orderItems = ((gSZ) statement).UU().h())
        {
          while (orderItems.MoveNext())
          {
            orderItem = orderItems.Current;
            sE(orderItem);
          }
        }
      }
      J = sz();
    }
    /// <summary>
    /// The base class has no output format, so a subclass that does not override this makes P throw
    /// mf.
    /// </summary>
    public virtual string sz()
    {
      throw new mf("Generic Core", "You must override this method.");
    }
    public virtual void sQ(gWR<gWX> columns)
    {
      gWX column;
      using (gWB<gWX> enumerator = columns.h())
      {
        while (enumerator.MoveNext())
        {
          column = enumerator.Current;
          this.t(column);
        }
      }
    }
    public virtual bool t(gWX column)
    {
      bool result = true;
      return result;
    }
    /// <summary>
    /// Walks a WHERE tree recursively and returns true only when the whole expression was sent as
    /// filters. A NOT node (gfW) recurses with negated set, and the flag then holds for everything
    /// below it. A function call goes to Y for CONTAINS and to c otherwise, and IN goes to C. Any
    /// other comparison goes to O once yf.x resolves both operands; if yf.x fails, the comparison
    /// is logged as unsupported.
    /// </summary>
    public virtual bool yz(gWi expression, geB<AAh> filters, bool negated)
    {
      gfA binary;
      gSe logicalOperator;
      geB<AAh> leftFilters;
      bool leftHandled, rightHandled;
      bool result;
      bool skip = !(expression is gfA);
      if (!skip)
      {
        binary = (gfA) expression;
        logicalOperator = binary.j();
        leftFilters = new geB<AAh>();
        leftHandled = false;
        rightHandled = false;
        // Only AND is split. Any other logical operator is recorded whole for local evaluation.
        skip = !(logicalOperator == gSe.And);
        if (!skip)
        {
          leftHandled = yz(binary.P(), leftFilters, negated);
          rightHandled = yz(binary.e(), filters, negated);
        }
        else
        {
          cve.Add(new Aem(expression, gLB.Unsupported));
        }
        // This is true only if both sides of the AND were handled. For any other operator both
        // flags stay false, so the result is false.
        result = !rightHandled ? false : leftHandled;
      }
      else
      {
        skip = !(expression is gfW);
        if (!skip)
        {
          result = yz(((gfW) expression).R(), filters, true);
        }
        else
        {
          gfm comparison = (gfm) expression;
          skip = !(comparison.g() is gfV);
          if (!skip)
          {
            string functionName = comparison.F().ToUpper();
            skip = !functionName.Equals("CONTAINS");
            if (!skip)
            {
              result = Y(comparison);
            }
            else
            {
              result = this.c(comparison);
            }
          }
          else
          {
            gtO comparisonOperator = comparison.LL();
            hQ left = new hQ();
            hQ right = new hQ();
            skip = !(comparisonOperator == gtO.In);
            if (!skip)
            {
              // The base C handles no IN list and returns false without logging, so the outcome is
              // left to subclasses.
              result = C(comparison, left, right, this.B, comparisonOperator, "other:internalname", comparison.LJ());
            }
            else
            {
              skip = !yf.x(comparison, left, right, this.B, comparisonOperator, "other:internalname");
              if (!skip)
              {
                result = O(comparisonOperator, left, right, negated, expression);
              }
              else
              {
                cve.Add(new Aem(expression, gLB.Unsupported));
                result = false;
              }
            }
          }
        }
      }
      return result;
    }
    public virtual bool C(gfm comparison, hQ left, hQ right, Vf columns, gtO comparisonOperator, string nameProperty, string text)
    {
      bool result = false;
      return result;
    }
    public virtual bool j(gtO comparisonOperator, hQ left, hQ right, bool negated)
    {
      bool handled = true;
      bool result;
      // A filter is only sent when it is not negated and the column is filterable and lists this
      // operator. The key is the lower-case column name; a repeated column is not sent again.
      bool supported = !negated && tX.DG(left.N.fr("other:filterable"), false) && yf.Bp(left.N.fr("other:supportedoperators"), comparisonOperator) && filteredNames.Add(left.N.M().ToLower());
      if (!supported)
      {
        handled = false;
      }
      else
      {
        this.p.R(left.N.M().ToLower(), new AAh(left.e, right.e, comparisonOperator, left.N));
      }
      result = handled;
      return result;
    }
    /// <summary>
    /// Wraps j. A condition that j refuses is added to cve for local evaluation, and the caller
    /// still gets false.
    /// </summary>
    public virtual bool O(gtO comparisonOperator, hQ left, hQ right, bool negated, gWi expression)
    {
      bool handled = this.j(comparisonOperator, left, right, negated);
      bool skip = handled;
      if (!skip)
      {
        cve.Add(new Aem(expression, gLB.Unsupported));
      }
      bool result = handled;
      return result;
    }
    public virtual bool c(gfm comparison)
    {
      bool result = false;
      return result;
    }
    /// <summary>
    /// Reads CONTAINS(column, value) compared with a boolean. Argument 0 is resolved as a column
    /// through other:filtername and argument 1 as a literal; the compared value defaults to true
    /// through tX.DG. For CONTAINS(Summary,'x') = false the expected flag is false, so O gets
    /// negated true and the condition is not sent.
    /// </summary>
    public virtual bool Y(gfm comparison)
    {
      hQ left = new hQ();
      hQ right = new hQ();
      gWR<gWi> arguments = ((gfV) comparison.g()).t();
      yf.X((gfR) arguments.o(0), left, this.B, "other:filtername");
      yf.D((gcQ) arguments.o(1), right);
      bool expected = tX.DG((string) ((gcQ) comparison.q()).v(), true);
      bool result = O(gtO.Contains, left, right, !expected, comparison);
      return result;
    }
    public virtual bool sE(gSR orderItem)
    {
      bool result = true;
      return result;
    }
    public virtual bool u(gWi expression)
    {
      bool result = true;
      return result;
    }
    public virtual bool F(gWi expression)
    {
      bool result = true;
      return result;
    }
    public void v(gWS statement)
    {
      cux = statement;
    }
    public void g(Vf columns)
    {
      this.B = columns;
    }
    public virtual void P(gVW table)
    {
      cuz = table;
    }
    public void x(string value)
    {
      y = value;
    }
    public void k(gcX statementType)
    {
      cuy = statementType;
    }
    public virtual void b(string value)
    {
      cvc = value;
    }
    public virtual void od(int value)
    {
      cvd = value;
    }
    public string e()
    {
      string result = J;
      return result;
    }
    public UgZ<string, AAh> l()
    {
      UgZ<string, AAh> result = this.p;
      return result;
    }
    public geB<Aem> q()
    {
      geB<Aem> result = cve;
      return result;
    }
    /// <summary>
    /// Builds a query string from each parameter's u() and its A() passed through tX.oN. For
    /// example, pairs a/1 and b/2 give "?a=1&amp;b=2", and no pairs give an empty string with no
    /// question mark.
    /// </summary>
    public virtual string oo(geB<AAh> parameters)
    {
      ULc query = new ULc();
      int count = parameters.fN();
      string pair, result;
      bool skip = count <= 0;
      if (!skip)
      {
        query.dJ("?");
      }
      for (int index = 0; index < count; index++)
      {
        pair = parameters.BQ(index).u() + "=" + tX.oN(parameters.BQ(index).A());
        query.dJ(index == count - 1 ? pair : pair + "&");
      }
      result = query.ToString();
      return result;
    }
  }
}
