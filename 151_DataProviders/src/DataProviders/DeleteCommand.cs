/*
 * Runs a row-removal statement for one table, filtered by equating each mapped column with a
 * positional host parameter. Execute takes the lock from azj.v(), gets a DbCommand from M and
 * hands it with the adjusted options to b. That call sits inside the TempTableWriter bracket and
 * the azj.nd/nL pair. BuildWhereClause produces the SQL text: a DeleteStatement, or a JoinClause
 * on the _cdatasync_deleted column when KeywordValidator.QO returns true for option A and
 * "SoftDelete".
 */
using System;
using System.Data;
using System.Data.Common;

namespace DataProviders
{
  internal sealed class DeleteCommand : BN
  {
    public DeleteCommand(ProviderBase a, IErrorHandler c, int f) : base(a, c, f)
    {
    }

    public override WriteResult Execute(IBlockReader tableMetadata, Mid tableId, ColumnInfo[] columnMetadataArr, int[] columnOrdinalArr, ColumnOptions evdefenSyncExtendedProperty)
    {
      WriteResult result = null;

      // Declared outside the try so the outer finally can dispose whatever M returned, even when a
      // later step throws; it stays null if M itself fails.
      DbCommand inlineViewCommand = null;
      try
      {
        DataTable columnMetadataTable;
        ColumnOptions tableExtendedProperty;
        // Building the command, adjusting the options and running b all happen while holding this
        // lock, so other code taking the same lock cannot interleave.
        lock (azj.v())
        {
          inlineViewCommand = M(tableId, columnMetadataArr, columnOrdinalArr, out columnMetadataTable, evdefenSyncExtendedProperty);
          tableExtendedProperty = evdefenSyncExtendedProperty.W();
          // A negative bdq on the options returned by W() is raised to 0 before b sees it, so -5
          // becomes 0 while 0 and positive values pass unchanged.
          if (tableExtendedProperty.bdq < 0)
          {
            tableExtendedProperty.bdq = 0;
          }
        
          bool isProcessed = true;
          try
          {
            // Bracket used by every write here: h before the work, G on success, G with the
            // exception before rethrowing, and h with isProcessed in the finally.
            TempTableWriter.h(azj, false, evdefenSyncExtendedProperty.Y, azk);
            try
            {
              azj.nd(tableId, evdefenSyncExtendedProperty);
              result = b(inlineViewCommand, columnMetadataTable, tableMetadata, columnMetadataArr, columnOrdinalArr, tableExtendedProperty);
            }
            finally
            {
              // nL sits in a finally, so it follows nd whether b returns normally or throws.
              azj.nL(tableId, evdefenSyncExtendedProperty);
            }
            TempTableWriter.G(azj, false, evdefenSyncExtendedProperty.Y, azk);
          }
          catch (Exception ex)
          {
            TempTableWriter.G(azj, false, evdefenSyncExtendedProperty.Y, azk, ex);
            throw;
          }
          finally
          {
            TempTableWriter.h(azj, isProcessed);
          }
        }
      }
      finally
      {
        if (inlineViewCommand != null)
        {
          inlineViewCommand.Dispose();
        }
      }

      // If b yields null, an empty WriteResult is returned instead, so callers never receive null.
      if (result == null)
      {
        result = new WriteResult();
      }
      return result;
    }

    protected internal override string BuildWhereClause(Mid tableId, ColumnInfo[] columnMetadataArr, int[] columnOrdinalArr, ColumnOptions evdefenSyncExtendedProperty)
    {
      ValueExpr whereCondition = null;
      for (int i = 0; i < columnOrdinalArr.Length; i++)
      {
        // Unmapped positions add no condition, but they still use up a parameter number, because
        // names come from i + 1.
        if (columnOrdinalArr[i] == -1)
        {
          continue;
        }
        
        ColumnRef columnIdentifier = new ColumnRef(columnMetadataArr[columnOrdinalArr[i]].Vt());
        // Names follow position, not ordinal: for columnOrdinalArr {2, -1, 0} the filter is col2 =
        // @p1 AND col0 = @p3.
        Literal hostParameter = new Literal("@p" + (i + 1));
        if (whereCondition == null)
        {
          whereCondition = new BinaryExpr(columnIdentifier, ColumnKind.Equal, hostParameter);
        }
        else
        {
          // Conditions nest to the left, each new equality ANDed onto everything built so far.
          whereCondition = new CaseExpr(whereCondition, LogicalOperator.And, new BinaryExpr(columnIdentifier, ColumnKind.Equal, hostParameter));

        }
      }
      // An empty array, or one holding only -1, leaves no condition, and this throws instead of
      // producing an unfiltered statement.
      if (whereCondition == null)
      {
        throw new InvalidOperationException("No column is mapped to build the row filter.");
      }
      string sql;
      if (KeywordValidator.QO(evdefenSyncExtendedProperty.A, "SoftDelete"))
      {
        // With the SoftDelete option, a JoinClause on the table takes only the _cdatasync_deleted
        // column, paired with a boolean literal, under the same filter in place of a
        // DeleteStatement.
        JoinClause sde = new JoinClause(null);
        sde.up(tableId);
        ExprList<ExprNode> valueList = new ExprList<ExprNode>();
        SqlExpr param4 = new Literal(LiteralType.Boolean, KeywordValidator.wn(azj.Jb(true, 3, 0)));
        ExprNode item5 = new ColumnRef("_cdatasync_deleted", param4);
        valueList.Add(item5);
        sde.uo(valueList);
        sde.uy(whereCondition);

        sql = azj.og(sde);
      }
      else
      {
        DeleteStatement dexpr = new DeleteStatement(null);
        dexpr.up(tableId);
        dexpr.uy(whereCondition);

        sql = azj.og(dexpr);
      }

      return sql;
    }
  }
}
