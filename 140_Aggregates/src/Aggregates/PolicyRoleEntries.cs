/*
 * Supplies policy role entries per table: the Policy table gets one RoleKey-to-RoleKey entry, and
 * every other table gets an empty list.
 */
using AnotherCode;
using EvdeFen.ODBC;
using Aggregates;
namespace Aggregates
{
  //--------------------------------------------------------------------------------------------------------
  // class PolicyRoleEntries
  //--------------------------------------------------------------------------------------------------------
  internal class PolicyRoleEntries : BasePolicyProvider
  {
    //----------------------------------------------------------------------------
    // Constructor
    internal PolicyRoleEntries(ConnectionBase connection, fo provider) : base(connection, provider)
    {
    }

    //----------------------------------------------------------------------------
    public override ColumnList<BasePolicyProvider.PolicyEntry> GetRoleEntries(string tableName, string schemaName)
    {
      ColumnList<BasePolicyProvider.PolicyEntry> entries = new ColumnList<BasePolicyProvider.PolicyEntry>();
      {
        // The table name is compared with "Policy" through StringUtil.CD; that decides whether the
        // single entry is added.
        if( StringUtil.CD(tableName, "Policy") )
        {
          entries.Add(new BasePolicyProvider.PolicyEntry("RoleKey", "RoleKey"));
        }
      }
      return entries;
    }
  }
}
