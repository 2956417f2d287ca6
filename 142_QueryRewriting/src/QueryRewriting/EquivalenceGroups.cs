/*
 * Keeps groups of columns found to be equal, each held in the list as a HashSet of Column.
 * AddEquivalence builds and merges the groups, and RemoveSingletons drops the groups with fewer
 * than two members. The lookup methods match columns by source alias, and in FindCounterpart by
 * name too, to find an equal column that belongs to a given column spec.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
  class EquivalenceGroups : ItemList<HashSet<Column>> {
    /// <summary>
    /// Adds tbl to the group that contains other, merging two groups when both already exist. When
    /// no group contains other, tbl and other are added together, as a new group. Callers pass
    /// (tbl, tbl) first so that the later (on, tbl) finds a group.
    /// </summary>
    public void AddEquivalence(Column tbl, Column other) {
      HashSet<Column> cluster= null;
      HashSet<Column> otherCluster;
      {
        ItemEnumerator<HashSet<Column>> groups= Iterate();
        while (groups.MoveNext()) {
          HashSet<Column> candidate= groups.Current;
          // Only the group holding other decides whether tbl joins an existing group or a new
          // group is made.
          if (candidate.Contains(other)) {
            cluster= candidate;
            break;
          }
        }
      }

      if (cluster!=null) {
        otherCluster= null;
        {
          ItemEnumerator<HashSet<Column>> groups= Iterate();
          while (groups.MoveNext()) {
            HashSet<Column> candidate= groups.Current;
            if (candidate.Contains(tbl)) {
              otherCluster= candidate;
              break;
            }
          }
        }
        if (otherCluster!=null) {
          // When tbl already sits in a different group, that group's members are moved into
          // other's group and the emptied group is removed, so the two become one. When both are
          // already in the same group, nothing changes.
          if (otherCluster!=cluster) {
            foreach (Column iTable in otherCluster) {
              cluster.Add(iTable);
            }
            Remove(otherCluster);
          }
        }
        else {
          cluster.Add(tbl);
        }
      }
      else {
        HashSet<Column> created= new HashSet<Column>();
        created.Add(tbl);
        created.Add(other);
        Add(created);
      }
    }

    /// <summary>
    /// Gathers, across all groups, every source column whose source alias equals spec's alias.
    /// Returns null rather than an empty list when none match.
    /// </summary>
    public ItemList<SourceColumn> SelectByTarget(ColumnSpec2 spec) {
      ItemList<SourceColumn> cols= null;
      {
        ItemEnumerator<HashSet<Column>> groups= Iterate();
        while (groups.MoveNext()) {
          HashSet<Column> cluster= groups.Current;
          {
            HashSet<Column>.Enumerator columns= cluster.GetEnumerator();
            while (columns.MoveNext()) {
              Column tbl= columns.Current;
              SourceColumn column= tbl.GetColumn();
              if (TextUtil.AreEqual(column.GetSource().GetAlias(), spec.GetAlias())) {
                if (cols==null) {
                  cols= new ItemList<SourceColumn>();
                }
                cols.Add(column);
              }
            }
          }
        }
      }
      return cols;
    }

    /// <summary>
    /// Finds the group holding a column with n's name and source alias, then returns another member
    /// of that group whose source alias matches spec's alias, taking the first such member in the
    /// set's enumeration order. The break leaves only the inner loop, so later groups are still
    /// scanned and the last matching group wins. Returns null when no group holds n or no other
    /// member matches spec.
    /// </summary>
    public SourceColumn FindCounterpart(SourceColumn n, ColumnSpec2 spec) {
      HashSet<Column> cluster= null;
      SourceColumn corresponding= null;
      {
        ItemEnumerator<HashSet<Column>> groups= Iterate();
        while (groups.MoveNext()) {
          HashSet<Column> candidate= groups.Current;
          {
            HashSet<Column>.Enumerator columns= candidate.GetEnumerator();
            while (columns.MoveNext()) {
              Column tbl= columns.Current;
              SourceColumn column= tbl.GetColumn();
              if (TextUtil.AreEqual(column.GetName(), n.GetName())&&TextUtil.AreEqual(column.GetSource().GetAlias(), n.GetSource().GetAlias())) {
                cluster= candidate;
                corresponding= column;
                break;
              }
            }
          }
        }
      }
      SourceColumn result;
      if (cluster==null) {
        result= null;
      }
      else {
        {
          HashSet<Column>.Enumerator columns= cluster.GetEnumerator();
          while (columns.MoveNext()) {
            Column tbl= columns.Current;
            SourceColumn column= tbl.GetColumn();
            // Skips the member that matched n itself, compared by reference.
            if (corresponding==column) {
              continue;
            }
            if (TextUtil.AreEqual(column.GetSource().GetAlias(), spec.GetAlias())) {
              return column;
            }
          }
        }
        result= null;
      }
      return result;
    }

    /// <summary>
    /// Collects the groups with fewer than two columns first and removes them in a second pass,
    /// after the walk over this list has finished.
    /// </summary>
    public void RemoveSingletons() {
      ItemList<HashSet<Column>> clusters= null;
      {
        ItemEnumerator<HashSet<Column>> groups= Iterate();
        while (groups.MoveNext()) {
          HashSet<Column> cluster= groups.Current;
          if (cluster.Count<2) {
            if (clusters==null) {
              clusters= new ItemList<HashSet<Column>>();
            }
            clusters.Add(cluster);
          }
        }
      }
      if (clusters!=null) {
        {
          ItemEnumerator<HashSet<Column>> groups= clusters.Iterate();
          while (groups.MoveNext()) {
            HashSet<Column> cluster= groups.Current;
            Remove(cluster);
          }
        }
      }
    }
  }
}
