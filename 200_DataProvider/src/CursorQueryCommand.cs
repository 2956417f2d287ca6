namespace DataProvider {
  /// <summary>
  /// Represents an unpaginated request.
  /// </summary>
  internal sealed class CursorQueryCommand : ReaderCommandBase {

    /// <summary>
    /// Page open used to get next results based on its page index until it reaches the total of records / page size.
    /// </summary>
    private IRegistrar pageOpener;

    /// <summary>
    /// Next query that needs the open page.
    /// </summary>
    private SCx nextQuery;

    /// <summary>
    /// Initializes a new instance of the <see cref="CursorQueryCommand"/> class.
    /// </summary>
    /// <param name="conn">The connection.</param>
    /// <param name="cmd">The command to be handled.</param>
    /// <param name="p">The command parameter.</param>
    /// <param name="prop">The command properties.</param>
    /// <param name="pageResult">Page open used to get next results based on its page index until it reaches the total of records / page size.</param>
    public CursorQueryCommand(ScriptContext conn, RequestContext cmd, object p, CookieJar prop, IRegistrar pageResult) : base(conn, cmd, p, prop) {
      pageOpener = pageResult;
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    public override void ExecuteWithRetry() {
      // The source is cast to string without a check, so a non-string source throws here.
      ScriptLocation collect = connection.ResolveScript((string) this.commandSource);

      CookieJar radix = null;
      if (collect != null) {
        radix = this.parameters;
        if (radix == null) {
          radix = new CookieJar();
        }
        nextQuery = connection.CreateScriptCommand(queryDefinition, collect, radix, pageOpener);
      }

      // Unlike the paged command, no slot is held and no command timeout is set here.
      if (nextQuery != null) {
        nextQuery.q(1);
        nextQuery.I(-1);
        if (pageOpener is IIndexResetter) {
          nextQuery.H((IIndexResetter)pageOpener);
        }
      }
    }

    /// <summary>
    /// Gets the records of the response.
    /// </summary>
    /// <returns>The records of the response.</returns>
    public override RecordList2<AttributeCollection2> ExecuteQueryWithRetry() {
      RecordList2<AttributeCollection2> list = new RecordList2<AttributeCollection2>();

      if (nextQuery == null) {
        return list;
      }

      // Rows are read until the command reports done or has no next row; a null query gives an
      // empty list.
      while (!nextQuery.q() && nextQuery.p(-1)) {
        list.Add(nextQuery.H());
      }

      return list;
    }
  }
}
