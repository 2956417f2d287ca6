/*
 * Represents constraints on sort keys as atoms, each holding a key, a comparison kind and a mode,
 * and groups them into conjunctions (lists of atoms) and disjunctions (lists of conjunctions tied
 * to one domain key). Two atoms are combined by looking up a rule in a 6×6 table indexed by the
 * ranks of their kinds. A rule returns the surviving atoms, a new equality atom, or an empty array
 * when the pair cannot both hold. Conjunction.Simplify sorts the mergeable atoms and folds them
 * through that table. Disjunction filters conjunctions by mode, combines them, simplifies them
 * when the mode is gq, and can print the result as a formula string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using QueryEngine;



namespace QueryEngine
{
/// <summary>
/// A single bound: the inherited value is the key being constrained, kind is the comparison, and
/// mode is the level tested by SetValue.
/// </summary>
internal class Atom : QueryEngine.ValueHolder<QueryEngine.SortKey>
{
  /// <summary>
  /// Orders atoms first by the record behind their key, then by kind rank, so atoms on the same
  /// record with different kinds stay distinct.
  /// </summary>
  public sealed class AtomComparer : QueryEngine.ComparerBase, System.Collections.Generic.IComparer<QueryEngine.Atom>
  {
    private QueryEngine.ComparerSource source;
    public AtomComparer(QueryEngine.ComparerSource source)
    {
      this.source = source;
    }
    public QueryEngine.ComparerSource GetPolicy()
    {
      return source;
    }
    /// <summary>
    /// Identical references give 0 straight away. Otherwise lD decides, and on a tie the rank
    /// difference decides; for example, le (1) against gt (4) on the same record gives 1 - 4 = -3.
    /// </summary>
    public int Compare(QueryEngine.Atom b, QueryEngine.Atom c)
    {
      if (b == c) return 0;
      QueryEngine.Record lhs = b.GetScope().X();
      QueryEngine.Record rhs = c.GetScope().X();
      int d = lhs.lD(rhs, source);
      if (d != 0)
        return lhs.lD(rhs, source);
      return b.GetRank() - c.GetRank();
    }
  }

  /// <summary>
  /// Base for the pairwise merge rules; each subclass decides which of two atoms survive once their
  /// keys are compared.
  /// </summary>
  protected abstract class MergeRule
  {
    protected abstract Atom[] MergePair(Atom b, Atom c);
    /// <summary>
    /// A d of int.MinValue is treated as "no version": the pair is returned as is, and neither
    /// scope is touched. Otherwise both scopes get version d before the rule runs, so the rule's
    /// CompareTo calls come after that update.
    /// </summary>
    public static Atom[] Combine(Atom b, Atom c, int d, QueryEngine.ComparerSource e)
    {
      if (d == int.MinValue)
      {
        Atom[] result = new Atom[2];
        result[0] = b;
        result[1] = c;
        return result;
      }
      b.GetScope().SetVersion(d, e);
      c.GetScope().SetVersion(d, e);
      // The row is b's rank and the column is c's rank; for example, b of kind le (1) and c of
      // kind ge (3) select SplitOnEqualSwapped.
      return Atom.mergeTable[b.GetRank()][c.GetRank()].MergePair(b, c);
    }
  }

  /// <summary>
  /// Keeps both atoms unchanged; it fills every cell that involves rank 5 and is the base class of
  /// most other rules.
  /// </summary>
  protected class PairRule : Atom.MergeRule
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      Atom[] result;
      result = new Atom[2] { b, c };
      return result;
    }
    public static Atom.MergeRule Instance = new Atom.PairRule();
  }

  /// <summary>
  /// Keeps b only when both keys compare equal, otherwise returns an empty array, which Simplify
  /// treats as a contradiction.
  /// </summary>
  protected sealed class KeepIfEqual : Atom.MergeRule
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      int num = b.GetScope().CompareTo(c.GetScope());
      Atom[] result;
      if (num == 0)
        result = new Atom[1] { b };
      else
        result = new Atom[0];
      return result;
    }
    public static Atom.MergeRule Instance = new Atom.KeepIfEqual();
  }

  /// <summary>
  /// Returns whichever atom has the greater key, with b winning a tie.
  /// </summary>
  protected class KeepLarger : Atom.PairRule
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      int num = b.GetScope().CompareTo(c.GetScope());
      Atom[] result;
      result = new Atom[1] { num >= 0 ? b : c };
      return result;
    }
    public static Atom.MergeRule Instance22 = new Atom.KeepLarger();
  }

  /// <summary>
  /// Returns whichever atom has the smaller key, with b winning a tie.
  /// </summary>
  protected class KeepSmaller : Atom.PairRule
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      int num = b.GetScope().CompareTo(c.GetScope());
      Atom[] result;
      result = new Atom[1] { num <= 0 ? b : c };
      return result;
    }
    public static Atom.MergeRule Instance = new Atom.KeepSmaller();
  }

  /// <summary>
  /// Behaves exactly like KeepLarger; it only supplies a separate instance for its own table cell.
  /// </summary>
  protected sealed class KeepLargerAlias : Atom.KeepLarger
  {
    public static Atom.MergeRule Instance23 = new Atom.KeepLargerAlias();
  }

  /// <summary>
  /// Behaves exactly like KeepSmaller; it only supplies a separate instance for its own table cell.
  /// </summary>
  protected sealed class KeepSmallerAlias : Atom.KeepSmaller
  {
    public static Atom.MergeRule Instance24 = new Atom.KeepSmallerAlias();
  }

  /// <summary>
  /// Empty when b's key is below c's, otherwise keeps only b.
  /// </summary>
  protected class DropIfLess : Atom.PairRule
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      int num = b.GetScope().CompareTo(c.GetScope());
      Atom[] result;
      if (num < 0)
        result = new Atom[0];
      else
        result = new Atom[1] { b };
      return result;
    }
    public static Atom.MergeRule Instance11 = new Atom.DropIfLess();
  }

  /// <summary>
  /// Empty when b's key is above the other key, otherwise keeps only b.
  /// </summary>
  protected class DropIfGreater : Atom.PairRule
  {
    protected override Atom[] MergePair(Atom b, Atom d)
    {
      int num = b.GetScope().CompareTo(d.GetScope());
      Atom[] result;
      if (num > 0)
        result = new Atom[0];
      else
        result = new Atom[1] { b };
      return result;
    }
    public static Atom.MergeRule Instance2 = new Atom.DropIfGreater();
  }

  /// <summary>
  /// Empty when b's key is at or below c's, otherwise keeps only b.
  /// </summary>
  protected class DropIfNotGreater : Atom.PairRule
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      int num = b.GetScope().CompareTo(c.GetScope());
      Atom[] result;
      if (num <= 0)
        result = new Atom[0];
      else
        result = new Atom[1] { b };
      return result;
    }
    public static Atom.MergeRule Instance4 = new Atom.DropIfNotGreater();
  }

  /// <summary>
  /// Empty when b's key is at or above c's, otherwise keeps only b.
  /// </summary>
  protected class DropIfNotLess : Atom.PairRule
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      int num = b.GetScope().CompareTo(c.GetScope());
      Atom[] result;
      if (num >= 0)
        result = new Atom[0];
      else
        result = new Atom[1] { b };
      return result;
    }
    public static Atom.MergeRule Instance18 = new Atom.DropIfNotLess();
  }

  /// <summary>
  /// Each Swapped rule calls its base with the arguments reversed, so the comparison runs c against
  /// b and the atom kept is c rather than b.
  /// </summary>
  protected sealed class DropIfLessSwapped : Atom.DropIfLess
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      Atom[] result = base.MergePair(c, b);
      return result;
    }
    public static Atom.MergeRule Instance12 = new Atom.DropIfLessSwapped();
  }

  /// <summary>
  /// On equal keys the two bounds collapse into one new eq atom on b's key with mode gq. If b is
  /// above c the result is empty, and if b is below c both atoms are kept.
  /// </summary>
  protected class SplitOnEqual : Atom.PairRule
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      int num = b.GetScope().CompareTo(c.GetScope());
      if (num == 0)
        return new Atom[1] { new Atom(b.GetScope(), QueryEngine.AtomKind.eq, QueryEngine.MergeMode.gq) };
      Atom[] result;
      if (num >= 0)
        result = new Atom[0];
      else
        result = new Atom[2] { b, c };
      return result;
    }
    public static Atom.MergeRule Instance20 = new Atom.SplitOnEqual();
  }

  /// <summary>
  /// Returns c when b's key is at or below c's, otherwise b, so the atom with the greater key
  /// survives and c wins a tie.
  /// </summary>
  protected class PickSmaller : Atom.PairRule
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      int num = b.GetScope().CompareTo(c.GetScope());
      Atom[] result;
      if (num <= 0)
        result = new Atom[1] { c };
      else
        result = new Atom[1] { b };
      return result;
    }
    public static Atom.MergeRule Instance3 = new Atom.PickSmaller();
  }

  /// <summary>
  /// Keeps both atoms only when b's key is strictly below c's, otherwise returns empty.
  /// </summary>
  protected class KeepBothIfLess : Atom.PairRule
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      int num = b.GetScope().CompareTo(c.GetScope());
      Atom[] result;
      if (num >= 0)
        result = new Atom[0];
      else
        result = new Atom[2] { b, c };
      return result;
    }
    public static Atom.MergeRule Instance9 = new Atom.KeepBothIfLess();
  }

  protected sealed class DropIfGreaterSwapped : Atom.DropIfGreater
  {
    protected override Atom[] MergePair(Atom b, Atom d)
    {
      Atom[] result = base.MergePair(d, b);
      return result;
    }
    public static Atom.MergeRule Instance17 = new Atom.DropIfGreaterSwapped();
  }

  protected sealed class SplitOnEqualSwapped : Atom.SplitOnEqual
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      Atom[] result = base.MergePair(c, b);
      return result;
    }
    public static Atom.MergeRule Instance21 = new Atom.SplitOnEqualSwapped();
  }

  /// <summary>
  /// Keeps both atoms only when b's key is strictly above c's, otherwise returns empty.
  /// </summary>
  protected class KeepBothIfGreater : Atom.PairRule
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      int num = b.GetScope().CompareTo(c.GetScope());
      Atom[] result;
      if (num <= 0)
        result = new Atom[0];
      else
        result = new Atom[2] { b, c };
      return result;
    }
    public static Atom.MergeRule Instance15 = new Atom.KeepBothIfGreater();
  }

  /// <summary>
  /// Returns b only when b's key is strictly below c's, otherwise c, so the smaller key survives
  /// and c wins a tie.
  /// </summary>
  protected class PickFirstIfLess : Atom.PairRule
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      int num = b.GetScope().CompareTo(c.GetScope());
      Atom[] result;
      result = new Atom[1] { num >= 0 ? c : b };
      return result;
    }
    public static Atom.MergeRule Instance13 = new Atom.PickFirstIfLess();
  }

  protected sealed class DropIfNotGreaterSwapped : Atom.DropIfNotGreater
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      Atom[] result = base.MergePair(c, b);
      return result;
    }
    public static Atom.MergeRule Instance8 = new Atom.DropIfNotGreaterSwapped();
  }

  protected sealed class PickSmallerSwapped : Atom.PickSmaller
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      Atom[] result = base.MergePair(c, b);
      return result;
    }
    public static Atom.MergeRule Instance7 = new Atom.PickSmallerSwapped();
  }

  protected sealed class KeepBothIfGreaterSwapped : Atom.KeepBothIfGreater
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      Atom[] result = base.MergePair(c, b);
      return result;
    }
    public static Atom.MergeRule Instance16 = new Atom.KeepBothIfGreaterSwapped();
  }

  /// <summary>
  /// Despite its name, this keeps both atoms when c's key is strictly below d's and returns empty
  /// otherwise, the same outcome as KeepBothIfLess.
  /// </summary>
  protected class KeepBothIfAtLeast : Atom.PairRule
  {
    protected override Atom[] MergePair(Atom c, Atom d)
    {
      int num = c.GetScope().CompareTo(d.GetScope());
      Atom[] result;
      if (num < 0)
        result = new Atom[2] { c, d };
      else
        result = new Atom[0];
      return result;
    }
    public static Atom.MergeRule Instance5 = new Atom.KeepBothIfAtLeast();
  }

  protected sealed class DropIfNotLessSwapped : Atom.DropIfNotLess
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      Atom[] result = base.MergePair(c, b);
      return result;
    }
    public static Atom.MergeRule Instance19 = new Atom.DropIfNotLessSwapped();
  }

  protected sealed class KeepBothIfLessSwapped : Atom.KeepBothIfLess
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      Atom[] result = base.MergePair(c, b);
      return result;
    }
    public static Atom.MergeRule Instance10 = new Atom.KeepBothIfLessSwapped();
  }

  protected sealed class PickFirstIfLessSwapped : Atom.PickFirstIfLess
  {
    protected override Atom[] MergePair(Atom b, Atom c)
    {
      Atom[] result = base.MergePair(c, b);
      return result;
    }
    public static Atom.MergeRule Instance14 = new Atom.PickFirstIfLessSwapped();
  }

  protected sealed class KeepBothIfAtLeastSwapped : Atom.KeepBothIfAtLeast
  {
    protected override Atom[] MergePair(Atom c, Atom d)
    {
      Atom[] result = base.MergePair(d, c);
      return result;
    }
    public static Atom.MergeRule Instance6 = new Atom.KeepBothIfAtLeastSwapped();
  }

  private QueryEngine.AtomKind kind;
  private QueryEngine.MergeMode mode;
  /// <summary>
  /// Indexed as mergeTable[rank of first atom][rank of second atom] and filled once by the static
  /// constructor.
  /// </summary>
  private static QueryEngine.Atom.MergeRule[][] mergeTable;
  public Atom(QueryEngine.SortKey b, QueryEngine.AtomKind c, QueryEngine.MergeMode d) : base(b)
  {
    kind = c;
    mode = d;
  }
  public QueryEngine.AtomKind GetKind()
  {
    return kind;
  }
  /// <summary>
  /// Does not change the mode; it returns true when this atom's mode is at or above b in the enum's
  /// order, and SelectSatisfying uses it as a filter.
  /// </summary>
  public bool SetValue(QueryEngine.MergeMode b)
  {
    return mode.CompareTo((object) b) >= 0;
  }
  public QueryEngine.SortKey GetScope()
  {
    return GetValue();
  }
  public QueryEngine.Atom[] MergeWith(QueryEngine.Atom b, int c, QueryEngine.ComparerSource d)
  {
    return QueryEngine.Atom.MergeRule.Combine(this, b, c, d);
  }
  /// <summary>
  /// Returns null when DV() is false on the key's record. Otherwise it prefers the record's own
  /// cQ() expression and falls back to building a ColumnRef, choosing between two ColumnMeta
  /// sources by wU().
  /// </summary>
  public QueryEngine.ExpressionBase GetFormula()
  {
    QueryEngine.Record record = GetScope().X();
    if (!record.DV()) return null;
    QueryEngine.ExpressionBase result = record.cQ();
    if (result != null) return result;
    result = record.wU() ? new QueryEngine.ColumnRef(QueryEngine.ColumnMeta.E()) : new QueryEngine.ColumnRef(new QueryEngine.ColumnMeta(record.Dj(), record.wN(), (QueryEngine.ConnectionInfo) null));
    return result;
  }
  /// <summary>
  /// The ranks 0 to 4 follow lt, le, eq, ge, gt, and every other kind maps to 5; these ranks are
  /// the indices into mergeTable, so they must stay in step with its rows and columns.
  /// </summary>
  public int GetRank()
  {
    int result;
    switch (kind)
    {
      case QueryEngine.AtomKind.lt:
      {
        result = 0;
        break;
      }
      case QueryEngine.AtomKind.le:
      {
        result = 1;
        break;
      }
      case QueryEngine.AtomKind.eq:
      {
        result = 2;
        break;
      }
      case QueryEngine.AtomKind.ge:
      {
        result = 3;
        break;
      }
      case QueryEngine.AtomKind.gt:
      {
        result = 4;
        break;
      }
      default:
      {
        result = 5;
        break;
      }
    }
    return result;
  }
  static Atom()
  {
    // Rows and columns run lt, le, eq, ge, gt, other. For example, (lt, eq) uses
    // DropIfNotLessSwapped, which keeps the eq atom only when its key compares below the lt atom's
    // key. Row 5 and column 5 are all PairRule, so unranked kinds are never merged.
    mergeTable = new QueryEngine.Atom.MergeRule[][]
    {
      new QueryEngine.Atom.MergeRule[]
      {
        QueryEngine.Atom.KeepSmallerAlias.Instance24,
        QueryEngine.Atom.PickFirstIfLessSwapped.Instance14,
        QueryEngine.Atom.DropIfNotLessSwapped.Instance19,
        QueryEngine.Atom.KeepBothIfLessSwapped.Instance10,
        QueryEngine.Atom.KeepBothIfAtLeastSwapped.Instance6,
        QueryEngine.Atom.PairRule.Instance
      },
      new QueryEngine.Atom.MergeRule[]
      {
        QueryEngine.Atom.PickFirstIfLess.Instance13,
        QueryEngine.Atom.KeepSmaller.Instance,
        QueryEngine.Atom.DropIfGreaterSwapped.Instance17,
        QueryEngine.Atom.SplitOnEqualSwapped.Instance21,
        QueryEngine.Atom.KeepBothIfGreater.Instance15,
        QueryEngine.Atom.PairRule.Instance
      },
      new QueryEngine.Atom.MergeRule[]
      {
        QueryEngine.Atom.DropIfNotLess.Instance18,
        QueryEngine.Atom.DropIfGreater.Instance2,
        QueryEngine.Atom.KeepIfEqual.Instance,
        QueryEngine.Atom.DropIfLess.Instance11,
        QueryEngine.Atom.DropIfNotGreater.Instance4,
        QueryEngine.Atom.PairRule.Instance
      },
      new QueryEngine.Atom.MergeRule[]
      {
        QueryEngine.Atom.KeepBothIfLess.Instance9,
        QueryEngine.Atom.SplitOnEqual.Instance20,
        QueryEngine.Atom.DropIfLessSwapped.Instance12,
        QueryEngine.Atom.KeepLarger.Instance22,
        QueryEngine.Atom.PickSmaller.Instance3,
        QueryEngine.Atom.PairRule.Instance
      },
      new QueryEngine.Atom.MergeRule[]
      {
        QueryEngine.Atom.KeepBothIfAtLeast.Instance5,
        QueryEngine.Atom.KeepBothIfGreaterSwapped.Instance16,
        QueryEngine.Atom.DropIfNotGreaterSwapped.Instance8,
        QueryEngine.Atom.PickSmallerSwapped.Instance7,
        QueryEngine.Atom.KeepLargerAlias.Instance23,
        QueryEngine.Atom.PairRule.Instance
      },
      new QueryEngine.Atom.MergeRule[]
      {
        QueryEngine.Atom.PairRule.Instance,
        QueryEngine.Atom.PairRule.Instance,
        QueryEngine.Atom.PairRule.Instance,
        QueryEngine.Atom.PairRule.Instance,
        QueryEngine.Atom.PairRule.Instance,
        QueryEngine.Atom.PairRule.Instance
      }
    };
  }
}


/// <summary>
/// An ordered list of atoms that must all hold together.
/// </summary>
internal class Conjunction : QueryEngine.TypedList<QueryEngine.Atom>
{
  /// <summary>
  /// Returns null rather than an empty conjunction when no atom qualifies; the Disjunction methods
  /// read that null as failure for the whole operation.
  /// </summary>
  public QueryEngine.Conjunction SelectSatisfying(QueryEngine.MergeMode b)
  {
    QueryEngine.Conjunction result = null;
        using (Cursor2<QueryEngine.Atom> enumerator_t = CreateEnumerator()) while (enumerator_t.MoveNext()) 
        {
      QueryEngine.Atom current = enumerator_t.Current;
      if (current.SetValue(b))
      {
        if (result == null)
          result = new QueryEngine.Conjunction();
        result.Add(current);
      }
    }
    return result;
  }
  /// <summary>
  /// Reorders the list by the given comparer, and atoms the comparer calls equal share a single map
  /// entry, so duplicates collapse to one.
  /// </summary>
  private void SortDistinct(QueryEngine.ComparerBase b)
  {
    if (CountItems() < 2)
      return;
    QueryEngine.ComparableOrderedMap<QueryEngine.Atom, QueryEngine.Atom> map = new QueryEngine.ComparableOrderedMap<QueryEngine.Atom, QueryEngine.Atom>((System.Collections.Generic.IComparer<QueryEngine.Atom>) b);
        using (Cursor2<QueryEngine.Atom> enumerator_t = CreateEnumerator()) while (enumerator_t.MoveNext()) 
        {
      QueryEngine.Atom current = enumerator_t.Current;
      map.SetValue(current, current);
    }
    // The list is cleared only after every atom has been copied into the map, so no atom is lost
    // while rebuilding.
    Clear();
        using (System.Collections.Generic.SortedDictionary<QueryEngine.Atom, QueryEngine.Atom>.ValueCollection.Enumerator enumerator = map.Values.GetEnumerator()) while (enumerator.MoveNext())
      Add(enumerator.Current);
  }
  /// <summary>
  /// Merges the atoms whose keys report HasNoData, and leaves every other atom untouched in rest.
  /// It returns this unchanged when fewer than two atoms can merge, and returns an empty
  /// conjunction when any pair contradicts.
  /// </summary>
  public QueryEngine.Conjunction Simplify(QueryEngine.SortKey b, QueryEngine.Assumption c, QueryEngine.ComparerSource e)
  {
    QueryEngine.Conjunction rest = null;
    QueryEngine.Conjunction result = null;
    // The assumption, when given, is applied to the domain key before its version is read for the
    // merges below.
    if (c != null)
      b.TryResolveVersion(c);
        using (Cursor2<QueryEngine.Atom> enumerator_t = CreateEnumerator()) while (enumerator_t.MoveNext()) 
        {
      QueryEngine.Atom current = enumerator_t.Current;
      if (current.GetScope().HasNoData())
      {
        if (result == null)
          result = new QueryEngine.Conjunction();
        result.Add(current);
      }
      else
      {
        if (rest == null)
          rest = new QueryEngine.Conjunction();
        rest.Add(current);
      }
    }
    // With zero or one mergeable atom there is nothing to combine, so the original object is
    // returned, not a copy.
    if (result == null || result.CountItems() < 2)
      return this;
    if (rest == null)
      rest = new QueryEngine.Conjunction();
    // Sorting places related atoms next to each other for the fold; deduplication can leave fewer
    // than two, in which case they are simply appended to rest.
    result.SortDistinct(e.eF());
    if (result.CountItems() < 2)
    {
            using (Cursor2<QueryEngine.Atom> enumerator_t = result.CreateEnumerator()) while (enumerator_t.MoveNext())
        rest.Add(enumerator_t.Current);
      return rest;
    }
    // Collects every atom that any merge step returned, including atoms produced by earlier steps.
    System.Collections.Generic.HashSet<QueryEngine.Atom> hashSet = new System.Collections.Generic.HashSet<QueryEngine.Atom>();
    QueryEngine.Atom merged = result.GetAt(0);
        for (int num = 1; num < result.CountItems(); num++)
        {
            QueryEngine.Atom next = result.GetAt(num);
            // next is passed first, so the table row comes from next's kind and the column from
            // the running result's kind. The domain version is passed on, and a version of
            // int.MinValue makes every step keep both atoms.
            QueryEngine.Atom[] array = next.MergeWith(merged, b.GetVersion(), e);
            if (array == null) return null;
            // An empty result means the two bounds cannot both hold, so the whole conjunction
            // becomes empty.
            if (array.Length == 0)
            {
                rest.Clear();
                return rest;
            }
      // The running result becomes the last atom returned. When both atoms survive, it is reset to
      // next, so the following atom is merged against the latest one in sorted order.
      for (int index = 0; index < array.Length; index++)
      {
        QueryEngine.Atom atom = array[index];
        merged = atom;
        hashSet.Add(atom);
      }
      if (array.Length > 1)
        merged = next;
    }
    // Atoms are appended in the hash set's enumeration order, which is not guaranteed to match the
    // sorted order.
    System.Collections.Generic.HashSet<QueryEngine.Atom>.Enumerator enumerator = hashSet.GetEnumerator();
        try
        {
            while (enumerator.MoveNext()) rest.Add(enumerator.Current);
    }
    finally
    {
      enumerator.Dispose();
    }
    return rest;
  }
}


/// <summary>
/// A list of conjunctions of which at least one must hold, all constraining the same domain key.
/// </summary>
internal class Disjunction : QueryEngine.TypedList<QueryEngine.Conjunction>
{
  public QueryEngine.SortKey domain;
  /// <summary>
  /// Creates an empty disjunction; callers use it when no conjunction survives but a result object
  /// is still needed.
  /// </summary>
  private Disjunction(QueryEngine.SortKey b)
  {
    domain = b;
  }
  public Disjunction(QueryEngine.SortKey b, QueryEngine.Conjunction c)
  {
    domain = b;
    Add(c);
  }
  public QueryEngine.SortKey GetDomain()
  {
    return domain;
  }
  /// <summary>
  /// True only for a comparison kind (lt to gt) whose key equals the domain key; Restrict uses it
  /// to remove the domain's own bounds.
  /// </summary>
  private bool IsBoundOnDomain(QueryEngine.Atom b)
  {
    if (!domain.Equals(b.GetScope())) return false;
    switch (b.GetKind()) {
      case QueryEngine.AtomKind.lt:
      case QueryEngine.AtomKind.le:
      case QueryEngine.AtomKind.eq:
      case QueryEngine.AtomKind.ge:
      case QueryEngine.AtomKind.gt:
      return true;
      default:
      {
        return false;
      }
    }
  }
  /// <summary>
  /// Filters each conjunction by mode and, for gq, simplifies it against the domain. Any
  /// conjunction with no qualifying atom makes the whole result null. Conjunctions that simplify to
  /// empty are dropped, and an empty list yields null.
  /// </summary>
  private QueryEngine.Disjunction Reduce(QueryEngine.MergeMode b, QueryEngine.Assumption c, QueryEngine.ComparerSource e)
  {
    QueryEngine.Disjunction result = null;
        using (Cursor2<QueryEngine.Conjunction> enumerator_t = base.CreateEnumerator()) while (enumerator_t.MoveNext())
    {
      QueryEngine.Conjunction current = enumerator_t.Current;
      QueryEngine.Conjunction selected = current.SelectSatisfying(b);
      if (selected == null)
        return null;
      if (selected != null)
      {
        // Only gq triggers merging; other modes keep the selected atoms as they are.
        if (b == QueryEngine.MergeMode.gq)
          selected = selected.Simplify(GetDomain(), c, e);
        if (selected != null)
        {
          if (result == null)
            result = new QueryEngine.Disjunction(GetDomain());
          if (selected.CountItems() > 0)
            result.Add(selected);
        }
      }
      if (selected == null && result != null && result.CountItems() == 0)
        result = null;
    }
    return result;
  }
  /// <summary>
  /// Builds a new disjunction holding the mode-filtered conjunctions of this one followed by those
  /// of b. A null b, or any conjunction with no qualifying atom, gives null. When both lists are
  /// empty, it returns an empty disjunction on this domain.
  /// </summary>
  public QueryEngine.Disjunction Conjoin(QueryEngine.Disjunction b, QueryEngine.MergeMode c, QueryEngine.Assumption e, QueryEngine.ComparerSource f)
  {
    if (b == null)
      return null;
    QueryEngine.Disjunction result = null;
        using (Cursor2<QueryEngine.Conjunction> enumerator_t = base.CreateEnumerator()) while (enumerator_t.MoveNext())
        {
            QueryEngine.Conjunction conjunction = enumerator_t.Current;
            QueryEngine.Conjunction selected = conjunction.SelectSatisfying(c);
            if (selected == null)
                return null;
            if (result == null)
                result = new QueryEngine.Disjunction(GetDomain(), selected);
            else
                result.Add(selected);
        }
        using (Cursor2<QueryEngine.Conjunction> enumerator_t = ((QueryEngine.TypedList<QueryEngine.Conjunction>) b).CreateEnumerator()) while (enumerator_t.MoveNext())
        {
            QueryEngine.Conjunction otherConjunction = enumerator_t.Current;
            QueryEngine.Conjunction otherSelected = otherConjunction.SelectSatisfying(c);
            if (otherSelected == null)
                return null;
            if (result == null)
                result = new QueryEngine.Disjunction(GetDomain(), otherSelected);
            else
                result.Add(otherSelected);
        }
    // An empty result object is returned instead of null when neither side had any conjunctions.
    if (result == null)
      result = new QueryEngine.Disjunction(GetDomain());
    AssertHelper.Assert(result != null, "wrong disjunction");
    return result;
  }
  /// <summary>
  /// With a null b this reduces to Reduce. Otherwise every pair of conjunctions is joined, giving m
  /// × n candidates; for example, {A} ∨ {B} joined with {C} gives {A, C} ∨ {B, C}.
  /// </summary>
  public QueryEngine.Disjunction Disjoin(QueryEngine.Disjunction b, QueryEngine.MergeMode c, QueryEngine.Assumption e, QueryEngine.ComparerSource f)
  {
    if (b == null)
      return Reduce(c, e, f);
    QueryEngine.Disjunction result = null;
        using (Cursor2<QueryEngine.Conjunction> enumerator_t = base.CreateEnumerator()) while (enumerator_t.MoveNext())
        {
            QueryEngine.Conjunction left = enumerator_t.Current;
            using (Cursor2<QueryEngine.Conjunction> enumerator_t2 = ((QueryEngine.TypedList<QueryEngine.Conjunction>) b).CreateEnumerator()) while (enumerator_t2.MoveNext())
            {
                QueryEngine.Conjunction right = enumerator_t2.Current;
                // The selections are recomputed for each pair because SelectSatisfying returns a
                // new list, and combined appends the right atoms to it. Reusing the left selection
                // would carry atoms from earlier pairs into later ones.
                QueryEngine.Conjunction leftSelected = left.SelectSatisfying(c);
                QueryEngine.Conjunction rightSelected = right.SelectSatisfying(c);
                QueryEngine.Conjunction combined;
                // The whole result is null only when neither side of a pair has a qualifying atom;
                // if one side has none, the other side is used alone.
                if (leftSelected == null)
                {
                    if (rightSelected == null)
                        return null;
                    combined = rightSelected;
                }
                else
                {
                    if (rightSelected == null)
                    {
                        combined = leftSelected;
                    }
                    else
                    {
                        combined = leftSelected;
                        using (Cursor2<QueryEngine.Atom> enumerator_t3 = rightSelected.CreateEnumerator()) while (enumerator_t3.MoveNext())
                            combined.Add(enumerator_t3.Current);
                    }
                }
                if (combined != null)
                {
                    // As in Reduce, only gq merges the combined atoms, and empty conjunctions are
                    // left out of the result.
                    if (c == QueryEngine.MergeMode.gq)
                        combined = combined.Simplify(GetDomain(), e, f);
                    if (combined != null)
                    {
                        if (result == null)
                            result = new QueryEngine.Disjunction(GetDomain());
                        if (combined.CountItems() > 0)
                            result.Add(combined);
                    }
                }
                if (combined == null && result != null && result.CountItems() == 0)
                    result = null;
            }
        }
    return result;
  }
  /// <summary>
  /// Compares the domain keys with CompareTo, not by reference.
  /// </summary>
  public bool SameDomain(QueryEngine.Disjunction b)
  {
    return domain.CompareTo(b.domain) == 0;
  }
  /// <summary>
  /// Removes each conjunction's comparison bounds on the domain key. It returns null if any
  /// conjunction is left with nothing or has no atom at or above mode b. The stored conjunction is
  /// the full remaining list, not the mode-filtered one.
  /// </summary>
  public QueryEngine.Disjunction Restrict(QueryEngine.MergeMode b)
  {
    QueryEngine.Disjunction result = null;
        using (Cursor2<QueryEngine.Conjunction> enumerator_t = base.CreateEnumerator()) while (enumerator_t.MoveNext())
    {
      QueryEngine.Conjunction current = enumerator_t.Current;
      QueryEngine.Conjunction kept = null;
            using (Cursor2<QueryEngine.Atom> enumerator_t2 = current.CreateEnumerator()) while (enumerator_t2.MoveNext())
            {
                QueryEngine.Atom current2 = enumerator_t2.Current;
                if (IsBoundOnDomain(current2))
                    continue;
                if (kept == null)
                    kept = new QueryEngine.Conjunction();
                kept.Add(current2);
      }
      if (kept == null)
        return null;
      QueryEngine.Conjunction selected = kept.SelectSatisfying(b);
      if (selected == null)
        return null;
      if (result == null)
        result = new QueryEngine.Disjunction(GetDomain(), kept);
      else
        result.Add(kept);
    }
    return result;
  }
  /// <summary>
  /// Prints the constraints as a string: each conjunction's atoms become leaves on the domain's
  /// cQ() column, joined left-deep with And, and conjunctions are joined left-deep with Or. For
  /// example, [A, B] and [C] give Or(And(A, B), C).
  /// </summary>
  public string CreateEnumerator()
  {
    QueryEngine.ExpressionBase column = GetDomain().X().cQ();
    QueryEngine.Expression current = null;
    QueryEngine.Expression disjunction = null;
        using (Cursor2<QueryEngine.Conjunction> enumerator_t = base.CreateEnumerator()) while (enumerator_t.MoveNext()) {
        QueryEngine.Conjunction conjunction = enumerator_t.Current;
        QueryEngine.Expression conjoined = null;
            using (Cursor2<QueryEngine.Atom> enumerator_t2 = conjunction.CreateEnumerator()) while (enumerator_t2.MoveNext()) {
        QueryEngine.Atom atom = enumerator_t2.Current;
        QueryEngine.ExpressionBase value = atom.GetFormula();
        // An atom with no printable formula makes the whole string null instead of printing a
        // partial formula.
        if (value == null)
        {
          current = null;
          break;
        }
        current = new QueryEngine.LeafExpression(column, atom.GetKind(), value);
        if (conjoined == null)
          conjoined = current;
        else
        {
          current = new QueryEngine.BinaryExpression(conjoined, QueryEngine.Connective.And, current);
          conjoined = current;
        }
      }
      // A null here, from an empty first conjunction or a failed atom, also yields a null string.
      if (current == null)
        return null;
      if (disjunction == null)
        disjunction = current;
      else
      {
        current = new QueryEngine.BinaryExpression(disjunction, QueryEngine.Connective.Or, current);
        disjunction = current;
      }
    }
    // current holds the last Or (or the single conjunction's expression), which is passed to the
    // printer instance returned by FormulaPrinter.C().
    return current == null ? null : QueryEngine.FormulaPrinter.C().Mv(current);
  }
  /// <summary>
  /// True when the list has no conjunctions or every conjunction is empty, since an empty
  /// conjunction places no constraint.
  /// </summary>
  public bool IsTautology()
  {
        using (Cursor2<QueryEngine.Conjunction> enumerator_t = base.CreateEnumerator()) while (enumerator_t.MoveNext()) if (enumerator_t.Current.CountItems() > 0) return false;
    return true;
  }
}


}
