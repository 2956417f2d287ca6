namespace DataProvider {

  /// <summary>
  /// Represents the base class to create different request types.
  /// </summary>
  internal abstract class ReaderCommandBase : IEntryLoader {

    /// <summary>
    /// The logger.
    /// </summary>
    protected internal ConnectionContext logger;

    /// <summary>
    /// The connection.
    /// </summary>
    protected internal ScriptContext connection;

    /// <summary>
    /// The command.
    /// </summary>
    protected internal RequestContext queryDefinition;

    /// <summary>
    /// The identifier of the entity which execution depends on its type.
    /// </summary>
    protected internal object commandSource;

    /// <summary>
    /// The dynamic runtime properties.
    /// </summary>
    protected internal CookieJar parameters;

    /// <summary>
    /// Executes the request.
    /// </summary>
    public abstract void ExecuteWithRetry();

    /// <summary>
    /// Gets the records of the response.
    /// </summary>
    /// <returns>The records of the response.</returns>
    public abstract RecordList2<AttributeCollection2> ExecuteQueryWithRetry();

    /// <summary>
    /// Initializes a new instance of the <see cref="ReaderCommandBase"/> class.
    /// </summary>
    /// <param name="conn">The connection.</param>
    /// <param name="cmd">The command to be handled.</param>
    /// <param name="p">The command parameter.</param>
    /// <param name="prop">The runtime properties.</param>
    protected internal ReaderCommandBase(ScriptContext conn, RequestContext cmd, object p, CookieJar prop) {
      // The logger is read from the connection, so conn must not be null.
      queryDefinition = cmd;
      commandSource = p;
      parameters = prop;
      connection = conn;
      logger = connection.GetSettings();
    }

    /// <summary>
    /// Gets the logger.
    /// </summary>
    /// <returns>The logger.</returns>
    public ConnectionContext GetLogger() {
      return logger;
    }
  }
}
