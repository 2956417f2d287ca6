namespace DataProvider {
  /// <summary>
  /// Executes a request and collects the records of its response.
  /// </summary>
  internal sealed class SimpleQueryCommand : ReaderCommandBase {

    /// <summary>
    /// Contains the handler to a response
    /// </summary>
    private ChangeTracker handler;

    /// <summary>
    /// Initializes a new instance of the <see cref="SimpleQueryCommand"/> class.
    /// </summary>
    /// <param name="conn">The connection.</param>
    /// <param name="cmd">The command to be handled.</param>
    /// <param name="p">The command parameter.</param>
    /// <param name="prop">The command properties.</param>
    public SimpleQueryCommand(ScriptContext conn, RequestContext cmd, object p, CookieJar prop) : base(conn, cmd, p, prop) {
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    public override void ExecuteWithRetry() {
      ScriptLocation gamma = null;
      if (commandSource is string) {
        gamma = connection.ResolveScript((string) this.commandSource);
      }

      // A handler is registered only when there is something to run, so ExecuteQueryWithRetry
      // returns an empty list otherwise.
      if (gamma != null || commandSource is IIdentified) {
        handler = new ChangeTracker();
        ((ResultContext) queryDefinition).B().qq(new SWS(handler));
      }

      // An IIdentified source takes priority over a script name.
      if (commandSource is IIdentified) {
        connection.W(queryDefinition, (IIdentified) this.commandSource, this.parameters);
      } else if (gamma != null) {
        connection.RunScriptWithHints(queryDefinition, gamma, this.parameters);
      }
    }

    /// <summary>
    /// Gets the records of the response.
    /// </summary>
    /// <returns>The records of the response.</returns>
    public override RecordList2<AttributeCollection2> ExecuteQueryWithRetry() {
      RecordList2<AttributeCollection2> list = null;
      if (handler != null) {
        list = handler.TakeChanges();
      }

      // An empty list, never null, is returned when nothing ran or the handler had no changes.
      if (list == null) {
        return new RecordList2<AttributeCollection2>();
      }

      return list;
    }
  }
}
