namespace QueryEngine {
  /// <summary>
  /// Result of a lookup: Source holds script text, and Content a disk path, used when Source is
  /// empty.
  /// </summary>
  internal class SourceLocation {
    public string FileName;
    public string Directory;
    public string Content;
    public string Source;
    public int Origin;

    public SourceLocation() {
    }
  }

  internal class CommandRequest {
    private readonly ConnectionHandle statement;
    private readonly SessionContext query;
    private readonly DataValueCollection parameters;
    private readonly int behavior;
    private readonly object queryId;
    private readonly int kind;
    private readonly AccessMode accessMode;
    private readonly HeaderCollection attributes;

    public CommandRequest(ConnectionHandle statement, SessionContext query, DataValueCollection parameters, int behavior, object queryId, int kind, AccessMode accessMode, HeaderCollection attributes) {
      this.statement = statement;
      this.query = query;
      this.parameters = parameters;
      this.behavior = behavior;
      this.queryId = queryId;
      this.kind = kind;
      this.accessMode = accessMode;
      this.attributes = attributes;
    }

    /// <summary>
    /// Kind -1 gives no HTTP-method hint; statement, query and parameters are left null.
    /// </summary>
    public static CommandRequest Create(string queryId, HeaderCollection attributes) {
      return new CommandRequest(null, null, null, 0, queryId, -1, default(AccessMode), attributes);
    }

    public SessionContext GetQuery() {
      return query;
    }

    public ConnectionHandle GetStatement() {
      return statement;
    }

    public DataValueCollection GetParameters() {
      return parameters;
    }

    public int GetBehavior() {
      return behavior;
    }

    public object GetQueryId() {
      return queryId;
    }

    public int GetKind() {
      return kind;
    }

    public HeaderCollection GetAttributes() {
      return attributes;
    }
  }
}
