/*
 * Evaluates one SQL comparison condition on pairs of values and renders it back as SQL text,
 * alongside a typed wrapper over a non-generic hashtable and a lock-guarded cache keyed by node.
 * SqlCondition picks a ComparisonStrategy in its constructor from the expression's operator kind,
 * or InSetStrategy when the expression is an OuterJoin. Bind must run before any values are
 * compared, because it calls the strategy's Prepare, which builds operator state such as the LIKE
 * regex and decides whether every row matches. At evaluation, CombineValues and CompareValues both
 * pass two values to the strategy's Check, which settles the match-all and unknown cases before
 * the operator's own ComputeResult runs.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
namespace DataProvider {
  /// <summary>
  /// Adds typed accessors over Hashtable by casting keys to object on the way in and casting stored
  /// objects to TKey or TValue on the way out.
  /// </summary>
  internal class TypedHashtable<TKey, TValue>:System.Collections.Hashtable {
    public TValue Lookup(TKey b) {
      TValue d = (TValue)base[(object)b];
      return d;
    }
    /// <summary>
    /// Stores the new value and returns whatever the key held before, or default(TValue) when the
    /// key was absent or held null.
    /// </summary>
    public TValue Replace(TKey b, TValue d) {
      object e = base[(object)b];
      base[(object)b]=(object)d;
      TValue f, h;
      if (e!=null) {
        h=(TValue)e;
      }
      else {
        TValue g;
        g=default(TValue);
        h=g;
      }
      f=h;
      return f;
    }
    /// <summary>
    /// Reads the value before removing the key, so the caller gets back what was removed.
    /// </summary>
    public TValue RemoveKey(TKey b) {
      TValue d = (TValue)base[(object)b];
      base.Remove((object)b);
      TValue e = d;
      return e;
    }
    public int ItemCount() {
      int b = base.Count;
      return b;
    }
    /// <summary>
    /// Copies the keys into a new ArrayList first, so the returned enumerator does not depend on
    /// the live key collection.
    /// </summary>
    public ItemEnumerator KeyList() {
      ItemEnumerator b = new ItemEnumerator(new System.Collections.ArrayList(base.Keys));
      ItemEnumerator d = b;
      return d;
    }
    /// <summary>
    /// Returns a new List snapshot, so later changes to the table do not show up in the result.
    /// </summary>
    public System.Collections.Generic.ICollection<TKey> KeyCollection() {
      System.Collections.Generic.List<TKey> b = new System.Collections.Generic.List<TKey>();
      foreach (object d in base.Keys) {
        b.Add((TKey)d);
      }
      System.Collections.Generic.ICollection<TKey> e = b;
      return e;
    }
    public System.Collections.Generic.ICollection<TValue> ValueCollection() {
      System.Collections.Generic.List<TValue> b = new System.Collections.Generic.List<TValue>();
      foreach (object d in base.Values) {
        b.Add((TValue)d);
      }
      System.Collections.Generic.ICollection<TValue> e = b;
      return e;
    }
    public override object Clone() {
      ColumnConverter b = new ColumnConverter();
      System.Collections.IDictionaryEnumerator d = GetEnumerator();
      while (d.MoveNext()) {
        b.Add(d.Key, d.Value);
      }
      object e = b;
      return e;
    }
    public TypedHashtable() {
    }
  }
  /// <summary>
  /// Caches SqlValue results per node, with reads and writes serialized on one lock.
  /// </summary>
  internal class LockedQueryCache:TypedHashtable<string, SqlValue> {
    /// <summary>
    /// The lock is static, so every instance of this cache waits on the same lock object.
    /// </summary>
    static object cacheLock = new object();
    /// <summary>
    /// Joins name and qualifier with "-&gt;" and lowercases the result, so lookups ignore case; a
    /// node named "Orders" with qualifier "Id" gives "orders-&gt;id".
    /// </summary>
    static string BuildKey(INode b) {
      string d = b.GetName() + "->" + b.GetQualifier();
      string e = d.ToLower();
      return e;
    }
    /// <summary>
    /// Returns null both for a null node and for a key that is not cached, so callers cannot tell
    /// these cases apart.
    /// </summary>
    public SqlValue Find(INode b) {
      string d;
      SqlValue e;
      bool f = !(b == null);
      if (!f) {
        e=null;
      }
      else {
        d=BuildKey(b);
        object g;
        System.Threading.Monitor.Enter(g=cacheLock);
        try {
          // The ContainsKey check runs under the same lock as Lookup, so no Store can slip in
          // between the two calls.
          e=ContainsKey((object)d)? Lookup(d):null;
        }
        finally {
          System.Threading.Monitor.Exit(g);
        }
      }
      return e;
    }
    /// <summary>
    /// A null node is silently ignored, and an existing entry for the same key is overwritten.
    /// </summary>
    public void Store(INode b, SqlValue d) {
      string e;
      bool f = !(b == null);
      if (!f) {
        return;
      }
      e=BuildKey(b);
      object g;
      System.Threading.Monitor.Enter(g=cacheLock);
      try {
        Replace(e, d);
      }
      finally {
        System.Threading.Monitor.Exit(g);
      }
    }
    /// <summary>
    /// Reads the count without taking the lock.
    /// </summary>
    public bool HasEntries() {
      bool b = ItemCount()>0;
      return b;
    }
    public LockedQueryCache() {
    }
  }
  internal class SqlCondition:SqlExpressionBase, INode, IObjectSink {
    BinaryExpression expression;
    SqlCondition.ComparisonStrategy strategy;
    string tableName;
    bool outerJoined;
    /// <summary>
    /// The table name comes from the join clause when one is given; otherwise it stays null, and
    /// that null feeds GetName and IsCorrelated.
    /// </summary>
    public SqlCondition(BinaryExpression e, INode f, JoinClause g, bool h):base(e.dR(), f) {
      expression = e;
      Track(e);
      TableRef i;
      i = g==null? null:g.l();
      tableName=i==null? null:i.M();
      outerJoined=h;
      OperatorKind k;
      // An OuterJoin expression always uses set membership, whatever its operator kind; every
      // other kind maps to one strategy, and unlisted kinds fall to UnknownStrategy.
      if (IsRootComparison()) {
        strategy = new SqlCondition.InSetStrategy();
      }
      else {
        k = expression.dU();
        if (k == OperatorKind.Equal || k == OperatorKind.DoubleEqual) {
          strategy = new SqlCondition.EqualStrategy();
        }
        else if (k == OperatorKind.Greater) {
          strategy = new SqlCondition.GreaterStrategy();
        }
        else if (k == OperatorKind.GreaterOrEqual) {
          strategy = new SqlCondition.GreaterOrEqualStrategy();
        }
        else if (k == OperatorKind.Less) {
          strategy = new SqlCondition.LessStrategy();
        }
        else if (k == OperatorKind.LessOrEqual) {
          strategy = new SqlCondition.LessOrEqualStrategy();
        }
        else if (k == OperatorKind.NotEqual) {
          strategy = new SqlCondition.NotEqualStrategy();
        }
        else if (k == OperatorKind.NullSafeEqual) {
          strategy = new SqlCondition.EqualIgnoringNullStrategy();
        }
        else if (k == OperatorKind.IsNull) {
          strategy = new SqlCondition.IsNullStrategy();
        }
        else if (k == OperatorKind.Like) {
          strategy = new SqlCondition.LikeStrategy();
        }
        else if (k == OperatorKind.In) {
          strategy = new SqlCondition.InEnumerableStrategy();
        }
        else if (k == OperatorKind.NotIn) {
          strategy = new SqlCondition.NotInEnumerableStrategy();
        }
        else {
          strategy = new SqlCondition.UnknownStrategy();
        }
      }
    }
    public OperatorKind GetOperator() {
      OperatorKind e = expression.dU();
      return e;
    }
    public bool IsRootComparison() {
      bool e = expression is OuterJoin;
      return e;
    }
    /// <summary>
    /// Binds the base first and then prepares the strategy with the schema accessor and the results
    /// of B() and E(); LikeStrategy needs this step to build its regex before Check is called.
    /// </summary>
    public override void Bind(ITreeContext e) {
      base.Bind(e);
      strategy.Prepare(this, e.GetSchemaAccessor(), B(), E());
    }
    public override bool IsDistinct() {
      bool e = true;
      return e;
    }
    public override bool IsOuterJoined() {
      bool e = base.IsOuterJoined()||outerJoined;
      return e;
    }
    public override bool IsCorrelated() {
      // A condition tied to a join table counts as correlated even when the base says otherwise,
      // and this stops Prepare from setting match-all.
      bool e = tableName!=null||base.IsCorrelated();
      return e;
    }
    public override string GetName() {
      string e = tableName;
      return e;
    }
    /// <summary>
    /// Only an OuterJoin whose E() is an InFilter gets the column-plus-IN text; every other
    /// condition is rendered by BuildIndex on the whole expression.
    /// </summary>
    internal SqlCondition2 ToSql(ExpressionGroups e) {
      ChildNode f;
      System.Nullable<bool> g;
      string h;
      TextBuilder i;
      SqlDialect2 k;
      if (IsRootComparison()) {
        f=E();
        if (f is InFilter) {
          g=default(System.Nullable<bool>);
          h=((InFilter)f).GetSql(e);
          // When the filter yields no SQL, the output becomes "<column> IN (NULL)" with the flag
          // set to false; otherwise the flag has no value.
          if (h==null) {
            g=new System.Nullable<bool>(false);
            h="IN (NULL)";
          }
          i=new TextBuilder();
          k=SqlDialect2.CreateDefault();
          i.tx(k.BuildColumnReference(expression.ih()));
          i.tx(" ").tx(h);
          return new SqlCondition2(i.ToString(), g);
        }
      }
      return new SqlCondition2(SqlDialect2.CreateDefault().BuildIndex(expression));
    }
    /// <summary>
    /// Both value hooks end here, so each comparison goes through the strategy chosen in the
    /// constructor.
    /// </summary>
    protected override IListItem CombineValues(IListItem e, IListItem f) {
      IListItem g = strategy.Check(e, f);
      return g;
    }
    protected override IListItem CompareValues(IListItem e, IListItem f) {
      IListItem g = CombineValues(e, f);
      return g;
    }
    static char EscapeChar = '\\';
    /// <summary>
    /// Matches braces, parentheses, square brackets, dot, plus, star, question mark, caret, dollar
    /// and pipe; the percent sign, the underscore and the backslash are left unescaped.
    /// </summary>
    static System.Text.RegularExpressions.Regex RegexSpecialChars = new System.Text.RegularExpressions.Regex("[\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");
    abstract class ComparisonStrategy {
      protected abstract StepOutcome ComputeResult(IListItem p0, IListItem p1);
      bool matchesAll = false;
      protected virtual bool IsUnknown(IListItem e, IListItem f) {
        bool h = e.IsNull()||f.IsNull();
        return h;
      }
      /// <summary>
      /// The checks run in a fixed order: match-all returns StepOutcome.S without reading the
      /// values, then an unknown pair returns StepOutcome.i, and only then does ComputeResult run.
      /// </summary>
      public RowMarkers Check(IListItem e, IListItem f) {
        RowMarkers h;
        bool i = !matchesAll;
        if (!i) {
          h=StepOutcome.S;
        }
        else {
          i=!this.IsUnknown(e, f);
          if (!i) {
            h=StepOutcome.i;
          }
          else {
            h=this.ComputeResult(e, f);
          }
        }
        return h;
      }
      /// <summary>
      /// Configure runs first, so an exception it throws leaves matchesAll unchanged. Match-all is
      /// set when either side is a pseudo column and the condition is neither correlated nor
      /// outer-joined.
      /// </summary>
      public void Prepare(ChildNode e, ColumnList f, ChildNode h, ChildNode i) {
        Configure(f, h, i);
        matchesAll=(h.IsPseudoColumn()||i.IsPseudoColumn())&&(!e.IsCorrelated()&&!e.IsOuterJoined());
      }
      public virtual void Configure(ColumnList e, ChildNode f, ChildNode h) {
      }
    }
    sealed class GreaterStrategy:SqlCondition.ComparisonStrategy {
      protected override StepOutcome ComputeResult(IListItem e, IListItem f) {
        StepOutcome h = e.CompareTo(f)>0? StepOutcome.S:StepOutcome.f;
        return h;
      }
    }
    sealed class GreaterOrEqualStrategy:SqlCondition.ComparisonStrategy {
      protected override StepOutcome ComputeResult(IListItem e, IListItem f) {
        StepOutcome h = e.CompareTo(f)>=0? StepOutcome.S:StepOutcome.f;
        return h;
      }
    }
    class EqualStrategy:SqlCondition.ComparisonStrategy {
      protected override StepOutcome ComputeResult(IListItem e, IListItem f) {
        StepOutcome h = e.CompareTo(f)==0? StepOutcome.S:StepOutcome.f;
        return h;
      }
    }
    sealed class NotEqualStrategy:SqlCondition.ComparisonStrategy {
      protected override StepOutcome ComputeResult(IListItem e, IListItem f) {
        StepOutcome h = e.CompareTo(f)==0? StepOutcome.f:StepOutcome.S;
        return h;
      }
    }
    sealed class LessStrategy:SqlCondition.ComparisonStrategy {
      protected override StepOutcome ComputeResult(IListItem e, IListItem f) {
        StepOutcome h = e.CompareTo(f)<0? StepOutcome.S:StepOutcome.f;
        return h;
      }
    }
    sealed class LessOrEqualStrategy:SqlCondition.ComparisonStrategy {
      protected override StepOutcome ComputeResult(IListItem e, IListItem f) {
        StepOutcome h = e.CompareTo(f)<=0? StepOutcome.S:StepOutcome.f;
        return h;
      }
    }
    /// <summary>
    /// Inherits equality but never reports unknown, so CompareTo is called even when one or both
    /// values are null.
    /// </summary>
    sealed class EqualIgnoringNullStrategy:SqlCondition.EqualStrategy {
      protected override bool IsUnknown(IListItem e, IListItem f) {
        bool h = false;
        return h;
      }
    }
    sealed class IsNullStrategy:SqlCondition.ComparisonStrategy {
      protected override bool IsUnknown(IListItem e, IListItem f) {
        bool h = false;
        return h;
      }
      /// <summary>
      /// Only the left value is tested; the right value is ignored.
      /// </summary>
      protected override StepOutcome ComputeResult(IListItem e, IListItem f) {
        StepOutcome h = e.IsNull()? StepOutcome.f:StepOutcome.S;
        return h;
      }
    }
    sealed class LikeStrategy:SqlCondition.ComparisonStrategy {
      System.Text.RegularExpressions.Regex pattern;
      string EscapeRegex(string e) {
        string f = SqlCondition.RegexSpecialChars.Replace(e, "\\$0");
        return f;
      }
      /// <summary>
      /// For example, "a_b%" becomes "^a.b.*$", and "[abc]%" is escaped to "\[abc\]%" and then
      /// turned back into "^[abc].*$", so bracket character classes pass through to the regex.
      /// </summary>
      string LikeToRegex(string e) {
        e=EscapeRegex(e);
        e=e.Replace("%", ".*");
        e=e.Replace("_", ".");
        e=e.Replace(SqlCondition.EscapeChar + "[", "[");
        e=e.Replace(SqlCondition.EscapeChar + "]", "]");
        e=e.Replace(SqlCondition.EscapeChar + "^", "^");
        string f = "^"+e+"$";
        return f;
      }
      public override void Configure(ColumnList e, ChildNode f, ChildNode h) {
        string i, k;
        bool o = h.IsResolvable()&&!h.IsNull();
        if (!o) {
          throw new System.Exception("Absent LIKE pattern");
        }
        i=h.GetRawValue().ToString();
        k=LikeToRegex(i);
        // IgnoreCase makes matching case-insensitive, and Singleline lets "." match newlines, so
        // "%" also spans multi-line text; the anchors require the whole string to match.
        pattern=new System.Text.RegularExpressions.Regex(k, System.Text.RegularExpressions.RegexOptions.IgnoreCase|System.Text.RegularExpressions.RegexOptions.Singleline);
      }
      /// <summary>
      /// Only a null left value is unknown; the right side is the pattern already compiled in
      /// Configure.
      /// </summary>
      protected override bool IsUnknown(IListItem e, IListItem f) {
        bool h = e.IsNull();
        return h;
      }
      protected override StepOutcome ComputeResult(IListItem e, IListItem f) {
        StepOutcome h = pattern.IsMatch(e.GetRawValue().ToString())? StepOutcome.S:StepOutcome.f;
        return h;
      }
    }
    class InEnumerableStrategy:SqlCondition.ComparisonStrategy {
      protected override bool IsUnknown(IListItem e, IListItem f) {
        bool h = false;
        return h;
      }
      /// <summary>
      /// Returns false when the right side is not a CompositeCondition; otherwise it walks the
      /// cursor, stops at the first element equal to the left value, and disposes the cursor on
      /// every exit.
      /// </summary>
      protected virtual bool ContainsMatch(IListItem e, IListItem f) {
        if (!(f is CompositeCondition)) {
          return false;
        }
        Cursor<IListItem> o = ((CompositeCondition)f).u();
        try {
          while (o.MoveNext()) {
            if (o.Current.CompareTo(e)==0) {
              return true;
            }
          }
        }
        finally {
          if (o!=null) {
            ((System.IDisposable)o).Dispose();
          }
        }
        return false;
      }
      protected override StepOutcome ComputeResult(IListItem e, IListItem f) {
        StepOutcome h = e.IsNull()||!this.ContainsMatch(e, f)? StepOutcome.f:StepOutcome.S;
        return h;
      }
    }
    sealed class InSetStrategy:SqlCondition.InEnumerableStrategy {
      /// <summary>
      /// Unlike its base, this strategy treats a null set as unknown, but a null left value still
      /// falls through to ComputeResult and yields StepOutcome.f.
      /// </summary>
      protected override bool IsUnknown(IListItem e, IListItem f) {
        bool h = f.IsNull();
        return h;
      }
      protected override bool ContainsMatch(IListItem e, IListItem f) {
        bool h = ((ValueSet)f).Contains(e);
        return h;
      }
    }
    sealed class NotInEnumerableStrategy:SqlCondition.InEnumerableStrategy {
      protected override StepOutcome ComputeResult(IListItem e, IListItem f) {
        // IsUnknown is inherited as false, so a null left value gives StepOutcome.f here rather
        // than StepOutcome.i.
        StepOutcome h = e.IsNull()||this.ContainsMatch(e, f)? StepOutcome.f:StepOutcome.S;
        return h;
      }
    }
    sealed class UnknownStrategy:SqlCondition.ComparisonStrategy {
      /// <summary>
      /// Check still returns StepOutcome.S first when match-all was set, so this line runs only for
      /// unmatched operators without match-all.
      /// </summary>
      protected override StepOutcome ComputeResult(IListItem e, IListItem f) {
        StepOutcome h = StepOutcome.i;
        return h;
      }
    }
  }
  internal class Assertions {
    /// <summary>
    /// Forwards with a null message, so both entry points share one path.
    /// </summary>
    public static void Assert(bool b) {
      AssertMessage(b, null);
    }
    public static void AssertMessage(bool b, string d) {
      d="Assertion error "+d==null? "":d;
    }
    public Assertions() {
    }
  }
}
