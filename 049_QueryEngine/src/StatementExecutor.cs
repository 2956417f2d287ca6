namespace QueryEngine
{
	internal abstract class StatementExecutorBase : IResultSource
	{
		/// <summary>
		/// The embedded connection
		/// </summary>
		protected internal DataConnection connection;

		/// <summary>
		/// The session that runs the statement
		/// </summary>
		protected internal DataSourceSession executionContext;

		/// <summary>
		/// Embedded request context
		/// </summary>
		protected internal RequestContext2 commandTarget;

		/// <summary>
		/// The command or the source to run
		/// </summary>
		protected internal object commandSource;

		/// <summary>
		/// A map of additional parameter metadata
		/// </summary>
		protected internal HeaderCollection ordinalMap;

		/// <summary>
		/// Allows subclasses to construct their own embedded implementation
		/// as inherited from the base class.
		/// </summary>
		/// <param name="session">The session that runs the statement</param>
		/// <param name="target">The request context that this statement serves</param>
		/// <param name="source">The command or source object</param>
		/// <param name="parameters">The parameter metadata object</param>
		protected internal StatementExecutorBase(DataSourceSession session, RequestContext2 target, object source, HeaderCollection parameters)
		{
			commandTarget = target;
			commandSource = source;
			ordinalMap = parameters;
			executionContext = session;
			// The connection is taken from the session, so the session must be non-null.
			connection = executionContext.GetContext();
		}

		/// <summary>
		/// Returns the connection of this statement
		/// </summary>
		/// <returns></returns>
		public DataConnection GetConnection()
		{
			DataConnection result = connection;
			return result;
		}

		/// <summary>
		/// Runs the statement.
		/// </summary>
		public abstract void Start();

		/// <summary>
		/// Returns the results of the statement.
		/// </summary>
		public abstract TypedList<ColumnSpec2> GetResults();
	}
	/// <summary>
	/// Statement that runs a command or a source and collects its results.
	/// </summary>
	internal sealed class StatementExecutor : StatementExecutorBase
	{
		/// <summary>
		/// The collected results ... null if a command or
		/// a resolved source is run.
		/// </summary>
		private ItemCollection results;

		/// <summary>
		/// Pass in the session and the statement to run.
		/// </summary>
		/// <param name="session">The session that the statement should use</param>
		/// <param name="target">The request context</param>
		/// <param name="source">The statement command or source</param>
		/// <param name="parameters">The parameter metadata</param>
		public StatementExecutor(DataSourceSession session, RequestContext2 target, object source, HeaderCollection parameters)
			: base(session, target, source, parameters)
		{
		}

		/// <summary>
		/// Fairly simple method.  Runs the command or the source,
		/// collecting the results when needed.
		/// </summary>
		public override void Start()
		{
			SourceLocation location = null;
			// A string source names a file that is resolved first; null means it is not a file.
			if (commandSource is string)
			{
				location = executionContext.ResolveFile((string) commandSource);
			}
			// A source that is neither a command nor a resolvable file is run as a feed query, and
			// its results are collected by a listener. This cast requires the target to be a
			// FeedQueryContext.
			if (location == null && !(commandSource is ICommand))
			{
				results = new ItemCollection ();
				((FeedQueryContext) commandTarget).GetQuery().AddListener(new ResultListener (results));
			}
			if (commandSource is ICommand)
			{
				executionContext.ApplyFennoNixptions(commandTarget, (ICommand) commandSource, ordinalMap);
			}
			else
			{
				if (location != null)
				{
					executionContext.ApplySourceOptions(commandTarget, location, ordinalMap);
				}
			}
		}

		/// <summary>
		/// Returns the collected results, or an empty list
		/// when there are none.
		/// </summary>
		/// <returns>An array of result sets</returns>
		public override TypedList<ColumnSpec2> GetResults()
		{
			TypedList<ColumnSpec2> items = null;
			if (results != null)
			{
				// TakeItems is called on the collection on each call, so repeated calls may return
				// different lists.
				items = results.TakeItems();
			}
			TypedList<ColumnSpec2> result;
			if (items == null)
			{
				// Commands and resolved files collect nothing, so an empty list is returned rather
				// than null.
				result = new TypedList<ColumnSpec2> ();
			}
			else
			{
				result = items;
			}
			return result;
		}
	}
}
