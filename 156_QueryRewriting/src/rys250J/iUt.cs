/*
 * Starts iUF's deleted-rows read when UseAdvancedReplication is on, which is the default. The read
 * runs if the query is not a Select, if h rejects its criteria, or if no column named
 * ReplicateDateTimeColumn is found.
 */
using System;

namespace rys250J
{
  internal class iUt : iUF, AY, QiX
  {
    public void aY(iej context)
    {
      nm connection = (nm)context.Ro("connection");

      bool useAdvanced = connection.uD("UseAdvancedReplication", true);
      if (useAdvanced)
      {
        QZU query = (QZU)context.Ro("query");
        if (rQe.Select != query.s() || !h(query.VG().BH()) || !HasReplicateColumn(context, query.VG().q()))
        {
          this.T(context, true);
        }
      }
    }

    /// <summary>
    /// Matches the column name exactly, scanning from the end of the list.
    /// </summary>
    private static bool HasReplicateColumn(iej context, string tableName)
    {
      bool found = false;
      riB[] columns = LX.j(context, tableName);
      for (int index = columns.Length - 1; index > 0; index--)
      {
        if (columns[index].A().Equals("ReplicateDateTimeColumn"))
        {
          found = true;
          break;
        }
      }
      return found;
    }
  }
}
