/*
 * Runs a SELECT against Salesforce, either by handing off to report readers, by continuing a
 * stored iterator, or by building an IOperation that QueryStatementExecutor then runs with itself
 * as the row listener. BuildQueryOperation turns the parsed query into SOQL and request settings,
 * then picks a SOAP query, a query-more call, a Bulk API v1 runner or a Bulk API v2 job.
 * BuildPassthroughOperation sends user-written SOQL instead. Either path can return null after
 * writing its own output. HandleResponse fixes aliases and all-day event dates in each returned
 * row, then writes it to a PageBufferWriter when one was created. OrderItemsQueryStep fetches an
 * order and its item records over REST; RequestRoute and UrlTarget hold host and path pairs for
 * comparison, and PassthroughQueryStep runs a user-info operation and ignores the rows it gets
 * back.
 */
using System;
using System.Collections.Generic;
using System.Data;


using System.Diagnostics.CodeAnalysis;

using System.Data.Common;

namespace SalesforceConnector
{
  internal class QueryStatementExecutor: SalesforceDataLoader, IOperation, IBulkResultListener
  {
    /// <summary>
    /// Set from HasWhereClause in BuildQueryOperation; when true it rules out both Bulk API paths,
    /// adds join settings to the request, and makes HandleResponse qualify aliases with table
    /// names.
    /// </summary>
    private bool isJoin = false;
    /// <summary>
    /// Set only on the generated-SOQL path; together with isJoin it forces the non-bulk path, and a
    /// forced batch request fails with error 500 instead.
    /// </summary>
    private bool hasAggregates = false;
    /// <summary>
    /// Taken from IncludeBinaryFieldValues before any operation is built; it feeds
    /// ValidateBulkFields and makes CreatePageState register the bulkquerydummyfields list.
    /// </summary>
    private bool excludeBinaryFields = false;
    private bool isInnerJoin = false;
    /// <summary>
    /// Stays null unless rows must be buffered; when set, HandleResponse writes every row into it
    /// and Execute flushes it in a finally block.
    /// </summary>
    private PageBufferWriter pageWriter;

    /// <summary>
    /// Event entity found in the query; it stays set only when AddAllDayEventField finds a selected
    /// start or end date column, and HandleResponse then truncates all-day event dates.
    /// </summary>
    private EventEntity eventEntity = null;
    /// <summary>
    /// Taken from the first row and then kept, so the alias remapping in HandleResponse runs once
    /// per execution.
    /// </summary>
    private PropertyCollection aliasMap;
    /// <summary>
    /// Assigned only when PhantomTables is on; HandleResponse then maps aliases from this one table
    /// instead of from every table in the query.
    /// </summary>
    private string phantomTableName;
    /// <summary>
    /// Continuation locator read from rows@next; when present the SOAP path uses QueryMoreCommand
    /// and the bulk paths receive it in the request settings.
    /// </summary>
    private string nextRowsLocator;

    public string GetDescription()
    {
      var description = "";
      return description;
    }
    public void Execute(IStatementContext context)
    {
      Initialize(context);
      // Report handling runs before any query path and returns, so a report reference never
      // reaches SOQL building or bulk selection.
      if (ReportHelper.ShouldIncludeReports((ConnectionHandle)connectionInfo))
      {
        var reportMetadata = QueryMetadata.W(context, ((ObjectReference)queryDefinition.s()).B(), true);
        if (ReportHelper.HasReportId(reportMetadata))
        {
          // The report format decides which reader produces the rows; ParseState.None selects the
          // column metadata reader and every other format selects the fact map reader.
          if (ReportHelper.GetReportFormat(reportMetadata) == ParseState.None)
          {
            context.FK(new ReportColumnMetadataReader(), this.requestSettings);
          }
          else
          {
            context.FK(new FactMapReportReader(), this.requestSettings);
          }

          return;
        }
      }
      // The locator is read before RestoreIterator, so a restored iterator and a new query-more
      // call both see the same continuation value.
      nextRowsLocator = serviceContext.Dx("rows@next");
      RestoreIterator();
      // When an earlier iterator exists, this call only advances or closes it and builds no new
      // operation.
      if (queryBatch != null)
      {
        if (queryBatch.xT())
        {
          MoveToNextPage(DataUtils.Ae(nextRowsLocator, 0));
        }
        else
        {
          CloseIterator();
        }
      }
      else
      {
        var statement = (StatementInfo)context.DZ("statement");
        var isPassthroughStatement = statement.Pw();
        // A statement marked as passthrough, or the connection-level flag, sends the user's SOQL
        // as written through BuildPassthroughOperation.
        var usePassthrough = DataUtils.AU(connectionInfo.wP(""), false) || isPassthroughStatement;
        // With ExposeNonQueryable on, objects that the metadata marks as not queryable are
        // rejected here, before any request is sent; passthrough statements skip this check.
        if (((ConnectionHandle)connectionInfo).ES("ExposeNonQueryable", false) && !usePassthrough)
        {
          if (queryDefinition == null)
          {
            queryDefinition = (OrderSource)context.DZ("query");
          }

          var target = queryDefinition.d();
          if (target != null && !target.hY() && target.hh() != null && !target.hh().KU())
          {
            var objectMetadata = QueryMetadata.y(connectionInfo, SalesforceDataLoader.ResolveObjectName(useDisplayOrStrippedNames, connectionInfo, queryDefinition.d().B()), false);
            if (!DataUtils.Ar(objectMetadata.Il("queryable"), true))
            {
              throw new SoapFaultException("AlFmKe7oA67rQBjtcImwed9H2MfvLBFR1/3fL6u93HRrEN2QpEiLh3CY68nKS/MLgUsYfx8l9aDX77M77+vxIh", "The object [" + objectMetadata.V() + "] is not queryable.");
            }
          }
        }

        // Must be set before either builder runs, because ValidateBulkFields and CreatePageState
        // read it.
        excludeBinaryFields = !DataUtils.Ar(connectionInfo.wP("IncludeBinaryFieldValues"), true);
        var operation = usePassthrough ? this.BuildPassthroughOperation(context) : BuildQueryOperation(context);
        // A null operation means the builder already produced its output (the OrderItemsRest path
        // or a schema-only passthrough), so nothing more is executed.
        if (operation == null)
        {
          return;
        }
        // The finally block flushes the page writer, so rows already buffered are written out even
        // when the operation fails.
        try
        {
          ExecuteOperation(operation, (IBulkResultListener)this);
        }
        catch (SoapFaultException ex)
        {
          // A bare UNKNOWN_EXCEPTION fault becomes a TransportException; any other fault goes to
          // ThrowQueryError, which may throw a QueryException naming required columns, and the
          // original fault is rethrown if it does not.
          var message = DataUtils.vg(ex);
          if (DataUtils.AM(message.Trim(), "[sf:UNKNOWN_EXCEPTION] UNKNOWN_EXCEPTION:."))
          {
            throw new TransportException(message);
          }

          this.ThrowQueryError(message);
          throw;
        }
        finally
        {
          if (pageWriter != null)
          {
            pageWriter.Flush();
          }
        }
      }
    }
    /// <summary>
    /// Builds the SOQL text and request settings for a parsed SELECT and returns the operation to
    /// run, or null when OrderItemsRest was handled inline.
    /// </summary>
    private IOperation BuildQueryOperation(IStatementContext context)
    {
      // A forced batch always means Bulk API v1. v2 is chosen only without forcing and when
      // BulkAPIVersion matches v2, and it then clears the v1 flag. For example, usebulkapi true
      // with BulkAPIVersion v2 gives useBulkApi false and useBulkApiV2 true.
      bool forcedBatch = BatchQueryKeys.IsForcedBatch(context, (ConnectionHandle)connectionInfo);
      bool useBulkApi = forcedBatch || DataUtils.Ar(connectionInfo.wP("usebulkapi"), false);
      bool useBulkApiV2 = !forcedBatch && useBulkApi != false && DataUtils.AM(connectionInfo.wP("BulkAPIVersion"), "v2");
      if (useBulkApiV2)
      {
        useBulkApi = false;
      }

      if (useBulkApi)
      {
        // Even when requested, v1 is used only if SupportsBulkApi accepts the context's table.
        useBulkApi = SalesforceDataLoader.SupportsBulkApi(context, context.xo().RP("table"));
      }

      // The buffering decision is copied before joins, aggregates or field checks can turn bulk
      // off, so such queries still write rows through a PageBufferWriter.
      var useRowBuffer = useBulkApi;
      // Only tables are valid DDL targets, so CREATE TABLE and DROP TABLE are rejected with code
      // 300 before any SOQL is built.
      if (queryDefinition.G() == OperationKind.CreateTable || queryDefinition.G() == OperationKind.DropTable)
      {
        throw ErrorMessages.CreateException("300", "Only Tables can be used as DDL targets.", new object[0]);
      }

      var soql = context.Dx("SOQL");
      // A SOQL value attached to the query definition overrides the one taken from the context.
      if (queryDefinition != null && !DataUtils.sg(QueryMetadata.uB(queryDefinition.s().hc(), "SOQL")))
      {
        soql = QueryMetadata.uB(queryDefinition.s().hc(), "SOQL");
      }

      var tableName = queryDefinition.d().B();
      // A table name that starts with this fixed prefix is replaced by its parent entity's name
      // when one exists; FindEventEntity makes the same substitution.
      if (tableName.StartsWith("mj1234567890"))
      {
        var parent = queryDefinition.d().hh().KL();
        if (parent != null && parent.L() != null)
        {
          tableName = parent.L();
        }
      }

      // OrderItemsRest does not use SOQL. OrderItemsQueryStep runs right away, through a 2000-row
      // PageBufferWriter when buffering applies, and null tells Execute that nothing else is to
      // run.
      if (DataUtils.AM(tableName, "OrderItemsRest"))
      {
        if (useRowBuffer)
        {
          var orderTable = QueryMetadata.n(context, "OrderItemsRest");
          var columns = new string[orderTable.V()];
          for (var index = 0; index < columns.Length; index++)
          {
            columns[index] = orderTable.m(index);
          }

          pageWriter = new PageBufferWriter(serviceContext, columns, 2000);
          context.wS(new OrderItemsQueryStep(), this.requestSettings, (IBulkResultListener)pageWriter);
          pageWriter.Flush();
        }
        else
        {
          context.FK(new OrderItemsQueryStep(), this.requestSettings);
        }

        return null;
      }
      else
      {
        // For phantom tables, the first matching object entry can switch ArchiveMode on through
        // its other:usequeryall attribute. Any lookup failure is swallowed, so the query still
        // runs without archive mode.
        var phantomTables = DataUtils.AU(connectionInfo.wP("PhantomTables"), false);
        if (phantomTables)
        {
          try
          {
            var objects = connectionInfo.jI(connectionInfo.KZ(), connectionInfo.wS(), tableName);
            if (objects.Length > 0)
            {
              var useQueryAll = DataUtils.Ar(objects[0].Il("other:usequeryall"), false);
              if (useQueryAll)
              {
                this.requestSettings.FZ("ArchiveMode", "true");
              }
            }
          }
          catch (System.Exception)
          {
          }

          phantomTableName = tableName;
        }

        // AddAllDayEventField runs before the select list is read, so any IsAllDayEvent column it
        // adds is already in the list that polymorphicHelper.L returns.
        eventEntity = this.FindEventEntity();
        if (eventEntity != null)
        {
          this.AddAllDayEventField();
        }

        isJoin = HasWhereClause();
        if (isJoin)
        {
          isInnerJoin = polymorphicHelper.A();
        }

        var selectList = polymorphicHelper.L();
        var aliasMapping = polymorphicHelper.B();
        // Joins tell the downstream operation about the relationship: IsJoin, IsC2pInnerJoin and
        // JoinTables go into the request settings and are also logged with the alias map.
        if (isJoin)
        {
          tableName = DataUtils.AL(polymorphicHelper.hk(), tableName);
          this.requestSettings.FZ("IsJoin", "true");
          this.requestSettings.FZ("IsC2pInnerJoin", string.Concat((object)isInnerJoin));
          var joinTables = polymorphicHelper.m();
          this.requestSettings.FZ("JoinTables", joinTables);
          ((ConnectionHandle)connectionInfo).wE().N(4, LogCategory.QD, string.Concat("Parsing State: JoinRelations='", joinTables, "'AliasMap='", aliasMapping, "'IsC2pInnerJoin='", isInnerJoin, "'"), new object[0]);
        }
        else
        {
          ((ConnectionHandle)connectionInfo).wE().N(4, LogCategory.QD, string.Concat("Parsing State: AliasMap='", aliasMapping, "'"), new object[0]);
          this.requestSettings.FZ("IsJoin", "false");
        }

        var filterScope = connectionInfo.wP("FilterScope");
        var sourceTable = tableName;
        var fieldTable = QueryMetadata.z(connectionInfo, sourceTable);
        // An originaltablename value from the context takes precedence over the resolved object
        // name in the FROM clause.
        tableName = DataUtils.AL(context.Dx("originaltablename"), SalesforceDataLoader.ResolveObjectName(useDisplayOrStrippedNames, connectionInfo, tableName));
        string query;
        // With user SOQL, the query is assembled as SELECT list, FROM table, optional scope, then
        // the SOQL text. For example, list "Id, Name", table Account, scope mine and SOQL "WHERE
        // Rating = 'Hot'" give "SELECT Id, Name FROM Account USING SCOPE mine WHERE Rating =
        // 'Hot'".
        if (soql != null && !soql.Equals(""))
        {
          query = string.Concat("SELECT ", selectList, " FROM ", tableName);
          query = AppendFilterScope(query, (string)null, filterScope);
          query = string.Concat(query, " ", soql);
        }
        else
        {
          query = polymorphicHelper.L(tableName);
          var hasAggregateFunction = false;
          var upperQuery = query.ToUpper();
          // Aggregates are detected by searching the upper-cased query for each function name
          // followed by "(". CONVERTCURRENCY and TOLABEL are skipped, so a query that uses only
          // them is not treated as an aggregate.
          foreach (var functionName in ProviderRegistry.AggregateFunctionNames)
          {
            if (functionName.Equals("CONVERTCURRENCY") || functionName.Equals("TOLABEL"))
            {
              continue;
            }

            if (upperQuery.Contains(string.Concat(functionName, "(")))
            {
              hasAggregateFunction = true;
              break;
            }
          }

          hasAggregates = !DataUtils.sg(string.Concat(polymorphicHelper.O(), polymorphicHelper.k())) || hasAggregateFunction;
          var idColumn = SalesforceDataLoader.FindIdColumnNameInTable(useDisplayOrStrippedNames, fieldTable);
          var idAggregatable = SalesforceDataLoader.IsAggregatable(fieldTable.p(idColumn));
          // A Count() query whose Id column IsAggregatable rejects reads its single result from
          // the queryResponse result element, set through RepeatElementPath.
          if (hasAggregateFunction && DataUtils.FO(query, "Count()", true) && !idAggregatable)
          {
            this.requestSettings.FZ("RepeatElementPath", "/Envelope/Body/queryResponse/result");
          }
        }

        // The page size setting becomes the request batch size, with 2000 as the fallback given
        // here.
        this.requestSettings.FZ("batchsize", DataUtils.AL(connectionInfo.wP("pagesize"), "2000"));
        this.requestSettings.FZ("query", query);
        if (!DataUtils.sg(aliasMapping))
        {
          this.requestSettings.FZ("aliasmapping", aliasMapping);
        }

        // The XML compound field list is always collected; the plain compound list is added only
        // when aggregateCompoundFields is set.
        CollectCompoundFields(fieldTable, this.requestSettings, "xmlcompoundfieldname", "xmlaggregatedfields");
        if (aggregateCompoundFields)
        {
          CollectCompoundFields(fieldTable, this.requestSettings, "compoundfieldname", "aggregatedfields");
        }

        if (isJoin || hasAggregates)
        {
          // A forced batch must go through the Bulk API, so instead of falling back it fails with
          // error 500 for joins and aggregates.
          if (forcedBatch)
          {
            throw ErrorMessageCatalog.CreateException("500", "The BulkAPI cannot handle joins and aggregate functions.", new object[0]);
          }
          useBulkApi = false;
          useBulkApiV2 = false;
        }
        else if (useBulkApi || useBulkApiV2)
        {
          // If any selected field fails ValidateBulkFields, both bulk flags are cleared and the
          // query falls back to the SOAP path.
          var fieldsSupported = SalesforceDataLoader.ValidateBulkFields(queryDefinition.d().hM(), fieldTable, excludeBinaryFields, forcedBatch);
          if (!fieldsSupported)
          {
            useBulkApi = false;
            useBulkApiV2 = false;
          }
        }
        if (useDisplayNames || stripCustomSuffix)
        {
          // With display names or stripped suffixes, the alias mapping is rebuilt so it also
          // covers internal-to-API name pairs for every table in the query.
          this.requestSettings.FZ("aliasmapping", BuildAliasMapping(aliasMapping, QueryHelpers.CollectTables(polymorphicHelper.hr()), connectionInfo));
        }

        // The locator is passed to the bulk runners through the request settings rather than
        // through QueryMoreCommand.
        if (useBulkApi || useBulkApiV2)
        {
          this.requestSettings.FZ("rows@next", nextRowsLocator);
          if (useBulkApi)
          {
            return new BulkQueryRunner(CreatePageState(query, tableName, forcedBatch));
          }
          else
          {
            return new BulkQueryJob();
          }
        }

        if (useRowBuffer)
        {
          // Builds the header names for the PageBufferWriter. In a join, a column with a qualifier
          // gets a dotted two-part name; every other column uses its own name.
          var columnList = queryDefinition.d().hM();
          var columns = new string[columnList.L()];
          var index = 0;
          var enumerator = columnList.k();
          try
          {
            while (enumerator.MoveNext())
            {
              ColumnEntry column = enumerator.Current;
              if (isJoin && !DataUtils.sg(column.G()))
              {
                if (DataUtils.AM(column.hx().J(), column.G()))
                {
                  columns[index] = column.hx().J() + "." + column.n();
                }
                else
                {
                  columns[index] = column.G() + "." + column.n();
                }
              }
              else
              {
                columns[index] = column.X();
              }

              index += 1;
            }
          }
          finally
          {
            if (enumerator != null)
            {
              ((IDisposable)enumerator).Dispose();
            }
          }

          // A batchsize connection setting overrides the 2000-row buffer size used by default.
          var batchSize = 2000;
          if (!DataUtils.sg(connectionInfo.wP("batchsize")))
          {
            batchSize = DataUtils.Ae(connectionInfo.wP("batchsize"), batchSize);
          }

          pageWriter = new PageBufferWriter(serviceContext, columns, batchSize);
        }

        // A continuation locator selects QueryMoreCommand with querylocator set; otherwise a new
        // SelectQueryOperation starts the query.
        if (nextRowsLocator != null)
        {
          this.requestSettings.FZ("querylocator", nextRowsLocator);
          return new QueryMoreCommand();
        }
        else
        {
          return new SelectQueryOperation();
        }
      }
    }
    /// <summary>
    /// Sends the statement's own SOQL with parameters bound. It writes schema rows from the
    /// analyzer's output columns and returns null when only the schema was asked for.
    /// </summary>
    private IOperation BuildPassthroughOperation(IStatementContext context)
    {
      int behavior = (int)context.DZ("behavior");
      bool schemaOnly = aQ.G(behavior);
      var soql = queryDefinition.y();

      // Schema rows are written only when describeColumns, derived from the continuation locator,
      // is true.
      var describeColumns = DataUtils.sg(nextRowsLocator);
      var analyzer = new SoqlAnalyzer();
      var parsedQuery = analyzer.ParseQuery(soql);
      if (connectionSettings != null)
      {
        connectionSettings.N(2, LogCategory.QD, "Extracted projection from input SOQL.", new object[0]);
        connectionSettings.N(2, LogCategory.QD, string.Concat("Input: ", soql), new object[0]);
        connectionSettings.N(2, LogCategory.QD, string.Concat("Output: ", parsedQuery.ToString()), new object[0]);
      }

      var session = new SessionContext((ConnectionHandle)this.connectionInfo);
      // Output columns are resolved against the connection's schema through a new SessionContext,
      // and the SOQL is then rewritten with the statement parameters bound in.
      var outputColumns = analyzer.GetOutputColumns(parsedQuery, (SchemaProvider)session);
      var parameters = (QueryParameters)context.DZ("parameters");
      soql = analyzer.BuildParameterizedSoql(soql, parsedQuery, parameters);
      var archiveMode = analyzer.NeedsParameterBinding(parsedQuery);
      var singleRelationship = parsedQuery.MatchesSingleRelationship();


      // A query whose only output column is a count of all rows gets one schema row, COUNT of type
      // long, and the passthroughbasiccount flag instead of the per-column description.
      if (outputColumns.NF() == 1 && outputColumns.FT(0).IsCountAll())
      {
        this.requestSettings.FZ("passthroughbasiccount", "true");
        context.Fj("@isschema", "true");
        context.Fj("ColumnName", "COUNT");
        context.Fj("DataTypeName", "long");
        context.xI();
      }
      else
      {
        var position = 0;
        var columnEnumerator = outputColumns.A();
        try
        {
          while (columnEnumerator.MoveNext())
          {
            var column = columnEnumerator.Current;
            if (describeColumns)
            {
              context.Fj("@isschema", "true");
              context.Fj("ColumnName", column.Name);
              context.Fj("DataTypeName", column.Label);
              if (column.Description != null)
              {
                // Key and generated flags are left out when the query matches a single
                // relationship.
                if (!singleRelationship)
                {
                  context.Fj("IsKey", column.Description.bR() ? "true" : "false");
                  context.Fj("IsDBGenerated", column.Description.bG() ? "true" : "false");
                }

                if (!DataUtils.sg(column.Description.by()))
                {
                  context.Fj("Description", column.Description.by());
                }

                context.Fj("NumericPrecision", string.Concat(column.Description.V()));
                context.Fj("NumericScale", string.Concat(column.Description.s()));
                context.Fj("ColumnSize", string.Concat(column.Description.e()));
              }

              context.xI();
            }

            if (column.Grouping != null)
            {
              // Each grouped column adds an aggregateresultname entry of the form grouping=name.
              this.requestSettings.NS("aggregateresultname", string.Concat(column.Grouping, "=", column.Name));
            }

            var bindings = new ObjectList<string>();
            if (column.Expression != null && !bindings.Contains(column.Expression))
            {
              this.requestSettings.NS("passthroughpmbindings", column.Expression);
              bindings.Add(column.Expression);
            }

            // Output column names are stored by position, so results keep the column order of the
            // SOQL projection.
            this.requestSettings.ww("passthroughoutputcols", column.Name, position);
            position++;
          }
        }
        finally
        {
          if (columnEnumerator != null)
          {
            ((IDisposable)columnEnumerator).Dispose();
          }
        }
      }

      if (schemaOnly)
      {
        return null;
      }
      else
      {
        if (archiveMode)
        {
          this.requestSettings.FZ("ArchiveMode", "true");
        }

        // The passthrough path always uses a batch size of 2000, whatever pagesize is set to.
        this.requestSettings.FZ("query", soql);
        this.requestSettings.FZ("batchsize", "2000");
        this.requestSettings.FZ("querypassthrough", "true");
        if (!DataUtils.sg(nextRowsLocator))
        {
          this.requestSettings.FZ("querylocator", nextRowsLocator);
          return new QueryMoreCommand();
        }
        else
        {
          return new SelectQueryOperation();
        }
      }
    }

    /// <summary>
    /// Called for each returned row. It builds the alias map on the first row, truncates all-day
    /// event dates, then writes the row to the page writer or, when there is none, calls the
    /// service context.
    /// </summary>
    public void HandleResponse(IResultRow row)
    {
      if (useDisplayOrStrippedNames && aliasMap == null)
      {
        aliasMap = (PropertyCollection)row.xR();
        if (DataUtils.sg(phantomTableName))
        {
          // Without a phantom table, aliases come from the field table of every table the query
          // references, each qualified by that table's own name.
          var tables = QueryHelpers.CollectTables(polymorphicHelper.hr()).k();
          try
          {
            while (tables.MoveNext())
            {
              EventEntity table = tables.Current;
              MapFieldAliases(aliasMap, QueryMetadata.z(connectionInfo, table.L()), "internal", isJoin, table.J());
            }
          }
          finally
          {
            if (tables != null)
            {
              ((IDisposable)tables).Dispose();
            }
          }
        }
        else
        {
          MapFieldAliases(aliasMap, QueryMetadata.z(connectionInfo, phantomTableName), "internal", isJoin, phantomTableName);
        }
      }

      if (eventEntity != null)
      {
        // The all-day flag is checked under its plain name first, then under the event entity's
        // qualified name used in joins.
        if ("true".Equals(row.RP("IsAllDayEvent")))
        {
          TruncateToDate(row, "StartDateTime");
          TruncateToDate(row, "EndDateTime");
        }
        else if ("true".Equals(row.RP(eventEntity.J() + ".IsAllDayEvent")))
        {
          TruncateToDate(row, eventEntity.J() + ".StartDateTime");
          TruncateToDate(row, eventEntity.J() + ".EndDateTime");
        }
      }

      if (pageWriter == null)
      {
        serviceContext.xI();
      }
      else
      {
        pageWriter.WriteRow(row);
      }
    }

    public QueryStatementExecutor()
    {
    }

    /// <summary>
    /// Appends a USING SCOPE clause unless the effective scope is empty or NONE. For example,
    /// "SELECT Id FROM Lead" with default scope mine gives "SELECT Id FROM Lead USING SCOPE mine";
    /// callers here always pass a null scope, so the default decides.
    /// </summary>
    private static string AppendFilterScope(string query, string scope, string defaultScope)
    {
      string effectiveScope = DataUtils.AL(scope, defaultScope);
      string result;
      if (DataUtils.sg(effectiveScope) || DataUtils.AM(effectiveScope, "NONE"))
      {
        result = query;
      }
      else
      {
        result = query + " USING SCOPE " + effectiveScope;
      }

      return result;
    }

    /// <summary>
    /// Replaces a date-time value with the text before its 'T', reformatted as yyyy-MM-dd; an empty
    /// value is left unchanged.
    /// </summary>
    private static void TruncateToDate(IResultRow row, string column)
    {
      string value = row.RP(column);
      if (!DataUtils.sg(value))
      {
        string datePart = StringHelper.J(value, 0, value.IndexOf('T'));
        row.FZ(column, DateFormatter.L(datePart, "yyyy-MM-dd", false).ToString());
      }
    }

    /// <summary>
    /// Extends an existing alias mapping with internal=name; entries for every field of each table
    /// whose internal name is present and differs from the compared field value. A separator is
    /// added first if the existing text lacks a trailing ';'.
    /// </summary>
    private static string BuildAliasMapping(string aliasMapping, BatchList<EventEntity> tables, ConnectionSettings settings)
    {
      SqlBuilder builder = new SqlBuilder(aliasMapping);
      if (builder.X() > 0 && builder.L(builder.X() - 1) != ';')
      {
        builder.Rb(";");
      }

      var tableEnumerator = tables.k();
      try
      {
        while (tableEnumerator.MoveNext())
        {
          var table = tableEnumerator.Current;
          FieldTable fieldTable = QueryMetadata.z(settings, table.L());
          var fields = fieldTable.p();
          for (var index = 0; index < fields.Length; index++)
          {
            FieldDescriptor2 field = fields[index];
            string internalName = SalesforceDataLoader.GetInternalName(field);
            if (DataUtils.sg(internalName) || DataUtils.AM(field.A(), internalName))
            {
              continue;
            }

            builder.Rb(internalName).Rb("=").Rb(field.A()).Rb(";");
          }
        }
      }
      finally
      {
        if (tableEnumerator != null)
        {
          ((IDisposable)tableEnumerator).Dispose();
        }
      }

      string result;
      if (builder.X() > 0)
      {
        result = StringHelper.O(builder, 0, builder.X() - 1);
      }
      else
      {
        result = "";
      }

      return result;
    }

    /// <summary>
    /// Gathers the distinct values of the given attribute across all fields and writes them as one
    /// name; list under settingName. Nothing is written when no field has the attribute. Using the
    /// map's keys with a shared marker object lists each name once, however many fields share it.
    /// </summary>
    private static void CollectCompoundFields(FieldTable fieldTable, IResultRow settings, string attributeName, string settingName)
    {
      SqlBuilder builder = new SqlBuilder();
      LookupMap<string, object> compoundNames = new LookupMap<string, object>();

      var marker = new object();
      var fields = fieldTable.p();
      for (var index = 0; index < fields.Length; index++)
      {
        FieldDescriptor2 field = fields[index];
        if (!DataUtils.sg(field.Il(attributeName)))
        {
          compoundNames.aS(field.Il(attributeName), marker);
        }
      }

      if (compoundNames.q() > 0)
      {
        var keys = DataUtils.vN<string, object>(compoundNames);
        while (keys.Tw())
        {
          string name = (string)keys.TK();
          builder.Rb(name).Rb(";");
        }

        settings.FZ(settingName, builder.ToString());
      }
    }
    /// <summary>
    /// Returns the event entity of the query: the main table when it is event, the parent of a
    /// prefixed table when that parent is event, otherwise the first joined entity named event, or
    /// null.
    /// </summary>
    private EventEntity FindEventEntity()
    {
      QueryEntry entry = (QueryEntry)queryDefinition.d();
      EventEntity result;
      if (DataUtils.AM(((ObjectReference)entry).B(), "event"))
      {
        result = entry.hh();
      }
      else
      {
        if (((ObjectReference)entry).B().StartsWith("mj1234567890"))
        {
          EventEntity parent = entry.hh().KL();
          if (parent != null && DataUtils.AM(parent.L(), "event"))
          {
            result = parent;
            return result;
          }
        }

        var joins = entry.Mw().k();
        try
        {
          while (joins.MoveNext())
          {
            JoinEntry join = joins.Current;
            if (DataUtils.AM(join.L().L(), "event"))
            {
              result = join.L();
              return result;
            }
          }
        }
        finally
        {
          if (joins != null)
          {
            ((IDisposable)joins).Dispose();
          }
        }

        result = null;
      }

      return result;
    }
    /// <summary>
    /// Renames alias entries to lower-cased field names for every field whose attribute-based alias
    /// is already in the map. The position is moved to the new name, with a table prefix when
    /// qualify is set.
    /// </summary>
    public static void MapFieldAliases(PropertyCollection aliases, FieldTable fieldTable, string attributeName, bool qualify, string tableName)
    {
      LookupMap<string, int> pending = new LookupMap<string, int>();

      var fields = fieldTable.p();
      for (var index = 0; index < fields.Length; index++)
      {
        FieldDescriptor2 field = fields[index];
        var fieldName = field.A().ToLower();
        var alias = (qualify ? tableName + "." : "") + DataUtils.FS(field.Il(attributeName), "/", "_");
        if (!DataUtils.sg(alias))
        {
          alias = alias.ToLower();
          if (aliases.ContainsKey((object)alias))
          {
            int position = (int)aliases.s(alias);
            var qualifiedName = (qualify ? DataUtils.ss(tableName) + "." : "") + fieldName;
            // If the target name is already taken, the move is deferred to pending and applied
            // after the loop; that overwrites the existing entry but leaves the old alias in
            // place.
            if (!aliases.ContainsKey((object)qualifiedName))
            {
              aliases.Remove(alias);
              aliases.B(qualifiedName, (object)position);
            }
            else
            {
              pending.aS(qualifiedName, position);
            }
          }
        }
      }

      var keys = pending.r();
      while (keys.Tw())
      {
        var key = (string)keys.TK();
        int position = pending.t(key);
        aliases.B(key, (object)position);
      }
    }
    /// <summary>
    /// Adds an IsAllDayEvent column to the selection when the event metadata has that field and a
    /// StartDateTime or EndDateTime column is selected, so HandleResponse can read the flag. In
    /// every other case eventEntity is cleared and no truncation happens.
    /// </summary>
    private void AddAllDayEventField()
    {
      var eventTable = QueryMetadata.n(serviceContext, "event");
      int allDayIndex = eventTable.L("IsAllDayEvent", (string)null);
      if (allDayIndex > -1)
      {
        var names = new string[2];
        names[0] = "StartDateTime";
        names[1] = "EndDateTime";
        string[] dateFields = names;
        var columns = polymorphicHelper.hr().hM();
        var hasDateField = false;
        var columnEnumerator = columns.k();
        try
        {
          while (columnEnumerator.MoveNext())
          {
            ColumnEntry column = columnEnumerator.Current;
            var columnName = column.n();
            if (column is AllDayEventField && DataUtils.FN(dateFields, columnName, true))
            {
              hasDateField = true;
              break;
            }
          }
        }
        finally
        {
          if (columnEnumerator != null)
          {
            ((IDisposable)columnEnumerator).Dispose();
          }
        }

        if (hasDateField)
        {
          var selectedColumns = polymorphicHelper.hr().hM();
          var allDayField = new AllDayEventField(eventEntity, "IsAllDayEvent");
          selectedColumns.Add(allDayField);
        }
        else
        {
          eventEntity = null;
        }
      }
      else
      {
        eventEntity = null;
      }
    }

    /// <summary>
    /// Builds the page state for a Bulk API v1 query: PK chunking, archive status, a working
    /// directory and chunk sizes. The directory is created here, before the runner starts.
    /// </summary>
    private QueryPageState CreatePageState(string query, string tableName, bool forcedBatch)
    {
      var pageState = new QueryPageState(query, tableName, serviceContext);
      bool hasFilter = queryDefinition.s() != null && queryDefinition.s().q() != null;
      bool hasLimit = queryDefinition.s() != null && queryDefinition.s().ME() != null && queryDefinition.s().ME().L() != 0;
      // PK chunking depends on the object and on whether the query has a non-zero limit or a
      // filter.
      pageState.SetPushRows(PkChunkingObjects.IsPkChunkingEnabled((ConnectionHandle)connectionInfo, tableName, hasLimit, hasFilter));
      pageState.SetDone(SoapRequestBase.IsArchived(serviceContext.xa(), (OrderSource)serviceContext.DZ("query")));
      var tempDirectory = connectionInfo.wP("temporarydirectory");
      if (DataUtils.sg(tempDirectory))
      {
        tempDirectory = DataUtils.X();
      }

      // Each run gets its own directory, named evdefen-sf- plus a generated part, under the
      // configured temporary directory or the fallback DataUtils provides.
      var workDirectory = DataUtils.r(tempDirectory, "evdefen-sf-" + DataUtils.r());
      pageState.SetRecordsXPath(workDirectory);
      DataUtils.ua(workDirectory);
      // Forced batches take their parallel-fetch, first-page and record-count values from
      // BatchQueryKeys for this request's query id. In both branches a non-zero limit turns
      // fetching off.
      if (forcedBatch)
      {
        pageState.SetJoinPending(true);
        pageState.SetCanFetch(!hasLimit && BatchQueryKeys.IsParallelMode((ConnectionHandle)connectionInfo, BatchQueryKeys.GetRequestQueryId(serviceContext)));
        pageState.SetFirstPage(BatchQueryKeys.IsParallelBatch((ConnectionHandle)connectionInfo, BatchQueryKeys.GetRequestQueryId(serviceContext)));
        pageState.SetRecordCount(BatchQueryKeys.GetBatchSize(serviceContext, (ConnectionHandle)connectionInfo));
      }
      else
      {
        pageState.SetCanFetch(!hasLimit);
        // Outside forced batches, the chunk size comes from ChunkSize with a default of 100000
        // records.
        pageState.SetRecordCount(DataUtils.Ae(connectionInfo.wP("ChunkSize"), 100000));
        if (excludeBinaryFields)
        {
          var dummyFields = polymorphicHelper.Fp();
          for (var index = 0; index < dummyFields.NF(); index++)
          {
            this.requestSettings.ww("bulkquerydummyfields", string.Concat(dummyFields.FT(index)), index);
          }
        }
      }

      return pageState;
    }
    /// <summary>
    /// Turns known Salesforce fault messages into QueryException listing the columns the query must
    /// filter on. For any other message it returns without throwing, and the caller rethrows the
    /// original fault.
    /// </summary>
    private void ThrowQueryError(string message)
    {
      int malformedIndex = message.IndexOf("[sf:MALFORMED_QUERY]");
      int externalIndex = message.IndexOf("[sf:EXTERNAL_OBJECT_UNSUPPORTED_EXCEPTION]");
      if (malformedIndex >= 0)
      {
        var requiredIndex = message.IndexOf("column is required");
        if (requiredIndex >= 0)
        {
          // The required columns are read from between the first brackets after "column is
          // required" and split on commas.
          var columns = StringHelper.H(message, requiredIndex);
          columns = StringHelper.J(columns, columns.IndexOf("[") + 1, columns.IndexOf("]"));
          throw new QueryException("500", DataUtils.Sc(columns, ","));
        }

        if (DataUtils.FO(message, "Implementation restriction: When querying the Vote object, you must filter using the following syntax", true))
        {
          var code = "500";
          var requiredColumns = new String[3];
          requiredColumns[0] = "ParentId";
          requiredColumns[1] = "ParentType";
          requiredColumns[2] = "Id";
          throw new QueryException(code, requiredColumns);
        }
      }
      else
      {
        if (externalIndex >= 0)
        {
          var position = message.IndexOf("Where clauses should contain");
          if (position >= 0)
          {
            // Offset 29 skips "Where clauses should contain" and the space after it. The column
            // list runs to two characters before the end of the message.
            var columns = StringHelper.J(message, position + 29, message.Length - 2);
            throw new QueryException("500", DataUtils.Sc(columns, ","));
          }

          position = message.IndexOf("The WHERE clause must contain a ");
          if (position >= 0)
          {
            // Offset 32 is the length of "The WHERE clause must contain a ", so the list ends
            // where "field expression" begins.
            var columns = StringHelper.J(message, position + 32, message.IndexOf("field expression"));
            throw new QueryException("500", DataUtils.Sc(columns, ","));
          }
        }
      }
    }
  }
  /// <summary>
  /// Reads an order's item records over REST in two phases. The first request collects record URLs;
  /// each collected URL is then fetched, and the order's values are attached to every item row.
  /// </summary>
  internal class OrderItemsQueryStep: SalesforceDataLoader, IOperation, IRecordHandler
  {
    /// <summary>
    /// Holds alternating name and value entries taken from the order record, which the item rows
    /// then read in pairs.
    /// </summary>
    private readonly ObjectList<string> orderValues = new ObjectList<string>();
    /// <summary>
    /// The first record in the second phase is the order itself; it is stored, not emitted.
    /// </summary>
    private bool isOrderRecord = true;
    /// <summary>
    /// True during the first request only; it also selects /json/records as the record path in
    /// SendRequest.
    /// </summary>
    private bool collectingUrls = true;
    private readonly ObjectList<string> recordUrls = new ObjectList<string>();

    public void Execute(IStatementContext context)
    {
      Initialize(context);
      // OrderId must come from the query definition, because every URL below is built from it.
      string orderId = QueryMetadata.uB(queryDefinition.s().hc(), "OrderId");
      if (DataUtils.sg(orderId))
      {
        throw ErrorMessages.CreateException("", "OrderId is required when executing SELECT statements against the OrderItemsRest table.", new object[0]);
      }

      var apiVersion = ConnectionConfigurator.GetSoapUrlSuffix(context);
      // The ServerUrl part from /services/ onward is replaced by the versioned REST path for
      // orders, then the order id is appended.
      var orderUrl = string.Concat(DataUtils.Fp(this.requestSettings.RP("ServerUrl"), "/services/.*", string.Concat("/services/data/v", apiVersion, "/commerce/sale/order/")), orderId);
      SendRequest(context, orderUrl);
      collectingUrls = false;
      var urlEnumerator = recordUrls.A();
      try
      {
        while (urlEnumerator.MoveNext())
        {
          string recordUrl = urlEnumerator.Current;
          string itemUrl = DataUtils.Fp(requestSettings.RP("ServerUrl"), "/services/.*", recordUrl);
          SendRequest(context, itemUrl);
        }
      }
      finally
      {
        if (urlEnumerator != null)
        {
          ((IDisposable)urlEnumerator).Dispose();
        }
      }
    }

    /// <summary>
    /// Record callback for both phases. The first phase stores the record's own URL and each
    /// orderitems.records.N.attributes.url until one comes back empty. The second phase stores the
    /// order and then emits each item with Order-prefixed copies of the order's values.
    /// </summary>
    public void CollectRecordUrls(IStatementContext context)
    {
      if (collectingUrls)
      {
        recordUrls.Add(context.xo().RP("attributes.url"));
        int index = 0;
        while (!DataUtils.sg(context.xo().RP(string.Concat("orderitems.records.", index, ".attributes.url"))))
        {
          recordUrls.Add(context.xo().RP(string.Concat("orderitems.records.", index, ".attributes.url")));
          index++;
        }
      }
      else
      {
        if (isOrderRecord)
        {
          var names = context.xo().xl();
          for (var index = 0; index < names.Length; index++)
          {
            orderValues.Add(names[index]);
            orderValues.Add(context.xo().RP(names[index]));
          }

          isOrderRecord = false;
        }
        else
        {
          // The index moves by two per pass, once in the loop header and once in the body, so each
          // pass reads one name and the value after it.
          for (var index = 0; index < orderValues.NF(); index++)
          {
            context.Fj("Order" + orderValues.FT(index), orderValues.FT(index + 1));
            index++;
          }

          context.xI();
        }
      }
    }
    public string GetDescription()
    {
      string description = null;
      return description;
    }

    /// <summary>
    /// Sends one authorized JSON GET-style request with a Bearer session token. Records are parsed
    /// at the path for the current phase, and errors are read from /json/errorCode and
    /// /json/message.
    /// </summary>
    private void SendRequest(IStatementContext context, string url)
    {
      var request = new HttpRequestBuilder(this.requestSettings, QueryMetadata.AO(context));
      request.ce(url);
      request.Oq(string.Concat("Bearer ", requestSettings.RP("SessionId")));
      request.ON("application/json");
      request.e("application/json");
      request.hL(connectionSettings);
      LookupMap<string, string[]> errorPaths = new LookupMap<string, string[]>();

      errorPaths.aS("errorcodepath", new string[]{"/json/errorCode"});
      errorPaths.aS("errormessagepath", new string[]{"/json/message"});
      var errorHandler = new ErrorPathHandler(errorPaths);
      var parser = new RecordParser(context);
      var recordPaths = new ObjectList<string>();
      if (collectingUrls)
      {
        recordPaths.Add("/json/records");
      }
      else
      {
        recordPaths.Add("/json");
      }

      parser.gv(recordPaths);
      parser.H((IRecordHandler)this);
      parser.G((IErrorHandler)errorHandler);
      try
      {
        SoapRequestBase.CreateWriter(request, (IResponseSource)parser, context).d();
      }
      catch (SoapFaultException)
      {
        var error = errorHandler.O();
        if (error != null)
        {
          var message = DataUtils.vg(error);
          // A no-records response for the order filter becomes a TransportException; any other
          // parsed error is thrown as it is, and without one the fault is rethrown.
          if (message.Contains("[INVALID_FILTER_VALUE] No records return for given filter criteria and Order Id"))
          {
            throw new TransportException(message);
          }

          throw error;
        }

        throw;
      }
    }
  }

  internal partial class RequestRoute
  {
    /// <summary>
    /// Starts as RecordKind.Undefined; MatchesRequestedTarget needs it to be Primary.
    /// </summary>
    private RecordKind kind;
    /// <summary>
    /// Starts as Pending, so IsIdle, IsRunning and IsCompleted all return false until SetState is
    /// called.
    /// </summary>
    private RequestState state;
    public string expectedHost;
    public string requestedHost;
    public string expectedPath;
    public string requestedPath;
    public UrlTarget pathInfo;
    public string label;
    public string key;
    public string tag;
    public RequestContext context;
    public bool isActive = false;
    public RequestRoute()
    {
      this.kind = RecordKind.Undefined;
      state = RequestState.Pending;
    }


    public bool IsIdle()
    {
      var result = state == RequestState.Idle;
      return result;
    }
    public bool IsRunning()
    {
      var result = state == RequestState.Running;
      return result;
    }
    public bool IsCompleted()
    {
      var result = state == RequestState.Completed;
      return result;
    }
    public RecordKind GetKind()
    {
      var result = this.kind;
      return result;
    }

    /// <summary>
    /// True only for a Primary route whose pathInfo host and path both match the requested values;
    /// the expected-target check below has no kind condition.
    /// </summary>
    public bool MatchesRequestedTarget()
    {
      var result = this.kind == RecordKind.Primary && DataUtils.AM(pathInfo.GetHost(), this.requestedHost) && DataUtils.AM(pathInfo.GetPath(), requestedPath);
      return result;
    }
    public bool MatchesExpectedTarget()
    {
      var result = DataUtils.AM(pathInfo.GetHost(), expectedHost) && DataUtils.AM(pathInfo.GetPath(), expectedPath);
      return result;
    }
    public void SetKind(RecordKind value)
    {
      this.kind = value;
    }

    public void SetState(RequestState value)
    {
      state = value;
    }

    public bool MatchesEither()
    {
      var result = MatchesRequestedTarget() || MatchesExpectedTarget();
      return result;
    }
  }

  /// <summary>
  /// Holds an immutable host, path and full path for comparison by RequestRoute.
  /// </summary>
  internal class UrlTarget
  {
    private readonly string host;
    private readonly string fullPath;
    private readonly string path;
    /// <summary>
    /// The full path is resolved from the host with ResolveObjectName, using the display-name
    /// choice and connection settings.
    /// </summary>
    public UrlTarget(string host, string path, bool useDisplayNames, ConnectionSettings settings) : this(host, path, SalesforceDataLoader.ResolveObjectName(useDisplayNames, settings, host))
    {
    }
    public UrlTarget(string host, string path, string fullPath)
    {
      this.host = host;
      this.path = path;
      this.fullPath = fullPath;
    }
    public string GetHost()
    {
      var result = host;
      return result;
    }
    public string GetPath()
    {
      var result = path;
      return result;
    }
    public string GetFullPath()
    {
      var result = fullPath;
      return result;
    }
  }
  /// <summary>
  /// Runs GetUserInfoOperation with this object as the bulk listener.
  /// </summary>
  internal class PassthroughQueryStep: SalesforceDataLoader, IOperation, IBulkResultListener
  {
    public void Execute(IStatementContext context)
    {
      Initialize(context);
      context.wS((IOperation)new GetUserInfoOperation(), this.requestSettings, (IBulkResultListener)this);
    }

    public string GetDescription()
    {
      var description = "";
      return description;
    }
    /// <summary>
    /// Returned rows are ignored on purpose: the call is made for the request it sends, not for its
    /// result.
    /// </summary>
    public void HandleResponse(IResultRow row)
    {
    }
  }
}
