/*
 * Finds which columns are made equal by the conditions of a list of column specs, descending
 * through joins, and keeps the result as equivalence groups. The constructor runs the whole pass,
 * and GetGroups then returns the groups. GetGroups gives null when the feature switch skips the
 * pass or when no group of two or more columns remains. Unless the log is a NullTraceWriter, each
 * group is also written to the trace at verbose level.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
  class JoinPropagator : ItemList<ConditionMap> {
    /// <summary>
    /// Null unless at least one group of two or more columns remains after RemoveSingletons.
    /// </summary>
    private EquivalenceGroups groups;

    public JoinPropagator(ItemList<ColumnSpec2> specs, ConditionExtractor extractor, EvaluationContext evalDc, TraceWriter log) {
      Propagate(specs, extractor, evalDc, log);
    }

    /// <summary>
    /// For a join spec, recurses into the left side and then extracts from the right side, reached
    /// as the left child's parent's right child; other specs are extracted directly. Conditions
    /// come from the extractor with index -1 and Scope.Full. The clusters argument is passed along
    /// and returned, and it is created on first need.
    /// </summary>
    private EquivalenceGroups CollectGroups(ColumnSpec2 spec, ConditionExtractor extractor, EvaluationContext evalDc, EquivalenceGroups clusters) {
      if (spec.IsJoin()) {
        spec= spec.GetLeft();
        clusters= CollectGroups(spec, extractor, evalDc, clusters);
        spec= spec.GetParent().GetRight();
      }
      ConditionMap cri= extractor.Extract(spec, -1, Scope.Full, evalDc);
      EquivalenceGroups result;
      if (cri==null) {
        result= clusters;
      }
      else {
        {
          SortedDictionary<Column, ConditionSet>.KeyCollection.Enumerator keys= cri.Keys.GetEnumerator();
          while (keys.MoveNext()) {
            Column tbl= keys.Current;
            if (clusters==null) {
              clusters= new EquivalenceGroups();
            }
            // Registers tbl on its own first, so that the AddEquivalence(on, tbl) call below finds
            // tbl's group and merges on into it.
            clusters.AddEquivalence(tbl, tbl);
            ConditionSet preds= cri.GetConditions(tbl);
            {
              ItemEnumerator<Clause> clauses= preds.Iterate();
              while (clauses.MoveNext()) {
                Clause criterion= clauses.Current;
                {
                  ItemEnumerator<Comparison> comparisons= criterion.Iterate();
                  while (comparisons.MoveNext()) {
                    Comparison comparison= comparisons.Current;
                    Column on= comparison.GetColumn();
                    // Constant operands never join a group; only an equality against a different
                    // column links two columns.
                    if (on.IsConstant()) {
                      continue;
                    }
                    if (ExecutionMode.Equal.Equals(comparison.GetOperator())&&tbl.Compare(on)!=0) {
                      clusters.AddEquivalence(on, tbl);
                    }
                  }
                }
              }
            }
          }
        }
        result= clusters;
      }
      return result;
    }

    private void Propagate(ItemList<ColumnSpec2> specs, ConditionExtractor extractor, EvaluationContext evalDc, TraceWriter log) {
      if (Features.SkipJoinPropagation) {
        return;
      }
      EquivalenceGroups clusters= null;
      {
        ItemEnumerator<ColumnSpec2> specEnumerator= specs.Iterate();
        while (specEnumerator.MoveNext()) {
          ColumnSpec2 spec= specEnumerator.Current;
          clusters= CollectGroups(spec, extractor, evalDc, clusters);
        }
      }
      if (clusters!=null) {
        // Groups that never met a second column come only from the (tbl, tbl) calls, and they are
        // removed here.
        clusters.RemoveSingletons();
        if (log is NullTraceWriter==false) {
          if (clusters.Size()>0) {
            // Builds one trace line per group, writing each member as alias.column and joining
            // members with ==.
            CharBuffer message= new CharBuffer("ON criteria propagation (equal source columns)");
            {
              ItemEnumerator<HashSet<Column>> clusterEnumerator= clusters.Iterate();
              while (clusterEnumerator.MoveNext()) {
                HashSet<Column> cluster= clusterEnumerator.Current;
                CharBuffer line= new CharBuffer();
                bool separate= false;
                {
                  HashSet<Column>.Enumerator columns= cluster.GetEnumerator();
                  while (columns.MoveNext()) {
                    Column tbl= columns.Current;
                    if (separate) {
                      line.Append(" == ");
                    }
                    line.Append(tbl.GetTableAlias()).Append(".").Append(tbl.GetColumn().GetName());
                    separate= true;
                  }
                }
                message.Append("\n").Append(line);
              }
            }
            log.TraceNote(message.ToString(), TraceLevel.Verbose);
          }
        }
      }
      groups= clusters==null||clusters.Size()==0 ? null : clusters;
    }

    public EquivalenceGroups GetGroups() {
      EquivalenceGroups result= groups;
      return result;
    }
  }
}
