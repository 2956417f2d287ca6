/*
 * Presents a sliced query as one forward-only result set by chaining groups of slices. Each group
 * is a SlicedResultSet built from a batch of parsed statements; when a group runs dry,
 * FetchPendingSlices recompiles the select for the table alias and the next batch is composed,
 * given the stored session and rewound. All groups share one UniqueRowSet. Release clears it and
 * removes the alias from the context, which is the flag FetchPendingSlices checks for more slices.
 */
using System;

namespace DataProvider
{
  // sliced execution adapter
  internal sealed class SlicedQuery : ResultSet, IDataReader2
  {
    ResultSet current;
    IEmitContext emitContext;
    bool compileFlag;
    QualifiedName table;
    IStatementBuilder builder;
    IFactory factory;
    int commandBehavior;
    bool executeDirect;
    UniqueRowSet uniqueRows;
    ConnectionSettings5[] columns;
    IConnectionHandler session;

    public SlicedQuery(IEmitContext emitContext, ParsedStatement[] statements, QualifiedName table, bool compileFlag, IStatementBuilder builder, IFactory factory, int commandBehavior, bool executeDirect)
    {
      this.emitContext = emitContext;
      this.compileFlag = compileFlag;
      this.table = table;
      this.builder = builder;
      this.factory = factory;
      this.commandBehavior = commandBehavior;
      this.executeDirect = executeDirect;
      // The same instance goes to every group composed later, so it lives as long as this query.
      this.uniqueRows = new UniqueRowSet(emitContext.GetContext());

      // The first group must have metadata: batches that produce no columns are passed over for
      // the next pending batch, until one has columns or none remain.
      while (statements != null && this.ComposeSlices(statements, true) == false)
      {
        statements = this.FetchPendingSlices();
      }

      // Columns are fixed by the first group; later groups are composed without metadata and these
      // columns are still reported.
      this.columns = this.current == null ? null : this.current.GetColumns();
    }
    bool ComposeSlices(ParsedStatement[] statements, bool requireMetadata)
    {
      CompositeNode group = new NodeGroup();

      IDiagnosticsReporter reporter = QueryExecModel.m((EvdeFenStatement)this.emitContext.GetContext().GetFactory());

      reporter.ReportNamed("Executing h-sliced query! Composing united result set with slices", TraceLevel.Verbose);

      int index;
      for (index = 0; index < statements.Length; index++)
      {
        ParsedStatement statement = statements[index];
        group.AddChild(statement.AsSelect());

        reporter.AddMessage(index, statement.GetNode().ToString());
      }

      SlicedResultSet slicedResult = new SlicedResultSet(
          group.GetChildren(),
          this.builder,
          this.factory,
          this.commandBehavior,
          emitContext,
          this.executeDirect,
          this.uniqueRows,
          requireMetadata
        );

      // With requireMetadata false the new group is always kept, even without columns.
      this.current = requireMetadata && slicedResult.GetColumns() == null ? null : slicedResult;
      return this.current != null;
    }
    ParsedStatement[] FetchPendingSlices()
    {
      IDiagnosticsReporter reporter = QueryExecModel.m((EvdeFenStatement)this.emitContext.GetContext().GetFactory());

      // The alias name in the context marks that slices are pending; without it the chain ends.
      if (emitContext.GetContext().HasName(this.table.GetAlias()) == false)
      {
        reporter.ReportNamed("There are no pending slices", TraceLevel.Info);
        return null;
      }

      reporter.ReportNamed("Continue with pending slices", TraceLevel.Info);
      IChunkList chunks = this.emitContext.CompileSelect(this.compileFlag, true, this.table);
      ParsedStatement[] commands = chunks.GetCommands();
      // An empty command array counts as no pending slices.
      ParsedStatement[] result = commands == null || commands.Length == 0 ? null : commands;

      return result;
    }

    public bool IsBuffered()
    {
      return false;
    }
    /// <summary>
    /// After a group ends it is released and the next pending group is composed without requiring
    /// metadata, then given the current session and rewound.
    /// </summary>
    public bool AdvanceRow()
    {
      while (this.current != null)
      {
        if (this.current.AdvanceRow())
        {
          return true;
        }

        this.current.Release();
        this.current = null;

        System.Exception error = null;
        bool composed = false;
        IDiagnosticsReporter reporter = QueryExecModel.m((EvdeFenStatement)this.emitContext.GetContext().GetFactory());
        try
        {
          reporter.Note("Look for pending slices.");

          ParsedStatement[] pending = this.FetchPendingSlices();

          // Stays false when nothing is pending, which leaves current null and ends the loop with
          // false.
          composed = pending != null && this.ComposeSlices(pending, false) && this.current != null;
        }
        catch (System.Exception e)
        {
          error = e;
          throw;
        }
        finally
        {
          // Also runs on success, reporting a null error.
          reporter.ReportException(error, null);
        }

        if (composed)
        {
          // The session given earlier is passed on, since this group did not exist when
          // SetSessionSource ran.
          this.current.SetSessionSource(this.session);
          this.current.Fetch(-1);
        }
      }

      return false;
    }
    public bool Fetch(int mode)
    {
      if (mode == -1)
      {
        if (this.current != null && this.current.Fetch(mode))
        {
          return true;
        }

        // After moving to a new group, Fetch(-2) resets that group's row index to -1, so the row
        // just consumed by AdvanceRow is read again by the next AdvanceRow.
        return this.AdvanceRow() && this.current != null && this.current.Fetch(-2);

      }

      return false;
    }
    public void Release()
    {
      this.uniqueRows.Clear();
      if (this.current != null)
      {
        this.current.Release();
        this.current = null;
      }

      // Removing the alias makes any later FetchPendingSlices report that nothing is pending.
      this.emitContext.GetContext().RemoveName(this.table.GetAlias());
    }
    public ConnectionSettings5[] GetColumns()
    {
      return this.columns;
    }
    public object GetValue(int index)
    {
      return this.current != null ? this.current.GetValue(index) : null;
    }
    public object GetValueAt(int index, int option)
    {
      return this.current != null ? this.current.GetValueAt(index, option) : null;
    }
    public int ColumnCount()
    {
      return this.columns != null ? this.columns.Length : 0;
    }
    public int RowCount()
    {
      return this.current != null ? this.current.RowCount() : 0;
    }
    public void SetSessionSource(IConnectionHandler session)
    {
      this.session = session;

      if (this.current != null)
      {
        this.current.SetSessionSource(session);
      }
    }

    public bool IsNoRowLimit(int limit)
    {
      // Only -1 counts as no row limit.
      return limit == -1;
    }

    public int GetRowCountInt()
    {
      return this.current == null ? 0 : this.current.RowCount();
    }

    public void SetFetchSize(int size)
    { 
    }

    public int GetFetchDirection()
    {
      return 1;
    }

    public bool HasActiveResult()
    {
      return this.current != null;
    }

    public bool HasActiveResultFlag()
    {
      return this.current != null;
    }

    public bool IsForwardOnly()
    {
      return true;
    }
  }
}
