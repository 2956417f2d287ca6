/*
 * Translates a filter tree into field:value query text. BuildFilter walks composite nodes
 * recursively, and BuildColumnFilter handles single comparisons. A comparison becomes text only
 * when ShouldQuoteValue accepts its operator for the column's type code. Value text comes from
 * BuildRangeFilter, AppendValueList and FormatDate. Nodes that cannot be translated are recorded
 * in the issues list, and ToString translates rootFilter.
 */
namespace ConnectionProperties
{
  internal class QueryTranslator
  {

    protected internal readonly DataSource ServiceContext;
    private readonly FilterNode rootFilter;
    private ItemList2<FilterIssue> issues;

    protected internal virtual string BuildFilter(FilterNode b)
    {
      SqlTextBuilder e = new SqlTextBuilder();
      // Composite results are wrapped in parentheses. For example, And of a translated "f:x" and
      // an untranslatable node gives "(f:x)", while Or with any untranslatable side gives null for
      // the whole node.
      if (b is CompositeFilter)
      {
        CompositeFilter g = (CompositeFilter)b;
        e.SS("(");
        string h = BuildFilter(g.L());
        string o = BuildFilter(g.v());
        LogicalOperator p = g.K();
        if (p == LogicalOperator.And)
        {
       if (h == null && o == null)
       {
        return null;
       }
   
      if (h == null)
      {
       e.SS(o);
      }
      else
   {
          if (o == null)
        {
             e.SS(h);
        }
                else
            {
                       e.SS(h).SS(" AND ").SS(o);
      }
          }
        }
    else if (p == LogicalOperator.Or)
        {
      if (h == null || o == null)
      {
        return null;
      }
      e.SS(h).SS(" OR ").SS(o);
    }
    else
    {
      return null;
    }
        e.SS(")");
      }
      else if (b is ColumnFilter)
    {
        SqlTextBuilder q = BuildColumnFilter((ColumnFilter)b);
        if (q != null)
        {
             e.SS(q);
        }
      else
        {
              // An untranslatable comparison adds an Unsupported issue and contributes no text.
              issues.Add(new FilterIssue(b, IssueKind.Unsupported));
        }
      }
      else
      {
        issues.Add(new FilterIssue(b, IssueKind.Unsupported));
      }
      // Returns null instead of an empty string when nothing was written.
      return e.H() == 0 ? null : e.ToString();
    }

    protected internal virtual SqlTextBuilder BuildColumnFilter(ColumnFilter b)
    {
      SqlTextBuilder e = new SqlTextBuilder();
      ComparisonOperator g = b.D();
      ExpressionBuilder h = new ExpressionBuilder();
      ExpressionBuilder o = new ExpressionBuilder();
      // When TypeMapper.t fails, nothing is written, so the method returns null.
      if (TypeMapper.t(b, h, o, ServiceContext, g, ""))
      {
        int p = h.Ge().y();
        // Translation happens only if the other:filterableinlucine attribute allows it (true is
        // the fallback argument) and ShouldQuoteValue accepts the operator.
        bool q = PropertyNameValidator.Kp(h.Ge().hA("other:filterableinlucine"), true);
        if (q && ShouldQuoteValue(g, p, h.Ge().Ra()))
        {
       string r = h.Ge().hA("other:internalname");
       string s = BuildRangeFilter(o, p, g);
           // Type code 16 values are wrapped in quotes unless the operator is In, because
           // AppendValueList already quotes list items. For example, status with abc gives
           // status:"abc".
           if (p == 16 && g != ComparisonOperator.In)
           {
         e.SS(r).SS(":").SS("\"").SS(s).SS("\"");
       }
       else
       {
         e.SS(r).SS(":").SS(s);
       }
        }
        else
        {
       return null;
        }
      }
      return e.H() == 0 ? null : e;
    }
            
    /// <summary>
    /// Returns whether the operator can be translated for the type code. Codes 16 and flagged
    /// columns allow Equal, In and IsNotNull. Code 6 also allows the four ordering comparisons.
    /// Every other code allows only Equal and IsNotNull.
    /// </summary>
    protected internal bool ShouldQuoteValue(ComparisonOperator b, int e, bool g)
    {
      if (e == 16 || g)
      {
        switch(b)
        {
          case ComparisonOperator.Equal:
          case ComparisonOperator.In:
          case ComparisonOperator.IsNotNull:
            return true;
            
          default:
            return false;
        }
      }
    else if (e == 6)
      {
        switch (b)
        {
          case ComparisonOperator.Equal:
          case ComparisonOperator.In:
          case ComparisonOperator.GreaterThan:
          case ComparisonOperator.GreaterThanOrEqual:
          case ComparisonOperator.LessThan:
          case ComparisonOperator.LessThanOrEqual:
          case ComparisonOperator.IsNotNull:
            return true;
            
          default:
            return false;
        }
      }
      else
      {
        return b == ComparisonOperator.Equal || b == ComparisonOperator.IsNotNull;
      }
    }
    protected internal string BuildRangeFilter(ExpressionBuilder b, int e, ComparisonOperator g)
    {
      SqlTextBuilder q = new SqlTextBuilder();
      // A value list takes precedence over a single value.
      if (b.GJ() != null)
      {
        AppendValueList(b, q, e == 6);
      }
      else if (e == 6)
      {
        string p = b.Go();
        if (g == ComparisonOperator.GreaterThan)
    {
          // Open-ended ranges use * for the missing end; for example, GreaterThan gives "[X TO *]"
          // and LessThan gives "[* TO X]".
          q.SS("[").SS(FormatBound(p, e, true, true)).SS(" TO ").SS("*]");
        }
        else if (g == ComparisonOperator.GreaterThanOrEqual)
        {
      q.SS("[").SS(FormatBound(p, e, true, false)).SS(" TO ").SS("*]");
        }
    else if (g == ComparisonOperator.LessThanOrEqual)
    {
          q.SS("[*").SS(" TO ").SS(FormatBound(p, e, false, false)).SS("]");
        }
        else if (g == ComparisonOperator.LessThan)
    {
          q.SS("[*").SS(" TO ").SS(FormatBound(p, e, false, true)).SS("]");
        }
        else if (g == ComparisonOperator.Equal)
        {
          // Type code 6 operators not named here leave the text empty.
          q.SS(FormatDate(p, false, false));
        }
        else if (g == ComparisonOperator.IsNotNull)
    {
          q.SS("[* TO *]");
        }
  }
      else
      {
        if (g == ComparisonOperator.IsNotNull)
        {
          q.SS("[* TO *]");
        }
        else
    {
          q.SS(b.Go());
        }
      }
      return q.ToString();
    }
    /// <summary>
    /// One value gives "v" in quotes. Several values give ("a" OR "b"). With g true, each value
    /// goes through FormatDate first.
    /// </summary>
    private static void AppendValueList(ExpressionBuilder b, SqlTextBuilder e, bool g)
    {
      int h = b.GJ().Ap();
      if (h == 1)
      {
        e.SS("\"").SS(g ? FormatDate(b.GJ().Ik(0), false, false) : b.GJ().Ik(0)).SS("\"");
        return;
      }
      e.SS("(");
      int o = 0;
    
    while (o < b.GJ().Ap())
    {
      string p = b.GJ().Ik(o);
      if (o != 0)
      {
            e.SS(" OR ");
      }
      e.SS("\"").SS(g ? FormatDate(p, false, false) : p).SS("\"");
      o++;
    }
    e.SS(")");
    }
        
    public override string ToString()
    {
      try
      {
        return BuildFilter(rootFilter);
      }
      catch (QueueException)
      {
        // A QueueException raised during translation makes the whole result null.
        return null;
      }
    }
    private static string FormatBound(string b, int e, bool g, bool h)
    {
      string o;
      if (e == 6)
      {
        o = FormatDate(b, g, h);
      }
      else
      {
        o = b;

      }
      return o;
    }
    /// <summary>
    /// The first component of the value from Yk is written as it is, and the next five are padded
    /// to two digits. For example, components 2021, 3, 7, 9, 5 and 0 give 20210307090500.
    /// </summary>
    private static string FormatDate(string b, bool e, bool g)
    {
      DateTimeValue h = DateTimeValue.O(b, false, true);
      DateTimeValue o = h.Yk();
      if (g)
      {
        h.fU(!e ? -1 : 1);
      }
      SqlTextBuilder p = new SqlTextBuilder();
      p.SS((object)o.j()).SS(PadTwoDigits(o.a())).SS(PadTwoDigits(o.M())).SS(PadTwoDigits(o.KH())).SS(PadTwoDigits(o.KK())).SS(PadTwoDigits(o.KF()));
      string q = p.ToString();
      return q;
    }
    private static string PadTwoDigits(int b)
    {
      string e = string.Concat((object)b);
      // Only single-character text gets a leading zero, so 7 gives 07 and 12 stays 12.
      string g = e.Length == 1 ? "0" + e : e;
      return g;
    }
    
  }
}
