/*
 * Finds groups of source columns that equality conditions make equal, then rebuilds a tree of
 * mapping specs. ConditionPropagator does its work in its constructor. It walks each source, asks
 * the merger for that source's conditions in Equivalence mode, and feeds each Equal comparison
 * into ColumnEquivalenceSets. It then drops groups with a single member, may trace the result, and
 * stores the sets, or null when none remain. ColumnEquivalenceSets answers lookups by matching
 * each member's row against a source's name. ExpressionRewriter rebuilds a spec tree while
 * carrying a path of names, and turns Inner, Left and Right joins into Full when the path's name
 * is in its excluded set.
 */
using System;
using System.Collections.Generic;
namespace QueryRewriting
{
  /// <summary>
  /// Lineage for ON criteria propagation.
  /// </summary>
  internal class ColumnEquivalenceSets : ValueList<HashSet<ColumnRef>>
  {
    /// <summary>
    /// Links two columns into one lineage group.
    /// </summary>
    /// <param name="column">Column to link.</param>
    /// <param name="anchor">Column whose group receives the link.</param>
    public void MergeEquivalence(ColumnRef column, ColumnRef anchor)
    {
      HashSet<ColumnRef> target = null;
      // Finds the first set holding the anchor. Later sets are not checked, so the anchor is
      // assumed to sit in at most one set.
      foreach (HashSet<ColumnRef> group in this)
      {
        if (group.Contains(anchor))
        {
          target = group;
          break;
        }
      }
      // Only an anchor already held by a set can pull the column in; otherwise the column and the
      // anchor start a new set together, even when the column already belongs to another set.
      if (target != null)
      {
        HashSet<ColumnRef> source = null;
        foreach (HashSet<ColumnRef> group in this)
        {
          if (group.Contains(column))
          {
            source = group;
            break;
          }
        }
        if (source != null)
        {
          // Two sets that both hold linked columns are joined into one. For example, with {A,B}
          // and {C,D}, calling MergeEquivalence(C, A) leaves the single set {A,B,C,D}.
          if (source != target)
          {
            foreach (ColumnRef member in source)
              target.Add(member);
            Remove(source);
          }
        }
        else
          target.Add(column);
      }
      else
      {
        // When the column and the anchor are the same object, the HashSet keeps one entry, so a
        // call of (X, X) gives the set {X}.
        HashSet<ColumnRef> created = new HashSet<ColumnRef>();
        created.Add(column);
        created.Add(anchor);
        Add(created);
      }
    }

    /// <summary>
    /// Lookup by output column.
    /// </summary>
    /// <param name="sources">Sources to match.</param>
    public ValueList<ITableRow> CollectColumns(ValueList<MappingSpec> sources)
    {
      ValueList<ITableRow> result = null;
      // Concatenates the matches of every source in order. The result is null, not an empty list,
      // when no source matches.
      foreach (MappingSpec source in sources)
      {
        ValueList<ITableRow> matches = FindMatching(source);
        if (matches != null)
        {
          if (result == null)
            result = new ValueList<ITableRow>();
          foreach (ITableRow match in matches)
            result.Add(match);
        }
      }
      return result;
    }

    /// <summary>
    /// Lookup by output column.
    /// </summary>
    /// <param name="source">Source to match.</param>
    public ValueList<ITableRow> FindMatching(MappingSpec source)
    {
      ValueList<ITableRow> result = null;
      // Scans every member of every set. A row is added each time its bm().v() matches source.v()
      // under IdentifierUtils.C, and null is returned when nothing matches.
      foreach (HashSet<ColumnRef> group in this)
      {
        foreach (ColumnRef member in group)
        {
          ITableRow row = member.i();
          if (IdentifierUtils.C(row.bm().v(), source.v()))
          {
            if (result == null)
              result = new ValueList<ITableRow>();

            result.Add(row);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Lookup by input column.
    /// </summary>
    /// <param name="column">Input column.</param>
    /// <param name="source">Source of the wanted column.</param>
    public ITableRow FindPartner(ITableRow column, MappingSpec source)
    {
      HashSet<ColumnRef> found = null;
      ITableRow match = null;
      foreach (HashSet<ColumnRef> group in this)
      {
        foreach (ColumnRef member in group)
        {
          ITableRow row = member.i();
          // The break only leaves the inner loop, so later sets are still scanned. The last set in
          // list order that holds a matching row is the one used.
          if (IdentifierUtils.C(row.ba(), column.ba()) && IdentifierUtils.C(row.bm().v(), column.bm().v()))
          {
            found = group;
            match = row;
            break;
          }
        }
      }
      ITableRow result;
      if (found == null)
        result = null;
      else
      {
        // Skips the matched row itself by reference and returns the first other member whose
        // source name matches. When no such member exists, the result is null.
        foreach (ColumnRef member in found)
        {
          ITableRow row = member.i();
          if (match == row)
            continue;

          if (IdentifierUtils.C(row.bm().v(), source.v()))
          {
            result = row;
            return result;
          }
        }
        result = null;
      }
      return result;
    }

    /// <summary>
    /// Eliminates lineage groups with a single member.
    /// </summary>
    public void PruneSmallGroups()
    {
      // Singletons are gathered first and removed afterwards, so the list is not changed while it
      // is being enumerated.
      ValueList<HashSet<ColumnRef>> small = null;
      foreach (HashSet<ColumnRef> group in this)
      {
        if (group.Count < 2)
        {
          if (small == null)
            small = new ValueList<HashSet<ColumnRef>>();

          small.Add(group);
        }
      }
      if (small == null)
        return;

      foreach (HashSet<ColumnRef> group in small)
        Remove(group);
    }
  }

  /// <summary>
  /// Finds equal source columns for criteria propagation.
  /// </summary>
  internal class ConditionPropagator : ValueList<ConditionGroup>
  {
    /// <summary>
    /// Holds the result of Compute. It is null when no group with two or more members was found.
    /// </summary>
    private ColumnEquivalenceSets equivalences;

    /// <summary>
    /// Propagate criteria for the query's sources.
    /// </summary>
    /// <param name="sources">Sources of the query.</param>
    /// <param name="merger">Condition merger.</param>
    /// <param name="resolver">Member resolver.</param>
    /// <param name="sink">Trace sink.</param>
    public ConditionPropagator(ValueList<MappingSpec> sources, ConditionMerger merger, MemberResolver resolver, ErrorSink sink)
    {
      Compute(sources, merger, resolver, sink);
    }

    /// <summary>
    /// Compute lineage table.
    /// </summary>
    /// <param name="source">Source to examine.</param>
    /// <param name="merger">Condition merger.</param>
    /// <param name="resolver">Member resolver.</param>
    /// <param name="sets">Lineage table (may be null).</param>
    private ColumnEquivalenceSets CollectFromSource(MappingSpec source, ConditionMerger merger, MemberResolver resolver, ColumnEquivalenceSets sets)
    {
      // When ww() holds, the sets from o() are collected first. The conditions are then taken from
      // q().E() instead of from the spec itself.
      if (source.ww())
      {
        source = source.o();
        sets = CollectFromSource(source, merger, resolver, sets);
        source = source.q().E();
      }
      ConditionGroup conditions = merger.F(source, -1, MergeMode.Equivalence, resolver);
      ColumnEquivalenceSets result;
      if (conditions == null)
        result = sets;
      else
      {
        foreach (ColumnRef key in conditions.Keys)
        {
          // The sets stay null until a source yields conditions, so a query with no conditions
          // never builds any.
          if (sets == null)
            sets = new ColumnEquivalenceSets();

          // Gives every key its own set even with no partner. Keys left alone are removed later by
          // PruneSmallGroups.
          sets.MergeEquivalence(key, key);
          ColumnGroup columnGroup = conditions.k(key);
          foreach (CandidateList candidates in columnGroup)
          {
            foreach (CandidateEntry candidate in candidates)
            {
              ColumnRef other = candidate.x();
              if (other.F())
                continue;

              // Only Equal comparisons link columns. Candidates for which F() holds are skipped,
              // and so are pairs for which key.P(other) returns 0.
              if (candidate.v().Equals(ComparisonOp.Equal) && key.P(other) != 0)
                sets.MergeEquivalence(other, key);
            }
          }
        }
        result = sets;
      }
      return result;
    }

    /// <summary>
    /// Compute lineage table.
    /// </summary>
    /// <param name="sources">Sources of the query.</param>
    /// <param name="merger">Condition merger.</param>
    /// <param name="resolver">Member resolver.</param>
    /// <param name="sink">Trace sink.</param>
    private void Compute(ValueList<MappingSpec> sources, ConditionMerger merger, MemberResolver resolver, ErrorSink sink)
    {
      // While this flag is set, nothing is computed and the equivalences stay null.
      if (ExecutionModel.tracingEnabled)
        return;

      ColumnEquivalenceSets sets = null;
      foreach (MappingSpec source in sources)
        sets = CollectFromSource(source, merger, resolver, sets);

      if (sets != null)
      {
        sets.PruneSmallGroups();
        // Writes one line per group, with each column shown as its j(), a dot and its row's ba(),
        // joined by " == ".
        if (!(sink is NullTracer) && sets.lK() > 0)
        {
          TextBuilder message = new TextBuilder("ON criteria propagation (equal source columns)");
          foreach (HashSet<ColumnRef> group in sets)
          {
            var line = new TextBuilder();
            var separated = false;
            foreach (ColumnRef column in group)
            {
              if (separated)
                line.ZT(" == ");

              line.ZT(column.j()).ZT(".").ZT(column.i().ba());
              separated = true;
            }
            message.ZT("\n").ZT(line);
          }
          sink.WriteTraceMessage(TraceMessage.CreateBold(message.ToString()), TraceSeverity.Debug);
        }
      }
      // An empty set list is stored as null, so callers of GetEquivalences only need to check for
      // null.
      this.equivalences = sets == null || sets.lK() == 0 ? null : sets;
    }

    /// <summary>
    /// Lineage query.
    /// </summary>
    public ColumnEquivalenceSets GetEquivalences()
     => equivalences;
  }

  /// <summary>
  /// Copies a MappingSpec tree recursively, keeping a path of names, and widens Inner, Left or
  /// Right joins to Full when the path's name is excluded.
  /// </summary>
  internal sealed class ExpressionRewriter : BaseRewriter
  {
    private readonly HashSet<string> excludedNames;

    public ExpressionRewriter(ExcludedNames names)
    {
      // A null ExcludedNames gives an empty set, so no join is ever widened.
      this.excludedNames = names != null ? names.E() : new HashSet<string>();
    }

    public ExpressionRewriter()
      : this((ExcludedNames) null)
    {
    }

    protected override MappingSpec Rewrite(MappingSpec spec)
    {
      return this.RewriteWithPath(spec, new ValueList<string>());
    }

    private MappingSpec RewriteWithPath(MappingSpec spec, ValueList<string> path)
    {
      if (spec == null)
        return (MappingSpec) null;
      MappingSpec inner = spec.o();
      if (spec.ww())
      {
        ValueList<string> innerPath = this.CopyPath(path);
        this.AppendName(innerPath, spec.v());
        inner = this.RewriteWithPath(inner, innerPath);
      }
      Binding binding = spec.q();
      Binding rewritten = (Binding) null;
      if (binding != null)
      {
        MappingSpec target = this.RewriteWithPath(binding.E(), path);
        JoinKind kind = binding.r();
        if (this.IsExcludedJoin(spec, path, kind))
          kind = JoinKind.Full;
        rewritten = new Binding(kind, target, binding.Y(), binding.P(), binding.D());
      }
      // Builds a new spec from the original, with the rewritten inner spec and binding put in its
      // place.
      return MappingSpec.t(spec).j(inner).P(rewritten).v();
    }

    private bool IsExcludedJoin(MappingSpec spec, ValueList<string> path, JoinKind kind)
    {
      // Join kinds other than Inner, Left and Right are never changed.
      if (kind.Equals(JoinKind.Inner) || kind.Equals(JoinKind.Left) || kind.Equals(JoinKind.Right))
      {
        string name = ExcludedNames.A(this.BuildPath(path, spec));
        // A name for which IdentifierUtils.j holds is never treated as excluded.
        if (!IdentifierUtils.j(name) && this.excludedNames.Contains(name))
          return true;
      }
      return false;
    }

    private string[] BuildPath(ValueList<string> path, MappingSpec spec)
    {
      ValueList<string> copy = this.CopyPath(path);
      this.AppendName(copy, this.ResolveName(spec));
      return copy.D(typeof (string));
    }

    private string ResolveName(MappingSpec spec)
    {
      if (spec == null)
      {
        return (string) null;
      }

      // Uses the spec's own name unless IdentifierUtils.j holds for it. In that case, a spec for
      // which ww() holds falls back to the name of its o().
      if (!IdentifierUtils.j(spec.v()))
      {
        return spec.v();
      }

      if (!spec.ww())
      {
        return spec.v();
      }
      else
      {
        return this.ResolveName(spec.o());
      }
    }

    private ValueList<string> CopyPath(ValueList<string> path)
    {
      ValueList<string> copy = new ValueList<string>();
      // Returns a new list so that sibling branches never share one path; a null path gives an
      // empty list.
      if (path != null)
      {
        for (int index = 0; index < path.lK(); ++index)
          copy.Add(path.RX(index));
      }
      return copy;
    }

    private void AppendName(ValueList<string> path, string name)
    {
      // Skips names for which IdentifierUtils.j holds, and skips a repeat of the last element. For
      // example, appending "a" to ["a"] leaves ["a"] unchanged.
      if (IdentifierUtils.j(name) || path.lK() > 0 && IdentifierUtils.C(path.RX(path.lK() - 1), name))
        return;
      path.Add(name);
    }
  }
}
