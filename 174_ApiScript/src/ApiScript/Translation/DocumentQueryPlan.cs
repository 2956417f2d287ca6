/*
 * Runs a plain find through a legacy cursor and chooses how reply documents are turned into rows.
 * BuildResult copies limit and skip onto the cursor handle and picks a cursor factory from the
 * shape of the selected fields. It then derives the result columns and returns a LiveCursor. The
 * keepAlive flag is passed on to its CursorFetcher.
 */
#region DocumentQueryPlan
namespace ApiScript.Translation
{
  internal sealed class DocumentQueryPlan: QueryPlanBase {
    // コンストラクタ
    public DocumentQueryPlan(DatabaseSession session,
           MongoConnection mongoConnection,
           FindRequest request,
           ParameterList parameters,
           bool keepAlive) : base(session, mongoConnection, request, parameters) {
      this.keepAlive = keepAlive;
    }
    // 公開されているメンバ/メソッド
    protected internal override CommandResult BuildResult() {
      ElementContainer request = (ElementContainer)this.requestMessage;
      PathBuilder errors = new PathBuilder();
      commandBuilder = new FindCommandBase(connection, settings, errors);
      this.cursorHandle = new FindRequest2(collectionName, sourceSession.E(), settings.SlaveOk, settings.NoCursorTimeout);
      DocumentColumnMap columnMap;
      // -1 marks an unset limit or skip, so only other values reach the cursor handle.
      if (request.t() != -1) {
        this.cursorHandle.LimitValue = request.t();
      }
      if (request.o() != -1) {
        this.cursorHandle.SkipCount = request.o();
      }
      resultBuilder = new DirectSchemaGenerator(connection, this.commandSession, connection.CZ());
      // Index-typed names, or fields whose paths overlap, use a column map (HasOverlappingPaths
      // returns true when no path overlaps); non-overlapping paths use a pooled factory built from
      // a field-path tree.
      if ((SharedHelpers.ContainsAnyName(request, SharedHelpers.IndexTypes))
          || (!SharedHelpers.HasOverlappingPaths(request, settings.PeriodsSeparator[0]))) {
        columnMap = DocumentColumnMap.Create(request, settings);
        // Exactly one selected field uses SimpleCursorFactory; any other number uses
        // ArrayCursorFactory with the column map's columns.
        if (1 == request.RW().j()) {
          pipelineSource = new SimpleCursorFactory(settings);
        } else {
          pipelineSource = new ArrayCursorFactory(settings, columnMap.Columns);
        }
      } else {
        // The field-path tree splits names on the first character of PeriodsSeparator.
        pipelineSource = new PooledCursorFactory(settings, FieldPathNode.BuildFromFields(request.RW(), settings.PeriodsSeparator[0]));
      }
      ColumnDefinition[] columns = resultBuilder.ReadResultColumns(collectionName, this.requestMessage);
      // A limit of 0 returns an empty cursor with the columns before any request bytes are built
      // or sent.
      if (request.t() == 0) {
        return new EmptyCursor(columns);
      }
      // ApplyContext must run before the request and response bytes are read, since those bytes
      // come from the applied context.
      commandBuilder.ApplyContext(this.requestMessage);
      this.cursorHandle.Query = commandBuilder.GetRequestBytes();
      this.cursorHandle.Sort = commandBuilder.GetResponseBytes();
      // errors is checked only after both byte arrays are produced, so every serialization failure
      // is collected before one exception reports them all.
      if (errors.c() > 0) {
        throw ErrorMessages.CreateException(null, "Failed to write bson, {0}", new object[]{errors.ToString(), });
      }
      return new LiveCursor(columns, new CursorFetcher(this.commandSession, this.cursorHandle, pipelineSource, keepAlive), settings);
    }
    /// <summary>
    /// Fixed at construction and passed to each CursorFetcher this plan creates.
    /// </summary>
    private readonly bool keepAlive;
  }   // DocumentQueryPlan
} // namespace ApiScript.Translation
#endregion DocumentQueryPlan
