/*
 * Runs one parameterized statement over many rows, either as JSON array bindings or, once the
 * buffered data reaches a threshold, as delimited text streamed to a stage that the statement then
 * reads. The constructor generates the SQL and parameter names, runs the analyzer with a GFA and a
 * GFh collector, and uses what they gather to choose a binding type and value format for each
 * parameter. Callers feed rows through C and then call D, which uses the binding path when no
 * upload buffer exists and the upload path otherwise. Updates, deletes and configured upserts fill
 * a temporary table first, apply it to the real table with a MERGE, and drop it in a finally
 * block.
 */
using System;
using System.Collections;

namespace owo220a {
internal sealed class GFG
{
  private string statementSql;
  private XjI statement;
  /// <summary>
  /// Running sum of row.o() over rows kept in memory; it is never reset, so once it reaches
  /// bindingThreshold every later row takes the upload path.
  /// </summary>
  private int bufferedSize;
  private string[] parameterNames;
  private VBG<string,int> parameterIndexes;
  /// <summary>
  /// Rows held column-wise in parameterValues and not yet written to uploadBuffer; FlushPendingRows
  /// sets it back to zero.
  /// </summary>
  private int pendingRowCount;
  private int bindingThreshold;
  private string[] bindingTypes;
  private string[] valueFormats;
  /// <summary>
  /// One list per parameter in parameterNames order; entry r of each list belongs to the r-th
  /// buffered row.
  /// </summary>
  private VCL[] parameterValues;
  /// <summary>
  /// Two entries: the first row given to the constructor and the last row set through y.
  /// </summary>
  private int[] rowRange;
  private pU dialect;
  private GTB stage;
  private XLm query;
  private GdU uploadBuffer;
  private dG connection;
  private GFV session;
  private byte[] fieldDelimiter;
  private byte[] recordDelimiter;
  private XEh analyzer;
  private bool useMerge;
  /// <summary>
  /// Error from the binding path or from the uploader, read through e.
  /// </summary>
  private System.Exception lastError;
  private GFA conditionCollector;
  private GFh columnCollector;
  private object syncRoot = new object();

  public GFG(int firstRow, XjI statement, GFV session, dG connection)
  {
    this.statement = statement;
    this.session = session;
    // The stage is shared through the session: the first GFG on a session creates it and stores it
    // back, and later ones reuse it.
    stage = session.j();
    if (stage == null)
    {
      stage = GTN.x(connection);
      this.session.b(stage);
    }
    this.connection = connection;
    query = statement.a();
    bindingThreshold = connection.YY("_persist_client_binding_threshold", 65280);
    dialect = (pU) new GLL();
    XLC generator = XLC.v(dialect);
    generator.jv(GLU.cyf);
    statementSql = generator.jI(query);
    // The names are read from the generator after jI has produced the SQL, and they fix the size
    // of the three per-parameter arrays below.
    parameterNames = generator.I();
    bindingTypes = new string[parameterNames.Length];
    parameterValues = new VCL[parameterNames.Length];
    valueFormats = new string[parameterNames.Length];
    analyzer = new XEh((LU) connection, query);
    conditionCollector = new GFA(dialect);
    columnCollector = new GFh(dialect);
    analyzer.U((XkT) conditionCollector);
    analyzer.h((Fo) columnCollector);
    // The analyzer must run before ResolveBindingTypes, which reads the dbg and k maps of the two
    // collectors registered above.
    analyzer.h();
    ResolveBindingTypes();
    XdL statementType = statement.q();
    // Updates and deletes can run only through MERGE and throw unless their connection flag is
    // set; an upsert uses MERGE only with mergeinsert, and any other statement runs directly.
    if (statementType == XdL.OBF_2_UPDATE)
    {
      if (connection.Ym("mergeupdate", false))
      {
        useMerge = true;
      }
      else
      {
        throw new Ad("CoreException", "Bulk updates using parameter bindings are not supported by Snowflake. Set the MergeUpdate property as True to use a MERGE query to support this update operation");
      }
    }
    else if (statementType == XdL.OBF_2_DELETE)
    {
      if (connection.Ym("mergedelete", false))
      {
        useMerge = true;
      }
      else
      {
        throw new Ad("CoreException", "Bulk deletes using parameter bindings are not supported by Snowflake. Set the MergeDelete property as True to use a MERGE query to support this update operation");
      }
    }
    else
    {
      if (connection.Ym("mergeinsert", false) && statementType == XdL.OBF_2_INSERT_UPSERT)
        useMerge = true;
    }
    rowRange = new int[2];
    rowRange[0] = firstRow;
  }

  public void y(int lastRow)
  {
    rowRange[1] = lastRow;
  }

  /// <summary>
  /// Returns the field array itself, so changes made by a caller show up here.
  /// </summary>
  public int[] a()
  {
    int[] range = rowRange;
    return range;
  }

  public XjI h()
  {
    XjI result = statement;
    return result;
  }

  /// <summary>
  /// Example with bindingThreshold 65280 and rows whose o() is 10: the first 6528 rows are only
  /// buffered, which brings bufferedSize to 65280. Row 6529 is appended, and all 6529 pending rows
  /// are flushed into uploadBuffer. Every row after that goes straight to it through WriteRow.
  /// </summary>
  public void C(XsG row)
  {
    if (bufferedSize >= bindingThreshold)
    {
      if (pendingRowCount > 0)
      {
        ++pendingRowCount;
        AddRowValues(row);
        FlushPendingRows();
      }
      else
      {
        // WriteRow writes into uploadBuffer, which FlushPendingRows creates.
        WriteRow(row);
      }
    }
    else
    {
      ++pendingRowCount;
      AddRowValues(row);
      bufferedSize += row.o();
    }
  }

  /// <summary>
  /// With no upload buffer, every row is still in parameterValues, so the statement is sent once
  /// with array bindings. A failure there is stored in lastError and 0 is returned, while failures
  /// on the upload path reach the caller.
  /// </summary>
  public int D()
  {
    int affected;
    if (uploadBuffer == null)
    {
      try
      {
        affected = !useMerge ? ExecuteWithBindings() : ExecuteMergeWithBindings();
      }
      catch (System.Exception ex)
      {
        lastError = ex;
        affected = 0;
      }
    }
    else
      affected = !useMerge ? UploadAndExecute(statementSql) : ExecuteMergeWithUpload();
    return affected;
  }

  public System.Exception e()
  {
    System.Exception exception = lastError;
    return exception;
  }

  /// <summary>
  /// Maps each parameter name to the position of its value in row, so later rows can be read by
  /// index. Returns null when the row's o() differs from the parameter count, and callers then look
  /// up every value by name through FY.j.
  /// </summary>
  private VBG<string,int> BuildParameterIndexes(XsG row)
  {
    VBG<string,int> indexes;
    if (parameterNames == null || parameterNames.Length != row.o())
    {
      indexes = null;
    }
    else
    {
      indexes = new VBG<string,int>();
      for (int index = 0; index < parameterNames.Length; ++index)
      {
        XsV value = FY.j(row, parameterNames[index]);
        int position = row.IndexOf(value);
        indexes.cu(parameterNames[index], position);
      }
    }
    return indexes;
  }

  private void WriteRow(XsG row)
  {
    // Delimiters come from the stage format and are converted on the first row written.
    if (fieldDelimiter == null || recordDelimiter == null)
    {
      fieldDelimiter = ToBytes(stage.j.e);
      recordDelimiter = ToBytes(stage.j.dcj);
    }
    // The map is built from the first row and reused for every later row.
    if (parameterIndexes == null)
      parameterIndexes = BuildParameterIndexes(row);
    for (int index = 0; index < parameterNames.Length; ++index)
    {
      XsV value = null;
      if (parameterIndexes != null)
        value = row.b(parameterIndexes.C(parameterNames[index]));
      else
        value = FY.j(row, parameterNames[index]);
      string text;
      // Three cases. A missing value becomes an empty field, and a value whose y() is null becomes
      // stage.j.d written unquoted. Any other value is formatted for its binding type and format,
      // then CSV-quoted.
      if (value != null)
      {
        if (value.y() != null)
        {
          text = GdW.x(bindingTypes[index], valueFormats[index], value, stage.j);
          uploadBuffer.y(IF.nT(QuoteCsvValue(text)), false);
        }
        else
        {
          text = stage.j.d;
          uploadBuffer.y(IF.nT(text), false);
        }
      }
      else
      {
        text = null;
        uploadBuffer.y(IF.nT(QuoteCsvValue(text)), false);
      }
      // The field delimiter goes only between fields; the record delimiter closes each row.
      if (index + 1 < parameterNames.Length)
        uploadBuffer.y(fieldDelimiter, false);
    }
    uploadBuffer.y(recordDelimiter, true);
  }

  private void FlushPendingRows()
  {
    // The buffer is created on the first flush, sized by the part limit for the stage's cloud code
    // stage.b.
    if (uploadBuffer == null)
      uploadBuffer = new GdU(GetPartSizeLimit(stage.b), connection);
    if (fieldDelimiter == null || recordDelimiter == null)
    {
      fieldDelimiter = ToBytes(stage.j.e);
      recordDelimiter = ToBytes(stage.j.dcj);
    }
    // Turns the column-wise storage back into rows: row r takes entry r from each parameter's
    // list. The three value cases match WriteRow, so flushed rows and directly written rows share
    // one layout.
    for (int row = 0; row < pendingRowCount; ++row)
    {
      for (int index = 0; index < parameterNames.Length; ++index)
      {
        VCL values = parameterValues[index];
        XsV value = (XsV) values.k(row);
        string text;
        if (value == null)
        {
          text = null;
          uploadBuffer.y(IF.nT(QuoteCsvValue(text)), false);
        }
        else if (value.y() != null)
        {
          text = GdW.x(bindingTypes[index], valueFormats[index], (XsV) values.k(row), stage.j);
          uploadBuffer.y(IF.nT(QuoteCsvValue(text)), false);
        }
        else
        {
          text = stage.j.d;
          uploadBuffer.y(IF.nT(text), false);
        }
        if (index + 1 < parameterNames.Length)
          uploadBuffer.y(fieldDelimiter, false);
      }
      uploadBuffer.y(recordDelimiter, true);
    }
    // Only the counter is reset; the lists in parameterValues keep their entries, and from here on
    // C sends rows through WriteRow.
    pendingRowCount = 0;
  }

  private int ExecuteWithBindings()
  {
    int affected = GdW.S(statementSql, (Hashtable) null, connection, BuildBindings(), (string) null, (string) null).XB();
    return affected;
  }

  private int ExecuteMergeWithBindings()
  {
    Xjm tempTable = null;
    int affected;
    try
    {
      // A null result means no free name was found in three tries; tempTable then stays null and
      // the finally block drops nothing.
      tempTable = CreateTempTableName(query.WZ());
      if (tempTable == null)
        throw new Ad("CoreException", IF.sf("The temporarily table for table '{0}' already exists.", new string[] { query.j() }));
      XLC generator = new GLE();
      // The temporary table must exist before the insert, which loads all buffered rows in one
      // bound statement for the MERGE to read.
      XLm createTable = BuildCreateTempTable(tempTable);
      GdW.j(generator.jI(createTable), connection);
      XLm insertTemp = BuildInsertTempTable(tempTable);
      GdW.j(generator.jI(insertTemp), (GTI) null, connection, BuildBindings(), (VCL) null, (string) null);
      Xos merge = null;
      if (query is Xdk)
      {
        merge = BuildUpdateMerge(tempTable, (Xdk) query);
      }
      else
      {
        if (query is XpR)
        {
          merge = BuildDeleteMerge(tempTable, (XpR) query);
        }
        else
        {
          if (query is XoI)
            merge = BuildUpsertMerge(tempTable, (XoI) query);
        }
      }
      affected = GdW.S(generator.jI(merge), (Hashtable) null, connection, (VCL) null, (string) null, (string) null).XB();
    }
    finally
    {
      // The drop runs even when create, insert or merge fails, as long as a name was obtained, and
      // it builds its SQL with its own GLL dialect.
      if (tempTable != null)
      {
        GLL dropDialect = new GLL();
        XpZ dropTable = new XpZ((pU) dropDialect);
        dropTable.JW(tempTable);
        XLC dropGenerator = XLC.v(dropDialect);
        GdW.j(dropGenerator.jI(dropTable), connection);
      }
    }
    return affected;
  }

  /// <summary>
  /// Same sequence as ExecuteMergeWithBindings, except that the temporary table is filled by
  /// uploading the buffered chunks and running the generated insert through the stage.
  /// </summary>
  private int ExecuteMergeWithUpload()
  {
    Xjm tempTable = null;
    int affected;
    try
    {
      tempTable = CreateTempTableName(query.WZ());
      if (tempTable == null)
        throw new Ad("CoreException", IF.sf("The temporarily table for table '{0}' already exists.", new string[] { query.j() }));
      XLC generator = new GLE();
      XLm createTable = BuildCreateTempTable(tempTable);
      GdW.j(generator.jI(createTable), connection);
      XLm insertTemp = BuildInsertTempTable(tempTable);
      UploadAndExecute(generator.jI(insertTemp));
      Xos merge = null;
      if (query is Xdk)
      {
        merge = BuildUpdateMerge(tempTable, (Xdk) query);
      }
      else
      {
        if (query is XpR)
        {
          merge = BuildDeleteMerge(tempTable, (XpR) query);
        }
        else
        {
          if (query is XoI)
            merge = BuildUpsertMerge(tempTable, (XoI) query);
        }
      }
      affected = GdW.S(generator.jI(merge), (Hashtable) null, connection, (VCL) null, (string) null, (string) null).XB();
    }
    finally
    {
      if (tempTable != null)
      {
        GLL dropDialect = new GLL();
        XpZ dropTable = new XpZ((pU) dropDialect);
        dropTable.JW(tempTable);
        XLC dropGenerator = XLC.v(dropDialect);
        GdW.j(dropGenerator.jI(dropTable), connection);
      }
    }
    return affected;
  }

  private int UploadAndExecute(string sql)
  {
    // uploadBuffer.p() is called before any chunk is taken with U.
    uploadBuffer.p();
    GTN uploader = null;
    // Stage kind 3 gets a GTp uploader; every other kind gets a GTL built with MaxThreads, default
    // 5.
    if (stage.N == 3)
    {
      uploader = new GTp(stage, connection);
    }
    else
    {
      int maxThreads = connection.YY("MaxThreads", 5);
      uploader = new GTL(maxThreads, stage, connection);
    }
    int chunkIndex = 0;
    string tableName = query.j();
    Um chunk;
    while (true)
    {
      chunk = uploadBuffer.U();
      if (chunk != null)
      {
        // Unless IF.Uq holds for the SaveUploadChunks setting, each chunk is also copied to a file
        // named <stage.p>-<index>.buf in that folder, which is closed in finally even if the write
        // fails.
        string chunkFolder = connection.XH("SaveUploadChunks");
        if (!IF.Uq(chunkFolder))
        {
          VRV chunkFile = null;
          string chunkPath = IF.j(chunkFolder, stage.p + "-" + chunkIndex + ".buf");
          try
          {
            chunkFile = new VRV(chunkPath);
            if (chunkFile != null)
              chunkFile.C(chunk.I(), 0, chunk.s());
          }
          finally
          {
            if (chunkFile != null)
              chunkFile.AK();
          }
        }
        // Chunks are uploaded under the table name plus their index, for example ORDERS_0 and
        // ORDERS_1 for table ORDERS.
        uploader.F(IF.sf("{0}_{1}", new string[] { tableName, IF.UK(chunkIndex) }), chunk);
        ++chunkIndex;
      }
      else
        break;
    }
    // Runs sql against the uploaded data with the parameter names, then copies the uploader's
    // error into lastError.
    int affected = uploader.JR(sql, parameterNames);
    lastError = uploader.e();
    return affected;
  }

  /// <summary>
  /// Builds the binding list as flat pairs: the key IF.UK(position), then a list holding "type",
  /// the type, "value" and the value. Parameters without a binding type are skipped and take no
  /// position, so types [NUMBER, null, TEXT] produce keys 1 and 2, with the third parameter bound
  /// at 2. A parameter with no stored values is bound to JsonNull.
  /// </summary>
  private VCL BuildBindings()
  {
    int position = 1;
    VCL bindings = new VCL();
    for (int index = 0; index < bindingTypes.Length; ++index)
    {
      if (bindingTypes[index] != null)
      {
        object value = null;
        VCL values = parameterValues[index];
        if (values == null)
          value = new JsonNull();
        else
          value = BuildArrayValue(bindingTypes[index], values);
        VCL binding = new VCL();
        binding.Add((object) "type");
        binding.Add((object) bindingTypes[index]);
        binding.Add((object) "value");
        binding.Add(value);
        bindings.Add((object) IF.UK(position));
        bindings.Add((object) binding);
        ++position;
      }
    }
    return bindings;
  }

  /// <summary>
  /// For an insert without a column list, the types come from the target table's columns in order,
  /// and their count must equal the parameter count. Otherwise each parameter is matched to a query
  /// column through GpY.r and typed from its resolved column. If no column matches, it is typed
  /// from the operand that the condition collector, or else the column collector, recorded for it.
  /// A parameter none of these cover keeps a null type and is left out of BuildBindings.
  /// </summary>
  private void ResolveBindingTypes()
  {
    ms tableColumns = null;
    bool fromTable = false;
    if (query is XoI && query.dO().o() == 0)
    {
      fromTable = true;
      Xjm table = query.WZ();
      tableColumns = FY.a((LU) connection, table.p(), table.I(), table.b());
    }
    if (fromTable)
    {
      if (parameterNames != null && parameterNames.Length > 0)
      {
        if (tableColumns.k() != parameterNames.Length)
          throw new Ad("CoreException", "The parameter count doesn't matched with table.");
        for (int index = 0; index < tableColumns.k(); ++index)
        {
          bindingTypes[index] = tableColumns.YB(index, "sf_bindingtype");
          valueFormats[index] = GetValueFormat(bindingTypes[index]);
        }
      }
    }
    else
    {
      XEG resolver = new XEG(analyzer);
      for (int index = 0; index < parameterNames.Length; ++index)
      {
        string name = parameterNames[index];
        XpY column = GpY.r(query, name);
        if (column == null)
        {
          if (conditionCollector.dbg.ContainsKey((object) name))
          {
            XpY condition = conditionCollector.dbg.C(name);
            if (condition.dJ() is XdY)
            {
              int dataType = ((XdY) condition.dJ()).U();
              // Condition parameters are typed through GdW.z with the connection's timestamp
              // mapping, whereas assigned parameters below use jE.L.
              bindingTypes[index] = GdW.z(dataType, connection.XH("_persist_client_timestamp_mapping"));
              valueFormats[index] = GetValueFormat(bindingTypes[index]);
            }
          }
          else
          {
            if (columnCollector.k.ContainsKey((object) name))
            {
              XpY assignment = columnCollector.k.C(name);
              if (assignment.dJ() is XdY)
              {
                int dataType = ((XdY) assignment.dJ()).U();
                bindingTypes[index] = jE.L(dataType);
                valueFormats[index] = GetValueFormat(bindingTypes[index]);
              }
            }
          }
        }
        else
        {
          XWs columnInfo = resolver.k(column);
          if (columnInfo == null)
            throw new Ad("CoreException", "Unknown the type parameter '" + name + "'.");
          bindingTypes[index] = columnInfo.JB("sf_bindingtype");
          valueFormats[index] = GetValueFormat(bindingTypes[index]);
        }
      }
    }
  }

  /// <summary>
  /// Appends one entry per parameter for this row, or null when the row lacks it, so all lists stay
  /// the same length.
  /// </summary>
  private void AddRowValues(XsG row)
  {
    if (parameterIndexes == null)
      parameterIndexes = BuildParameterIndexes(row);
    for (int index = 0; index < parameterNames.Length; ++index)
    {
      string name = parameterNames[index];
      XsV value = null;
      value = parameterIndexes == null ? FY.j(row, name) : row.b(parameterIndexes.C(name));
      if (parameterValues[index] == null)
        parameterValues[index] = new VCL();
      VCL values = parameterValues[index];
      if (value != null)
        values.Add(value.L());
      else
        values.Add((object) null);
    }
  }

  /// <summary>
  /// Produces JSON array text with one element per stored value: the GdW.b text between double
  /// quotes, or null when GdW.b returns null. For example, texts 5, null and abc give
  /// ["5",null,"abc"].
  /// </summary>
  private object BuildArrayValue(string bindingType, VCL values)
  {
    VCR builder = new VCR();
    builder.AT("[");
    for (int index = 0; index < values.C(); ++index)
    {
      string text = GdW.b(bindingType, (XsV) values.k(index), connection);
      if (text == null)
      {
        builder.AT("null");
      }
      else
      {
        builder.AT("\"").AT(text).AT("\"");
      }
      if (index + 1 < values.C())
        builder.AT(",");
    }
    builder.AT("]");
    RawJsonValue arrayValue = new RawJsonValue(builder.ToString());
    return arrayValue;
  }

  /// <summary>
  /// Cloud code 2 reads AWSPARTSLIMITATION and raises anything below 104792064 to that value, so a
  /// setting of 50000000 becomes 104792064. Codes 1 and 3 read their own settings with the same
  /// default but no floor, and any other code gives 0.
  /// </summary>
  private int GetPartSizeLimit(int cloud)
  {
    int limit = 0;
    if (cloud == 2)
    {
      limit = connection.YY("AWSPARTSLIMITATION", 104792064);
      if (limit < 104792064)
        limit = 104792064;
    }
    else
    {
      if (cloud == 1)
      {
        limit = connection.YY("AZUREPARTSLIMITATION", 104792064);
      }
      else
      {
        if (cloud == 3)
          limit = connection.YY("GCPPARTSLIMITATION", 104792064);
      }
    }
    return limit;
  }

  /// <summary>
  /// Tries up to three names of the form &lt;table&gt;_TMP_ plus a new GUID. The GUID is left out
  /// when either HTTP test file setting fails the IF.Uq check, and every attempt then uses the same
  /// name. A name counts as free only when the probe throws a message containing that name and "
  /// does not exist or not authorized.", compared in lower case. A probe that succeeds or fails any
  /// other way uses up an attempt. A missing catalog or schema falls back to the session database
  /// or schema.
  /// </summary>
  private Xjm CreateTempTableName(Xjm table)
  {
    int attempts = 3;
    Xjm tempTable = null;
    do
    {
      string tableName = table.b() + "_TMP_";
      if (IF.Uq(connection.XH("HTTPTestFile")) && IF.Uq(connection.XH("GenerateHTTPTestFile")))
        tableName += System.Guid.NewGuid().ToString();
      string catalog = table.p();
      if (IF.Uq(catalog))
        catalog = connection.XH("_persist_sessiondatabase");
      string schema = table.I();
      if (IF.Uq(schema))
        schema = connection.XH("_persist_sessionschema");
      try
      {
        --attempts;
        connection.a(catalog, schema, tableName);
      }
      catch (System.Exception ex)
      {
        string lower = ex.Message.ToLower();
        if (lower.Contains(tableName.ToLower()) && lower.Contains(" does not exist or not authorized."))
        {
          tempTable = new Xjm(catalog, schema, tableName);
          break;
        }
      }
    }
    while (attempts > 0);
    return tempTable;
  }

  /// <summary>
  /// Columns come from the column collector's definitions followed by the condition collector's.
  /// Only when both are empty is every column of the real table copied.
  /// </summary>
  private XLm BuildCreateTempTable(Xjm tempTable)
  {
    XpG<XpB> definitions = new XpG<XpB>();
    definitions.g(columnCollector.j);
    definitions.g(conditionCollector.D.g());
    if (definitions.o() == 0)
    {
      Xjm table = query.WZ();
      ms tableColumns = connection.a(table.p(), table.I(), table.b());
      for (int index = 0; index < tableColumns.k(); ++index)
      {
        XpB definition = new XpB();
        definition.L = tableColumns.x(index);
        definition.brb = tableColumns.Un(index);
        definition.bra = IF.UK(tableColumns.q(index));
        definition.a = IF.UK(tableColumns.p(index));
        definition.q = tableColumns.YB(index, "sf_internaltype");
        if (tableColumns.UI(index))
          definition.brc = tableColumns.YB(index, "sf_autoincrement");
        string precision = tableColumns.YB(index, "sf_numeric_precision");
        string scale = tableColumns.YB(index, "sf_numeric_scale");
        if (precision != null)
          definition.a = precision;
        if (scale != null)
          definition.bra = scale;
        definitions.Add(definition);
      }
    }
    XpW createTable = new XpW(dialect);
    createTable.N(definitions);
    createTable.JW(tempTable);
    createTable.I("LOCAL TEMPORARY");
    return createTable;
  }

  /// <summary>
  /// Column order follows parameterNames, and a parameter known to both collectors adds a column
  /// from each. With no collected column, the i-th column of the already created temporary table is
  /// paired with the i-th parameter. The temporary table must therefore exist first, with its
  /// columns in parameter order.
  /// </summary>
  private XLm BuildInsertTempTable(Xjm tempTable)
  {
    XpG<XpY> columns = new XpG<XpY>();
    for (int index = 0; index < parameterNames.Length; ++index)
    {
      if (columnCollector.k.ContainsKey(parameterNames[index]))
        columns.Add(columnCollector.k.C(parameterNames[index]));
      if (conditionCollector.dbg.ContainsKey(parameterNames[index]))
        columns.Add(conditionCollector.dbg.C(parameterNames[index]));
    }
    if (columns.o() == 0)
    {
      ms tableColumns = connection.a(tempTable.p(), tempTable.I(), tempTable.b());
      for (int index = 0; index < tableColumns.k(); ++index)
      {
        Xoh column = new Xoh(tempTable, tableColumns.x(index), (XpI) new XdY(parameterNames[index]));
        columns.Add(column);
      }
    }
    XoI insert = new XoI(dialect);
    insert.JW(tempTable);
    insert.JP(columns);
    return insert;
  }

  /// <summary>
  /// The real table is aliased Target and the temporary table Source. The alias rewrite runs on the
  /// WK() result, not on update, and the rewritten condition becomes the MERGE join. Each SET
  /// column becomes Target.col = Source.col inside a single XoC action.
  /// </summary>
  private Xos BuildUpdateMerge(Xjm tempTable, Xdk update)
  {
    XpG<XpY> columns = new XpG<XpY>();
    XpG<XpY> updateColumns = update.dO();
    for (int index = 0; index < updateColumns.o(); ++index)
      columns.Add(updateColumns.b(index));
    Xjm table = update.WZ();
    Xjm target = new Xjm(table.p(), table.I(), table.b(), "Target");
    Xjm source = new Xjm(tempTable.p(), tempTable.I(), tempTable.b(), "Source");
    Xdk updateCopy = (Xdk) update.WK();
    GFU aliasRewriter = new GFU(target, source);
    aliasRewriter.Xc(new XjI((XLm) updateCopy));
    Xpp condition = updateCopy.dm();
    XpG<XpY> assignments = new XpG<XpY>();
    for (int index = 0; index < columns.o(); ++index)
    {
      XpY column = columns.b(index);
      string name = column.k();
      Xoh assignment = new Xoh(target, name, (XpI) new Xoh(source, column.k()));
      assignments.Add(assignment);
    }
    XpG<XoT> actions = new XpG<XoT>();
    actions.Add(new XoC(assignments));
    Xos merge = new Xos((pU) new GLL());
    merge.U(source);
    merge.g(condition);
    merge.e(actions);
    merge.JW(target);
    return merge;
  }

  /// <summary>
  /// Built like the update MERGE, but with a single XoQ action and no assignments.
  /// </summary>
  private Xos BuildDeleteMerge(Xjm tempTable, XpR delete)
  {
    Xjm table = delete.WZ();
    Xjm target = new Xjm(table.p(), table.I(), table.b(), "Target");
    Xjm source = new Xjm(tempTable.p(), tempTable.I(), tempTable.b(), "Source");
    XpR deleteCopy = (XpR) delete.WK();
    GFU aliasRewriter = new GFU(target, source);
    aliasRewriter.Xc(new XjI((XLm) deleteCopy));
    Xpp condition = deleteCopy.dm();
    XpG<XoT> actions = new XpG<XoT>();
    actions.Add(new XoQ());
    Xos merge = new Xos((pU) new GLL());
    merge.U(source);
    merge.g(condition);
    merge.e(actions);
    merge.JW(target);
    return merge;
  }

  private Xos BuildUpsertMerge(Xjm tempTable, XoI insert)
  {
    Xjm table = insert.WZ();
    Xjm target = new Xjm(table.p(), table.I(), table.b(), "Target");
    Xjm source = new Xjm(tempTable.p(), tempTable.I(), tempTable.b(), "Source");
    ms tableColumns = null;
    XpG<XpY> insertColumns = new XpG<XpY>();
    // keys is columnCollector.H itself, so columns added below are also added to that collector.
    XEA<XpY> keys = columnCollector.H;
    // With no collected keys and no insert column list, the table's columns are read. Columns
    // flagged by Un become keys, and each column is paired with the parameter at its index.
    if (keys.WQ() == 0 && insert.dO().o() == 0)
    {
      tableColumns = connection.a(target.p(), target.I(), target.b());
      for (int index = 0; index < tableColumns.k(); ++index)
      {
        if (tableColumns.Un(index))
        {
          Xoh column = new Xoh(target, tableColumns.x(index), (XpI) new XdY(parameterNames[index]));
          keys.Add(column);
          insertColumns.Add(column);
        }
        else
        {
          Xoh column = new Xoh(target, tableColumns.x(index), (XpI) new XdY(parameterNames[index]));
          insertColumns.Add(column);
        }
      }
    }
    if (keys.WQ() == 0)
      throw new Ad("CoreException", "No upsert keys found.");
    Xoh firstKey = (Xoh) keys.nu(0);
    // The join starts with an Xpd on the first key's Target and Source columns, and each further
    // key adds another Xpd through Xpo; keys ID and REGION give Xpo(Xpd(ID), Xpd(REGION)).
    Xpp condition = new Xpd((XpI) new Xoh(target, firstKey.k()), (XNs) 1, (XpI) new Xoh(source, firstKey.k()));
    for (int index = 1; index < keys.WQ(); ++index)
    {
      Xoh key = (Xoh) keys.nu(index);
      condition = new Xpo(condition, (Xod) 1, new Xpd((XpI) new Xoh(target, key.k()), (XNs) 1, (XpI) new Xoh(source, key.k())));
    }
    XEG resolver = new XEG(analyzer);
    XpG<XpY> updateAssignments = new XpG<XpY>();
    XpG<XpY> insertAssignments = new XpG<XpY>();
    XpG<XpY> statementColumns = insert.dO();
    // Key columns go only into the insert action, and all others into both the insert and the
    // update action. In an explicit column list, a column counts as a key when its resolved info
    // reports k().
    if (statementColumns.o() == 0)
    {
      for (int index = 0; index < tableColumns.k(); ++index)
      {
        if (tableColumns.Un(index))
        {
          insertAssignments.Add(new Xoh(target, tableColumns.x(index), (XpI) new Xoh(source, tableColumns.x(index))));
        }
        else
        {
          updateAssignments.Add(new Xoh(target, tableColumns.x(index), (XpI) new Xoh(source, tableColumns.x(index))));
          insertAssignments.Add(new Xoh(target, tableColumns.x(index), (XpI) new Xoh(source, tableColumns.x(index))));
        }
      }
    }
    else
    {
      for (int index = 0; index < statementColumns.o(); ++index)
      {
        XpY column = statementColumns.b(index);
        XWs columnInfo = resolver.k(column);
        if (columnInfo != null && columnInfo.k())
        {
          insertAssignments.Add(new Xoh(target, column.k(), (XpI) new Xoh(source, column.k())));
        }
        else
        {
          updateAssignments.Add(new Xoh(target, column.k(), (XpI) new Xoh(source, column.k())));
          insertAssignments.Add(new Xoh(target, column.k(), (XpI) new Xoh(source, column.k())));
        }
      }
    }
    // The Xom insert action is added before the XoC update action.
    XpG<XoT> actions = new XpG<XoT>();
    actions.Add(new Xom(insertAssignments));
    actions.Add(new XoC(updateAssignments));
    Xos merge = new Xos(dialect);
    merge.JW(target);
    merge.U(source);
    merge.g(condition);
    merge.e(actions);
    return merge;
  }

  /// <summary>
  /// Null gives an empty field and an empty string gives two quote characters. Text containing a
  /// quote, newline, comma or backslash is wrapped in quotes with inner quotes doubled, so a"b
  /// becomes "a""b". Other text is returned unchanged.
  /// </summary>
  private string QuoteCsvValue(string value)
  {
    string str;
    if (value == null)
    {
      str = "";
    }
    else
    {
      if (value.Length == 0)
      {
        str = "\"\"";
      }
      else
      {
        if (value.IndexOf('"') >= 0 || value.IndexOf('\n') >= 0 || value.IndexOf(',') >= 0 || value.IndexOf('\\') >= 0)
        {
          str = "\"" + value.Replace("\"", "\"\"") + "\"";
        }
        else
        {
          str = value;
        }
      }
    }
    return str;
  }

  /// <summary>
  /// Picks a stage format for the binding type. date, time and binary are matched through IF.Uj,
  /// any type containing timestamp in lower case takes the timestamp format, and other types get
  /// null.
  /// </summary>
  private string GetValueFormat(string bindingType)
  {
    string format;
    if (IF.Uj(bindingType, "date"))
    {
      format = stage.j.x;
    }
    else
    {
      if (IF.Uj(bindingType, "time"))
      {
        format = stage.j.dck;
      }
      else
      {
        if (bindingType.ToLower().Contains("timestamp"))
        {
          format = stage.j.l;
        }
        else
        {
          if (IF.Uj(bindingType, "binary"))
            format = stage.j.u;
          else
            format = null;
        }
      }
    }
    return format;
  }

  /// <summary>
  /// Delimiters pass through IF.nT, the same conversion applied to field text.
  /// </summary>
  private byte[] ToBytes(string text)
  {
    char[] chars = text.ToCharArray();
    byte[] bytes = IF.nT(new string(chars));
    return bytes;
  }
}
}
