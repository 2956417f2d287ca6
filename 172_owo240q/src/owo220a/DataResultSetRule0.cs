using System;
using System.Collections;

namespace owo220a
{
  internal class SelectQueryRule : GpY, mI, CB
  {
    // The qualifiers of the tables in the inner query.
    private XEA<string> tableQualifiers = null;

    // The map from table aliases to table names.
    private VBG<string, string> tableAliases = null;

    // The metadata
    private XEA<XWs> resultMetadata = null;

    // The map for the column names of the top-level query.
    private VBG<string, SourceColumn> renamedColumns = null;

    // The keys' names.
    private VBG<string, string> keyColumns = null;

    // Column information table
    private VCN columnIndexes = null;

    // The reader of the chunks.
    private VWG chunkReader = null;

    // Whether the query is from another inner query.
    private bool isNestedQuery = false;

    // The count of returned rows.
    private int rowCount = 0;

    // The buffered rows.
    private GdA rowBuffer = null;

    // The trunk to its state
    private GoF trunkInfo = null;

    // The chunk nodes.
    private GoA chunkNodes = null;

    public void PA(VWX row)
    {
      bool isData = !IF.Us(row.HH("@isschema"), false);
      if (!isData)
      {
        this.AddSchemaRow(row);
      }
      else
      {
        VCG values = (VCG)((object)row.ER());
        if (values.I() != columnIndexes.C())
        {
          // Pads the row's values to the larger of the schema column count and the value count, so
          // the ordinals in columnIndexes stay in range for every column.
          values.e(columnIndexes.C() > values.I() ? columnIndexes.C() : values.I());
        }
        VWX output = base.J.Em();
        output.HQ(true);
        output.HS(values);
        output.Hl(columnIndexes);
        base.J.Ef();
      }
    }

    public string PB()
    {
      string result = null;
      return result;
    }

    public void cS(VTd context)
    {
      D(context);
      try
      {
        Execute();
      }
      catch (Ad xx)
      {
        throw xx;
      }
      catch (System.Exception xxx)
      {
        throw new Ad("CoreException", IF.nW(xxx), xxx);
      }
    }

    private void Execute()
    {
      // A parallel level of 0 or 1 reads rows serially. A higher level with no chunk URL splits
      // the result into pages, one per chunk. A higher level with a chunk URL reads that single
      // chunk.
      int parallelLevel = IF.z(this.V.HH("parallellevel"), 0);
      if (parallelLevel <= 1)
      {
        ReadRows();
      }
      else if (IF.Uq(base.J.HY("chunkurl")))
      {
        AddChunkPages();
      }
      else
      {
        // Read the chunk given by its URL.
        base.J.Hc(new GjX());
      }
    }

    // Read the rows of the query.
    private void ReadRows()
    {
      try
      {
        string nextRows = this.V.HH("rows@next");
        if (IF.Uq(nextRows))
        {
          this.RewriteNestedQuery();

          if (Y)
          {
            XLm statement = base.k.a();
            this.V.nT("sqltext", IF.Ug(base.k.o(), false));

            // Deal with the result.
            if (statement != null)
            {
              XpG<XdY> results = statement.I();
              t(this.V, results);
            }
          }
          else
          {
            // Normalize the query and get metadata.
            resultMetadata = this.GetMetadata(base.k.w());

            // Rename the columns in the query.
            ColumnRewriter rewriter = new ColumnRewriter(base.k.w(), resultMetadata);
            rewriter.Xc(base.k);

            // Normalize the statement.
            keyColumns = rewriter.GetKeyColumns();

            // Re-serialize the query text.
            GLE writer = new GLE();
            writer.jv(GLU.cyf);
            this.V.nT("sqltext", IF.Ug(writer.jI(base.k.a()), false));

            // Read data from the execution result.
            XpG<XdY> results = base.k.a().I();
            if (results != null && results.o() > 0)
            {
              x(this.V, results, resultMetadata);
            }
          }
        }

        // Continue with the reader of a running query.
        chunkReader = GetChunkReader();
        if (chunkReader != null)
        {
          // When a stored reader exists, the row count resumes from the "rows@next" value. If that
          // value is absent or unparsable it starts at 0.
          rowCount = IF.z(nextRows, 0);
          long start = VCk.a();
          // A stored reader that has no more pages is ended. Otherwise only the next page is
          // output, and the method returns without re-running the query.
          if (chunkReader.EG())
          {
            OutputRows(start);
          }
          else
          {
            EndReading();
          }
          return;
        }

        ((VTF)base.J).fY(new GjL(), this.V, this);

        XEY store = (XEY)base.J.Hn("statestore");
        if (store.Tl("trunkinfo") != null)
        {
          GoF trunk = (GoF)store.Tl("trunkinfo");
          trunk.q(columnIndexes);
        }

        // Retrieve all chunks.
        GoA nodes = (GoA)store.Tl("chunknodes");
        if (nodes != null && !nodes.j())
        {
          VWX settings = base.J.EX();
          IF.Uq(this.V, settings, false);
          VCh<Goh> chunks = nodes.v();
          // Each chunk URL is written under the same key with its position as an index, so the
          // reader receives every chunk in order.
          for (int index = 0; index < chunks.h(); index++)
          {
            settings.fT("chunkurl", chunks.k(index).c, index);
          }
          chunkReader = base.J.TA(new Gjk(), settings);
          chunkReader.AY(1);
          chunkReader.AX(IF.z(this.V.HH("Timeout"), 60));
          XBp state = new XBp();
          state.f = chunkReader;
          // The reader is saved in the state store under the key from FY.z. A later call to
          // ReadRows finds it there through GetChunkReader and continues from the next page.
          store.Xl(FY.z(base.J, this.V), state);

          // Output the first rows.
          OutputRows(VCk.a());
        }
      }
      catch (Ad xx)
      {
        throw xx;
      }
      catch (System.Exception xxx)
      {
        throw new Ad("CoreException", IF.nW(xxx), xxx);
      }
    }

    // Add a page for each chunk of the result.
    private void AddChunkPages()
    {
      try
      {
        this.RewriteNestedQuery();

        if (Y)
        {
          this.V.nT("sqltext", IF.Ug(base.k.o(), false));

          // Deal with the result.
          XLm statement = base.k.a();
          if (statement != null)
          {
            XpG<XdY> results = statement.I();
            t(this.V, results);
          }
        }
        else
        {
          // Normalize the query, then get metadata.
          resultMetadata = this.GetMetadata(base.k.w());

          // Rename the columns in the query,
          ColumnRewriter rewriter = new ColumnRewriter(base.k.w(), resultMetadata);
          rewriter.Xc(base.k);

          // Normalize the statement.
          keyColumns = rewriter.GetKeyColumns();

          // Re-serialize the query text.
          GLE writer = new GLE();
          writer.jv(GLU.cyf);
          this.V.nT("sqltext", IF.Ug(writer.jI(base.k.a()), false));

          // Read data from the execution result.
          XpG<XdY> results = base.k.a().I();
          if (results != null && results.o() > 0)
          {
            x(this.V, results, resultMetadata);
          }
        }
      }
      catch (Ad xx)
      {
        throw xx;
      }
      catch (System.Exception xxx)
      {
        throw new Ad("CoreException", IF.nW(xxx), xxx);
      }

      ((VTF)base.J).fY(new GjL(), this.V, this);

      XEY store = (XEY)base.J.Hn("statestore");
      if (store.Tl("trunkinfo") != null)
      {
        trunkInfo = (GoF)store.Tl("trunkinfo");
        trunkInfo.q(columnIndexes);
      }

      chunkNodes = (GoA)store.Tl("chunknodes");

      // Get the page provider.
      XAp pageProvider = (XAp)base.J.Hn("pageprovider");

      // Add a page for each chunk.
      if (chunkNodes != null)
      {
        // Set information (included URL) for each page.
        VCh<Goh> chunks = chunkNodes.v();
        int pageSize = IF.z(cyq.XH("PageSize"), 5000);
        int pageIndex = 0;
        for (int index = 0; index < chunks.h(); index++)
        {
          Goh chunk = chunks.k(index);
          VWX settings = XBF.F();
          IF.Uq(this.V, settings, false);
          settings.nT("chunkurl", chunk.c);
          settings.nT("chunkindex", IF.UK(chunk.W));
          settings.nT("rowcount", IF.UK(chunk.u));
          settings.nT("pageindex", IF.UK(pageIndex));
          settings.nT("chunksize", IF.UK(chunk.y));

          // The identifier is the index of the chunk.
          XBo page = new XBo(IF.UK(chunk.W), settings);
          ((XAs)pageProvider).y(page);
          // Advances the running page index by the number of pages this chunk spans, rounded up by
          // one. For example, 12000 rows with a page size of 5000 add 3; exactly 10000 rows also
          // add 3, so an exact multiple reserves one extra index.
          pageIndex = pageIndex + (chunk.u / pageSize + 1);
        }
      }
    }

    // Get the reader stored for this query.
    private VWG GetChunkReader()
    {
      XEY store = (XEY)base.J.Hn("statestore");
      rowBuffer = (GdA)store.Tl("rowbuffer");

      // One row buffer is shared through the state store and created only on first use. Its size
      // comes from PageBufferSize, which defaults to 50.
      if (rowBuffer == null)
      {
        int bufferSize = IF.z(this.V.HH("PageBufferSize"), 50);
        rowBuffer = new GdA(bufferSize, cyq);
        store.Xl("rowbuffer", rowBuffer);
      }

      string key = FY.z(base.J, this.V);
      XBp state = (XBp)store.Tl(key);
      VWG reader;
      if (state != null)
      {
        // Refer the state of the reader.
        GoF trunk = (GoF)store.Tl("trunkinfo");
        columnIndexes = trunk.D();
        reader = state.f;
      }
      else
      {
        reader = null;
      }
      return reader;
    }

    private void EndReading()
    {
      chunkReader.EA();
    }

    private void OutputRows(long start)
    {
      if (!chunkReader.EG())
      {
        return;
      }

      // Fetch the current page.
      chunkReader.Ei();

      GjZ page = rowBuffer.y();
      VCR message = new VCR();
      message.AT("[Reading] ").AT(page.b()).AT("(rows) ").AT(VCk.a() - start).AT(" (ms)");
      GoY.j(cyq, 5, message.ToString());

      // Output the rows of the page.
      Vms output = ((VTF)base.J).v();
      for (int index = 0; index < page.b(); index++)
      {
        VCG values = page.U(index);
        VmZ row = new VmZ(false, columnIndexes, values, (VCG)null);
        VQp item = new VQp((string)null, row);
        output.fz(item);
        rowCount = rowCount + 1;
      }
      // The consumed page is handed back to the buffer after its rows are emitted.
      rowBuffer.t().e(page);

      // Report the count of returned rows.
      XXL provider = (XXL)base.J.Hn("PAGEPROVIDER");
      provider.mu(rowCount.ToString());
    }

    private void RewriteNestedQuery()
    {
      if (base.k.a() == null)
      {
        return;
      }

      XjL query = base.k.w();
      if (!query.dY())
      {
        return;
      }

      // Set the flag for a child query.
      isNestedQuery = true;

      // Collect the tables of the query.
      TableAliasCollector collector = new TableAliasCollector();
      collector.Xc(base.k);

      tableAliases = collector.GetAliases();
      tableQualifiers = collector.GetQualifiers();

      // The new result columns.
      XpG<XpY> columns = new XpG<XpY>();

      // Rewrite the query.
      renamedColumns = new VBG<string, SourceColumn>();
      XLm statement = base.k.a();
      XpG<XpY> results = statement.dO();
      for (int index = 0; index < results.o(); index++)
      {
        XpY column = results.b(index);

        // Only plain column references bound to a table are renamed. Every other expression is
        // passed through unchanged, so the column count and order of the select list stay the
        // same.
        if (!(column is Xoh) || column.dn() == null)
        {
          columns.Add(column);
          continue;
        }
        Xjm table = column.dn();

        // The alias of the table of the column.
        string alias = table.v();

        // Aliases were recorded in lower case by TableAliasCollector, so the lookup lowers the
        // alias too. A column whose table is not among the collected aliases keeps its original
        // expression.
        if (!tableAliases.ContainsKey(alias.ToLower()))
        {
          columns.Add(column);
          continue;
        }
        // The new result name is the alias joined straight onto the column name with no separator.
        // For example, alias "a" and column "id" give "aid". The lowered form is the key that
        // AddSchemaRow uses to look up the original alias and column.
        string name = alias + column.h();

        // Record the new result expression.
        columns.Add(new Xoh(table, column.k(), name));

        // Record the original names.
        renamedColumns.cu(name.ToLower(), new SourceColumn(alias, column.h()));
      }

      // The rewritten select list replaces the original one. The query context is then rebuilt
      // from the same text, statement and type, so that later steps see the modified statement.
      statement.JP(columns);

      XdL statementType = base.k.q();
      base.k = new XjI(base.k.o(), statement, statementType);
    }

    // Write column information to the column table.
    private void AddSchemaRow(VWX row)
    {
      string tableName = row.HH("TableName");
      string columnName = row.HH("ColumnName");
      if (columnIndexes == null)
      {
        columnIndexes = new VCN();
      }

      string key = null;
      if (isNestedQuery)
      {
        if (renamedColumns.ContainsKey(columnName.ToLower()))
        {
          // Use the original column name.
          SourceColumn original = renamedColumns.C(columnName.ToLower());
          key = original.Table + "." + original.Column;
        }
        else if (!IF.Uq(tableName))
        {
          key = GetTableName(tableName) + "." + this.GetColumnName(tableName, columnName);
        }
        else
        {
          key = this.GetColumnName(tableName, columnName);
        }

        // In a nested query, keys are lowered "table.column" pairs, so the same column name from
        // two tables gets two indexes. Duplicate keys keep the first index assigned.
        if (!columnIndexes.ContainsKey(key.ToLower()))
        {
          columnIndexes.t(key.ToLower(), columnIndexes.C());
        }
      }
      else
      {
        // At the top level the key is the bare lowered column name, so a second column with the
        // same name shares the first one's index.
        key = columnName.ToLower();
        if (!columnIndexes.ContainsKey(key))
        {
          columnIndexes.t(key, columnIndexes.C());
        }
      }

      // Rewrite the column information.
      VWX output = base.J.Em();
      output.HQ(true);
      output.Hl(row.Ed());
      Hashtable ordinals = row.Ed();
      VCG values = (VCG)row.ER().Clone();
      int ordinal;
      // The schema row reports the renamed result column; the original table and column names are
      // written back into its TableName and ColumnName values.
      if (renamedColumns != null && renamedColumns.ContainsKey(columnName.ToLower()))
      {
        // Replace the values of the result with the original values.
        SourceColumn original = renamedColumns.C(columnName.ToLower());
        ordinal = (int)ordinals["TableName".ToLower()];
        values.r(ordinal, original.Table);
        ordinal = (int)ordinals["ColumnName".ToLower()];
        values.r(ordinal, original.Column);
      }

      // A schema row with an empty table name at the top level takes the name of the query's
      // table. Names starting with "SYS$" are never resolved against the query.
      if (IF.Uq(tableName) && !isNestedQuery)
      {
        // Use the table of the query.
        XjL query = base.k.w();
        if (query != null && query.WZ() != null)
        {
          tableName = query.WZ().v();
          ordinal = (int)ordinals["TableName".ToLower()];
          values.r(ordinal, tableName);
        }
      }
      else if (!IF.Uq(tableName) && !tableName.StartsWith("SYS$"))
      {
        string realTableName = GetTableName(tableName);
        if (!(IF.Uq(realTableName) || realTableName.Equals(tableName)))
        {
          ordinal = (int)ordinals["TableName".ToLower()];
          values.r(ordinal, realTableName);
        }

        string realColumnName = this.GetColumnName(tableName, columnName);
        if (!(IF.Uq(realColumnName) || IF.Uj(realColumnName, columnName)))
        {
          ordinal = (int)ordinals["ColumnName".ToLower()];
          values.r(ordinal, realColumnName);
        }
      }

      // Mark the key columns of the query.
      if (keyColumns != null && keyColumns.ContainsKey(columnName.ToLower()))
      {
        // The key-column map is keyed by the lowered column name. Any schema row whose column name
        // matches is therefore marked as a key, whatever its table.
        ordinal = (int)ordinals["IsKey".ToLower()];
        values.r(ordinal, "True");
      }
      output.HS(values);
      base.J.Ef();
    }

    // Return the name of a table.
    private string GetTableName(string alias)
    {
      XjL query = base.k.w();
      string result;
      if (query == null)
      {
        result = alias;
      }
      else
      {
        Xjm table = query.JJ(alias);
        if (table == null)
        {
          result = alias;
        }
        else
        {
          result = table.v();
        }
      }
      return result;
    }

    // Return the name of a column.
    private string GetColumnName(string tableName, string columnName)
    {
      XjL query = base.k.w();
      string result;
      if (query == null)
      {
        result = columnName;
      }
      else
      {
        XpY column = query.F(tableName, columnName);
        if (column == null)
        {
          result = columnName;
        }
        else
        {
          result = column.h();
        }
      }
      return result;
    }

    // Get metadata.
    private XEA<XWs> GetMetadata(XjL query)
    {
      XEA<XWs> metadata = new XEA<XWs>();
      XEA<XWs> result;

      // Metadata is resolved through the query resolver only when the inner query refers to more
      // than one distinct qualifier. Predicate columns are then added to that result. Otherwise
      // the column metadata is read table by table.
      if (tableQualifiers != null && tableQualifiers.WQ() > 1)
      {
        XEh resolver = new XEh(cyq, query);
        XEG provider = new XEG(resolver);

        // Get metadata.
        result = provider.M();
        if (query.dm() != null)
        {
          // Add the columns of the predicates.
          PredicateColumnCollector collector = new PredicateColumnCollector();
          resolver.L(query.dm(), (Fo)null, collector);
          for (int index = 0; index < collector.Columns.WQ(); index++)
          {
            result.Add(collector.Columns.nu(index));
          }
        }
      }
      else
      {
        // Obtain the metadata of the tables in the query.
        VBG<string, ms> tables = cyq.XK(query);
        VCI names = tables.D();
        while (names.EK())
        {
          ms table = tables.C((string)names.EB());
          for (int index = 0; index < table.k(); index++)
          {
            metadata.Add(XWs.E(-1, table.j(index), table.j(index), table.x(index), table.b(index), ((QL<XWA>)table).x(index)));
          }
        }
        result = metadata;
      }
      return result;
    }
  }

  // Rename the column
  internal sealed class ColumnRewriter : BN
  {
    // The statement
    private XLm statement;

    // The map for the key columns.
    private VBG<string, string> keyColumns = null;

    // The metadata of the result.
    private XEA<XWs> metadata;

    public ColumnRewriter(XLm statement, XEA<XWs> metadata)
    {
      this.statement = statement;
      this.metadata = metadata;
    }

    // Get the map for the key columns.
    public VBG<string, string> GetKeyColumns()
    {
      VBG<string, string> result = keyColumns;
      return result;
    }

    // Clone a result expression.
    protected override XpY Xf(XpY column)
    {
      XpY result;
      if (atn != XNW.ResultColumn)
      {
        result = base.Xf(column);
      }
      else if (column is XoV)
      {
        column = this.RewriteAggregate((XoV)column);
        result = base.Xf(column);
      }
      else if (!(column is Xoh))
      {
        result = base.Xf(column);
      }
      else
      {
        // Get the table of the column.
        Xjm table = column.dn();
        // A column with no table qualifier is taken to belong to the statement's main table.
        if (table == null)
        {
          table = statement.WZ();
        }

        // Record the key columns.
        XWs info = GpY.I(table.p(), table.I(), table.v(), column.h(), metadata);
        if (info != null && info.k())
        {
          if (keyColumns == null)
          {
            keyColumns = new VBG<string, string>();
          }
          // Key columns are keyed by the lowered name and map to the name as written.
          keyColumns.cu(column.h().ToLower(), column.h());
        }

        // Clone the column.
        result = base.Xf(column);
      }
      return result;
    }

    // Rewrite an aggregate expression.
    private XpY RewriteAggregate(XoV function)
    {
      XpY result;
      // COUNT_BIG is rewritten as COUNT with the same arguments; every other aggregate is kept as
      // it is.
      if (IF.Uj("COUNT_BIG", function.k()))
      {
        result = new XoV("COUNT", function.h(), function.y(), function.C());
      }
      else
      {
        result = function;
      }
      return result;
    }
  }

  // Retrieve the tables in the inner query
  internal sealed class TableAliasCollector : BN
  {
    // The qualifiers of the tables.
    private XEA<string> qualifiers = new XEA<string>();

    // Maps table aliases to table names.
    private VBG<string, string> aliases = new VBG<string, string>();

    // Get the map for the table aliases.
    public VBG<string, string> GetAliases()
    {
      VBG<string, string> result = this.aliases;
      return result;
    }

    // Get the qualifiers of the tables.
    public XEA<string> GetQualifiers()
    {
      XEA<string> result = this.qualifiers;
      return result;
    }

    // Get the names of a table in a from clause
    protected override Xjm Xf(Xjm table)
    {
      Xjm result;
      if (table == null)
      {
        result = base.Xf(table);
      }
      else
      {
        string alias = table.v();
        string name = table.b();
        if (alias == null)
        {
          // A table without an alias is recorded under its own lowered name, so column references
          // that use the bare table name also match.
          this.aliases.cu(name.ToLower(), name);
        }
        else
        {
          this.aliases.cu(alias.ToLower(), name);
        }

        // Record the qualifier of the table.
        string qualifier = table.I();
        // Qualifiers are recorded once each, and empty ones are skipped. Their count decides how
        // GetMetadata resolves metadata.
        if (!(IF.Uq(qualifier) || qualifiers.Contains(qualifier)))
        {
          qualifiers.Add(qualifier);
        }

        // Continue the normalization.
        result = base.Xf(table);
      }
      return result;
    }
  }

  // Store column name infromation.
  internal sealed class SourceColumn
  {
    public string Table;
    public string Column;

    public SourceColumn(string table, string column)
    {
      this.Table = table;
      this.Column = column;
    }
  }

  // Collect the metadata of the columns in predicates.
  internal sealed class PredicateColumnCollector : XkT
  {
    public readonly XEA<Xpd> Predicates = new XEA<Xpd>();

    // The column metadata.
    public readonly XEA<XWs> Columns = new XEA<XWs>();

    public PredicateColumnCollector()
    {
    }

    // Obtain the metadata of a predicate.
    public void XR(XEG provider, Xpd predicate)
    {
      // Metadata is collected only for predicates that pass either of the two checks. A column
      // whose metadata lookup throws is skipped, but its predicate is still recorded.
      if (predicate.q() || predicate.t())
      {
        try
        {
          Columns.Add(provider.k((XpY)predicate.I()));
        }
        catch (System.Exception)
        {
          // ignore the error.
        }
        Predicates.Add(predicate);
      }
    }
  }

  // Run UPDATE and MERGE statements, rewriting joined updates to an update from a temporary table
  internal class MergeUpdateRule : GpY, mI, CB
  {
    // The statement's Type
    private XdL statementType;

    // The tables of the query
    private VBG<string, ms> tables;

    // Column information table
    private VCN columnIndexes = null;

    public string PB()
    {
      string result = null;
      return result;
    }

    public void cS(VTd context)
    {
      D(context);
      try
      {
        this.Execute();
      }
      catch (Ad xx)
      {
        throw xx;
      }
      catch (System.Exception xxx)
      {
        throw new Ad("CoreException", IF.nW(xxx), xxx);
      }
    }

    public void PA(VWX row)
    {
      // Rows that carry an ordinal table and a non-empty schema flag are treated as schema rows
      // and only record column indexes. Every other row is reported as counts of affected rows.
      if (!(row.Ed() == null || IF.Uq(row.HH("@isschema"))))
      {
        // Record the index for a column
        string columnName = row.HH("ColumnName");
        if (columnIndexes == null)
        {
          columnIndexes = new VCN();
        }
        if (!columnIndexes.ContainsKey(columnName.ToLower()))
        {
          columnIndexes.t(columnName.ToLower(), columnIndexes.C());
        }
      }
      else if (Y)
      {
        VCG values = (VCG)((object)row.ER());
        b(new string[] {
          "number of rows updated",
          "number of rows inserted",
          "number of multi-joined rows updated"}, values, columnIndexes);
      }
      else if (statementType == XdL.Update)
      {
        VCG values = (VCG)((object)row.ER());
        b(new string[] {
          "number of rows updated",
          "number of multi-joined rows updated"}, values, columnIndexes);
      }
      else if (statementType == XdL.Merge)
      {
        VCG values = (VCG)((object)row.ER());
        b(new string[] {
          "number of rows updated",
          "number of rows inserted",
          "number of multi-joined rows updated"}, values, columnIndexes);
      }
    }

    private void Execute()
    {
      if (Y)
      {
        this.ExecuteOriginal();
        return;
      }

      bool isJoinedUpdate = false;
      XLm statement = null;
      statementType = this.k.q();
      if (statementType == XdL.Update)
      {
        statement = this.k.z();
        if (((Xdk)statement).I() != null)
        {
          isJoinedUpdate = true;
        }
      }
      else if (statementType == XdL.Merge)
      {
        statement = this.k.aL();
      }
      else
      {
        throw new Ad("CoreException", IF.sf("The statement '{0}' is not supported.", new string[] { this.k.o() }));
      }

      // Convert update statements that refer to join statements.
      if (isJoinedUpdate)
      {
        // A joined UPDATE runs only when the "mergeupdate" option is on. Otherwise it is rejected
        // as unsupported.
        if (cyq.Ym("mergeupdate", false))
        {
          ExecuteMergeUpdate(statement);
        }
        else
        {
          throw new Ad("CoreException", IF.sf("The operation '{0}' is not supported as a batch operation.", new string[] { "UPDATE" }));
        }
      }
      else
      {
        ExecuteDirect(statement);
      }
    }

    // UPDATE and MERGE statements.
    private void ExecuteDirect(XLm statement)
    {
      try
      {
        tables = cyq.XK(this.k.a());

        // Serialize the query text.
        GLE writer = new GLE();
        writer.jv(GLU.cyf);
        this.V.nT("sqltext", IF.Ug(writer.jI(statement), false));

        // Read rows.
        XpG<XdY> results = this.k.a().I();
        if (results != null && results.o() > 0)
        {
          o(this.V, results, tables);
        }
      }
      catch (Ad xx)
      {
        throw xx;
      }
      catch (System.Exception xxx)
      {
        throw new Ad("CoreException", IF.nW(xxx), xxx);
      }
      J.fY(new GjL(), this.V, this);
    }

    // Run the original query text.
    private void ExecuteOriginal()
    {
      try
      {
        XLm statement = this.k.a();
        this.V.nT("sqltext", IF.Ug(this.k.o(), false));

        // Read rows,
        if (statement != null)
        {
          XpG<XdY> results = statement.I();
          t(this.V, results);
        }
        J.fY(new GjL(), this.V, this);
      }
      catch (System.Exception xxx)
      {
        throw new Ad("CoreException", IF.nW(xxx), xxx);
      }
    }

    // Run a joined UPDATE through a temporary table.
    private void ExecuteMergeUpdate(XLm statement)
    {
      int updatedRows = 0;
      Xjm temporaryTable = null;
      Exception error = null;
      bool created = false;
      VWX settings = XBF.F();
      IF.Uq(this.V, settings, false);
      try
      {
        tables = cyq.XK(this.k.a());

        // A primary key is required, because the rewritten UPDATE joins the target to the
        // temporary table on key columns.
        if (!C(statement, tables))
        {
          throw new Ad("CoreException", "The primary was required for Merge statement.");
        }

        // Search a temporarily table.
        temporaryTable = this.a(statement.WZ());
        // When no temporary table is returned, the error is recorded instead of thrown, so the
        // count report below still runs with 0 rows.
        if (temporaryTable == null)
        {
          error = new Ad("CoreException", IF.sf("The temporarily table for table '{0}' already exists.", new string[] { statement.j() }));
        }
        else if (this.L(settings, BuildCreateTable(temporaryTable, statement)))
        {
          // Construct a temporarily table.
          created = true;
          if (FillTemporaryTable(temporaryTable, (Xdk)statement))
          {
            updatedRows = ExecuteUpdate(temporaryTable, statement);
          }
        }
      }
      catch (System.Exception ex)
      {
        error = ex;
      }
      finally
      {
        // The temporary table is dropped only if this call created it, including when filling or
        // updating it failed.
        if (temporaryTable != null && created)
        {
          z(settings, temporaryTable);
        }
      }
      // Success and failure both end in one count report. A failure reports 0 rows or the rows
      // counted so far, together with the error message.
      try
      {
        if (error != null)
        {
          M(updatedRows, IF.nW(error));
        }
        else
        {
          M(updatedRows, null);
        }
      }
      catch (System.Exception ex)
      {
        throw new Ad("CoreException", IF.nW(ex), ex);
      }
    }

    // Execute the UPDATE statement.
    private int ExecuteUpdate(Xjm temporaryTable, XLm statement)
    {
      int updatedRows = 0;
      try
      {
        // Rewrite the query.
        VWX settings = XBF.F();
        IF.Uq(this.V, settings, false);
        Xos update = BuildUpdate(temporaryTable, statement);
        GLE writer = new GLE();
        string sql = writer.jI(update);
        settings.nT("sqltext", IF.Ug(sql, false));

        // Read received rows.
        RowCollector collector = new RowCollector();
        J.fY(new GjL(), settings, collector);
        XEA<VWX> rows = collector.GetRows();
        for (int index = 0; index < rows.WQ(); index++)
        {
          VWX row = rows.nu(index);
          if (!IF.Us(row.HH("@isschema"), false))
          {
            // If several data rows arrive, the last one's "number of rows updated" wins. A missing
            // value counts as 0.
            updatedRows = IF.z(row.HH("number of rows updated"), 0);
          }
        }
      }
      catch (System.Exception xxx)
      {
        throw new Ad("CoreException", IF.nW(xxx), xxx);
      }

      // Return the count of updated rows
      return updatedRows;
    }

    // Build a query which updates data. For example,
    //   UPDATE TargetTable Target SET Column1 = Source.Column1, Column2 = Source.Column2 FROM
    //   <Temporarily table> Source WHERE Target.Key1 = Source.Key1 AND Target.Key2 = Source.Key2
    private Xos BuildUpdate(Xjm temporaryTable, XLm statement)
    {
      string tableName = statement.WZ().b().ToLower();
      Xos result;
      if (!tables.ContainsKey(tableName))
      {
        result = null;
      }
      else
      {
        // The columns for the join
        XpG<XpY> keys = new XpG<XpY>();

        // The columns for the SET
        XpG<XpY> values = new XpG<XpY>();

        // Separate the key columns and others.
        ms table = tables.C(tableName);
        XpG<XpY> columns = statement.dO();
        for (int index = 0; index < columns.o(); index++)
        {
          if (table.Um(columns.b(index).k()))
          {
            keys.Add(columns.b(index));
          }
          else
          {
            values.Add(columns.b(index));
          }
        }

        // Without any key column no join condition can be built, so no UPDATE statement is
        // produced.
        if (keys.o() == 0)
        {
          result = null;
        }
        else
        {
          // Rename the target table.
          Xjm original = statement.WZ();
          Xjm target = new Xjm(original.p(), original.I(), original.b(), "Target");

          // Rename the source table.
          Xjm source = new Xjm(temporaryTable.p(), temporaryTable.I(), temporaryTable.b(), "Source");

          // Build the join condition.
          Xoh key = (Xoh)keys.b(0);
          // Key columns are chained with AND into equality tests between Target and Source. For
          // example, keys K1 and K2 give Target.K1 = Source.K1 AND Target.K2 = Source.K2.
          Xpp condition = new Xpd(new Xoh(target, key.k()), XNs.Equal, new Xoh(source, key.k()));
          for (int index = 1; index < keys.o(); index++)
          {
            key = (Xoh)keys.b(index);
            condition = new Xpo(condition, Xod.And, new Xpd(new Xoh(target, key.k()), XNs.Equal, new Xoh(source, key.k())));
          }

          // Build columns used for SET clause.
          XpG<XpY> assignments = new XpG<XpY>();
          for (int index = 0; index < values.o(); index++)
          {
            XpY column = values.b(index);
            string name = table.e(column.k());
            Xoh assignment = new Xoh(target, name, new Xoh(source, column.k()));
            assignments.Add(assignment);
          }

          // Build SET clause.
          XpG<XoT> clauses = new XpG<XoT>();
          clauses.Add(new XoC(assignments));

          // Build the UPDATE statement.
          Xos update = new Xos(new GLL());
          update.U(source);
          update.g(condition);
          update.e(clauses);
          update.JW(target);
          result = update;
        }
      }
      return result;
    }

    // Insert the rows of the statement into the temporary table.
    //   INSERT INTO <TEMP_TABLE_NAME> (COLUMN1, ...) {QUERY}
    private bool FillTemporaryTable(Xjm temporaryTable, Xdk statement)
    {
      XoI insert = new XoI(new GLL());
      insert.JW(temporaryTable);

      // Clone all columns of the query.
      XjL query = statement.I();
      XpG<XpY> columns = new XpG<XpY>();
      XpG<XpY> sourceColumns = query.dO();
      for (int index = 0; index < sourceColumns.o(); index++)
      {
        XpY column = sourceColumns.b(index);
        XpY copy = new Xoh(column.k());
        columns.Add(copy);
      }
      insert.JP(columns);

      // Insert the rows of the query.
      insert.s(query);
      bool success = false;
      try
      {
        VWX settings = J.EX();
        IF.Uq(this.V, settings, false);
        XjI context = new XjI(insert);
        J.TH("query", context);

        // Get the end status.
        J.TR(new Gpo(), settings);

        // Confirm the result.
        FZ info = cyq.fK();
        VWX[] results = info.k("LastResultInfo");
        // Only the first result is checked. It either marks success or throws with its error
        // message. With no results at all, the method returns false and the UPDATE is skipped.
        for (int index = 0; index < results.Length; index++)
        {
          if (IF.Us(results[index].HH("Success"), false))
          {
            success = true;
            break;
          }
          string message = results[index].HH("ErrorMessage");
          throw new Ad("CoreException", IF.sf("Insert into temporarily table '{0}' failed. Error: {1}.", new string[] { temporaryTable.b(), message }));
        }
      }
      catch (System.Exception xxx)
      {
        throw new Ad("CoreException", IF.nW(xxx), xxx);
      }
      // Return "true" when the SQL statement is successfully executed.
      return success;
    }

    // Build a query which consturcts a temporarily table.
    //  CREATE TABLE <TEMP_TABLE_NAME> (COLUMN1 {TYPE1},...)
    private XLm BuildCreateTable(Xjm temporaryTable, XLm statement)
    {
      ms table = null;

      string tableName = statement.j();
      if (tables.ContainsKey(tableName.ToLower()))
      {
        table = tables.C(tableName.ToLower());
      }

      // Build CREATE TABLE statement.
      XpW create = new XpW(new GLL());
      create.JW(temporaryTable);

      // Clone columns
      XpG<XpY> columns = statement.dO();
      XpG<XpB> definitions = new XpG<XpB>();
      for (int index = 0; index < columns.o(); index++)
      {
        XpY column = columns.b(index);
        // The target table must appear in the table map, because this lookup runs on whatever was
        // found.
        XWA info = table.w(column.k(), column.h());
        // Columns with no metadata in the target table are left out of the temporary table's
        // definition.
        if (info == null)
        {
          continue;
        }
        XpB definition = new XpB();
        definition.brb = info.k();
        definition.bra = string.Concat(info.h());
        definition.L = column.k();
        definition.a = string.Concat(info.w());
        definition.q = XhF.L(info.o());
        definition.brc = IF.Uf(info.z());
        definitions.Add(definition);
      }
      create.N(definitions);

      // Return the statement context
      XLm result = create;
      return result;
    }
  }

  // Retrieve all rows.
  internal sealed class RowCollector : CB
  {
    internal XEA<VWX> GetRows()
    {
      XEA<VWX> result = rows;
      return result;
    }

    // Hold all rows.
    private XEA<VWX> rows = new XEA<VWX>();

    // Count rows.
    private int count = 0;

    public void PA(VWX row)
    {
      ((VWV)row).I(true);

      // Hold the row.
      rows.Add(row);
      count = count + 1;
    }
  }

  internal class CatalogRule : GpY, mI, CB
  {
    public string PB()
    {
      string result = null;
      return result;
    }

    public void cS(VTd context)
    {
      D(context);
      try
      {
        this.ReadCatalog();
      }
      catch (Ad xx)
      {
        throw xx;
      }
      catch (System.Exception xxx)
      {
        throw new Ad("CoreException", IF.nW(xxx), xxx);
      }
    }

    // Provide a virtual catalog information.
    private void ReadCatalog()
    {
      this.V.nT("objecttype", "catalog");
      ((VTF)J).fY(new GjN(), this.V, this);
    }

    public void PA(VWX row)
    {
      VWX output = J.Em();
      output.HQ(true);
      output.Hl(row.Ed());
      // Catalog rows are passed through unchanged, as a copy of their values with the same column
      // ordinals.
      output.HS((VCG)row.ER().Clone());
      J.Ef();
    }
  }
}
