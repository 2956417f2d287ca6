/*
 * Runs one parameterized statement per row read from tableMetadata and sums the counts into
 * result.o. BuildKeyFilter builds the statement text. Columns whose tI() is true become equality
 * conditions and the rest become target items, each tied to a placeholder "@p" plus its ordinal.
 * Execute parses that text and creates one MHR per placeholder literal, then maps each placeholder
 * back to its source column. For every row it fills the MHR values and runs the statement. All of
 * this happens under the lock from azj.v(), inside the TempTableWriter bracket and the azj.nd/nL
 * pair.
 */
using System;
using System.Data.Common;

namespace DataProviders
{
  internal sealed class DuplicateRowUpdateCommand : BN
  {
    public DuplicateRowUpdateCommand(ProviderBase a, IErrorHandler c, int f) : base(a, c, f)
    {
    }

    public override WriteResult Execute(IBlockReader tableMetadata, Mid tableId, ColumnInfo[] columnMetadataArr, int[] columnOrdinalArr, ColumnOptions evdefenSyncExtendedProperty)
    {
      WriteResult result = new WriteResult();

      lock (azj.v())
      {
        // Placeholders here are "@p" plus each column's ordinal, unlike the position-based names
        // in DeleteCommand.BuildWhereClause.
        string sExe = BuildKeyFilter(tableId, columnMetadataArr, columnOrdinalArr);
        ExecuteCommand queryExpression = ExecuteCommand.i(sExe);

        CommandSink columnMetadataBoards = new CommandSink();

        FormatOptions formatOptions = azj.oa();
        // When azj.ng().u is set, each MHR is named by the literal's raw j() text; otherwise by
        // its i(formatOptions) rendering.
        bool oldForceHostQuery = azj.ng().u;
        // Filled in the same order as columnMetadataBoards, so index i names the same placeholder
        // in both lists.
        ItemList<string> targetColumnNames = new ItemList<string>();

        using (ExprEnumerator<Literal> ie1 = queryExpression.i().W().Y())
        {
          while (ie1.MoveNext())
          {
            Literal targetCol = ie1.Current;
            targetColumnNames.Add(targetCol.j());
            columnMetadataBoards.Add(new MHR(oldForceHostQuery ? targetCol.j() : targetCol.i(formatOptions), null));
          }
        }

        ColumnInfo[] columnMetadataArrTarget = tableMetadata.GetColumns();
        // Maps each placeholder i to the first position j in columnOrdinalArr whose "p" + ordinal
        // string KeywordValidator.b accepts against the placeholder name, or to -1 when none does.
        int[] columnMetadataAssoc = new int[columnMetadataBoards.j()];
        for (int i = 0; i < columnMetadataBoards.j(); i++)
        {
          string targetColName = targetColumnNames.GetItemAt(i);
          columnMetadataAssoc[i] = -1;
          for (int j = 0; j < columnOrdinalArr.Length; j++)
          {
            if (KeywordValidator.b(targetColName, 1, "p" + columnOrdinalArr[j], 0))
            {
              columnMetadataAssoc[i] = j;
              break;
            }
          }
        }
          
        int[] columnMetadataNaturalOrder = new int[columnMetadataArr.Length];
        // Indexed by column ordinal, so every entry of columnMetadataArr gets its own slot.
        for (int i = 0; i < columnMetadataArr.Length; i++)
        {
          // Each entry is the index that nV reports for the column's Vt() name among the reader's
          // columns, using option m; a -1 here makes the row loop bind null for that column.
          columnMetadataNaturalOrder[i] = TempTableWriter.nV(tableMetadata.GetColumns(), columnMetadataArr[i].Vt(), evdefenSyncExtendedProperty.m);
        }

        CommandExecution engineQuery = new CommandExecution(queryExpression, 1);
         
        bool iProcessed = true;
        try
        {
          TempTableWriter.h(azj, true, evdefenSyncExtendedProperty.Y, azk);
          // nd is paired with the nL after the loop, which is reached only when every row
          // succeeded.
          azj.nd(tableId, evdefenSyncExtendedProperty);

          // The statement runs once per row of tableMetadata, each time with that row's values.
          while (tableMetadata.MoveNext())
          {
            IOperation engineCursor = null;
            IBlockReader dataObject = null;
            try
            {
              SqlStringBuilder preparedParametersStr = null;
              for (int i = 0; i < columnMetadataAssoc.Length; i++)
              {
                MHR parameter = columnMetadataBoards.P(i);
                // columnMetadataAssoc[i] gives the position, columnOrdinalArr gives that
                // position's ordinal, and columnMetadataNaturalOrder gives the reader index that
                // holds its value.
                int columnMetadataRank = columnMetadataNaturalOrder[columnOrdinalArr[columnMetadataAssoc[i]]];
                object val = null;
                ColumnInfo columnMetadata = null;
                if (columnMetadataRank != -1)
                {
                  columnMetadata = columnMetadataArrTarget[columnMetadataRank];
                  val = tableMetadata.GetColumnValue(columnMetadataRank);
                }

                // Each row passes v the column value, or null when the reader has no matching
                // column, and passes i the VE() of the source column.
                parameter.v(val);
                parameter.i(columnMetadataArr[columnOrdinalArr[columnMetadataAssoc[i]]].VE());
                // The parameter trace is built only when azk is present, as "[Parameter
                // Column:..., DataType:..., Value:...]" entries joined by ", ".
                if (azk != null)
                {
                  if (preparedParametersStr == null)
                  {
                    preparedParametersStr = new SqlStringBuilder();
                  }
                  else
                  {
                    preparedParametersStr.SL(", ");
                  }
                  // A column missing from the reader is logged with <UNKNOWN> as its type, <NULL>
                  // as its value and the MHR's own B() text as its name.
                  if (columnMetadata == null)
                  {
                    preparedParametersStr.SL(ExceptionFactory.Y("[Parameter Column:{0}, DataType:{1}, Value:{2}]", parameter.B(), "<UNKNOWN>", "<NULL>"));
                  }
                  else
                  {
                    preparedParametersStr.SL(ExceptionFactory.Y("[Parameter Column:{0}, DataType:{1}, Value:{2}]", columnMetadata.Vt(), columnMetadata.VE(), val == null ? "<NULL>" : val));
                  }
                }
              }
              if (azk != null)
              {
                azk.ReportError(ProviderBase.awx, LogLevel.oo.nb(azj.nx()), ExceptionFactory.Y("Prepared Parameters: {0}.", preparedParametersStr.ToString()));
              }

              engineCursor = azj.on(engineQuery);
              dataObject = azj.Jt(engineCursor, columnMetadataBoards, 0);
              // Each row's GetInitialRowIndex() is added to result.o, so the reported total is the
              // sum over all rows.
              result.o += dataObject.GetInitialRowIndex();

            }
            catch (Exception ex)
            {
              // A failing row is logged and rethrown, which skips the remaining rows and sends
              // control to the outer catch.
              if (azk != null)
              {
                azk.ReportError(2, LogLevel.oo.nb(azj.nx()), "Updating duplicate row is failed. Error:{0}", KeywordValidator.hJ(ex));
              }
              throw;
            }
            finally
            {
              // The reader is closed before dk() is called on the operation, the reverse of their
              // creation order, and each only if it was created.
              if (dataObject != null)
              {
                dataObject.Close();
              }
              if (engineCursor != null)
              {
                engineCursor.dk();
              }
            }
          }
              
          azj.nL(tableId, evdefenSyncExtendedProperty);
            
          TempTableWriter.G(azj, true, evdefenSyncExtendedProperty.Y, azk);
        }
        catch (Exception ex)
        {
          TempTableWriter.G(azj, true, evdefenSyncExtendedProperty.Y, azk, ex);
          throw;
        }
        finally
        {
          TempTableWriter.h(azj, iProcessed);
        }
        // The success report with the total runs after the bracket closes, and only when azk is
        // present.
        if (azk != null)
        {
          azk.ReportError(5, LogLevel.oo.nb(azj.nx()), "Updating duplicate row is successful. Effected Row: {0}", result.o);
        }
      }

      return result;
    }

    protected internal override string BuildWhereClause(Mid tableId, ColumnInfo[] columnMetadataArr, int[] columnOrdinalArr, ColumnOptions evdefenSyncExtendedProperty)
    {
      // Returns null; Execute builds its statement through BuildKeyFilter instead.
      string result = null;
      return result;
    }

    protected internal string BuildKeyFilter(Mid tableId, ColumnInfo[] columnMetadataArr, int[] columnOrdinalArr)
    {
      JoinClause tableBinder = new JoinClause(null);
      ExprList<ExprNode> targetList = new ExprList<ExprNode>();
      ValueExpr predicateCondition = null;
      for (int index = 0; index < columnOrdinalArr.Length; index++)
      {
        if (columnOrdinalArr[index] == -1)
        {
          continue;
        }
        ColumnInfo evdeFenColumn = columnMetadataArr[columnOrdinalArr[index]];
        // Columns with tI() true go into the AND-chained filter and all others become target
        // items. For ordinals {0, 2} where only column 0 has tI() true, the target is col2 with
        // @p2 and the filter is col0 = @p0.
        if (evdeFenColumn.tI())
        {
          BinaryExpr expr = new BinaryExpr(new ColumnRef(evdeFenColumn.Vt()), ColumnKind.Equal, new Literal("@p" + columnOrdinalArr[index]));
          if (predicateCondition == null)
          {
            predicateCondition = expr;
          } else
          {
            predicateCondition = new CaseExpr(predicateCondition, LogicalOperator.And, expr);
          }
        }
        else
        {
          ExprNode selectItem = new ColumnRef(evdeFenColumn.Vt(), new Literal("@p" + columnOrdinalArr[index]));
          // Select Target
          targetList.Add(selectItem);
        }
      }
      
      // If no column has tI() true, predicateCondition is still null when it reaches uy.
      tableBinder.uo(targetList);
      // FROM {TableID} WHERE {predicateCondition}
      tableBinder.up(tableId);
      tableBinder.uy(predicateCondition);

      // The string from O() after h(tableBinder) is the text that Execute parses again with
      // ExecuteCommand.i.
      ColumnNamer selectTarget = ColumnNamer.Y();
      selectTarget.h(tableBinder);

      string result = selectTarget.O();
      return result;
    }
  }
}
