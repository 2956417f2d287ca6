/*
 * Runs a select for a request. ExecuteQuery takes the query text from the "query" attribute and
 * the parameters from ConnectionFactory.d. ExecuteCore obtains a connection, builds a reader
 * through ConnectionFactory, passes it to ConnectionFactory.c, and then closes what it opened.
 * Failures in the work or in cleanup surface as MelmeTroException "select".
 */
using System;

internal class QueryExecutor
{
	public static void ExecuteQuery(ExportContext context, RequestContext request, string connectionString)
	{
		QueryExecutor.ExecuteCore(context, request, connectionString, request.GetAttribute("query"), ConnectionFactory.d(request));
	}

	public static void ExecuteCore(ExportContext context, RequestContext request, string connectionString, string query, RowList<BoundParameter> parameters)
	{
		CacheConnection connection = null;
		DataReaderBase reader = null;
		bool opened = false;
		Exception closeError = null;
		try
		{
			// With no connection string the connection comes from ConnectionFactory.R and opened
			// stays false, so the finally block never closes a connection this method did not
			// open.
			bool noConnectionString = connectionString == null || connectionString.Length <= 0;
			if (noConnectionString)
			{
				connection = ConnectionFactory.R(request);
			}
			else
			{
				connection = ConnectionFactory.y(connectionString);
				context.V(connection);
				connection.OpenConnection();
				opened = true;
			}
			// When "includepks" parses true, an ObjectList is passed to ConnectionFactory.C and
			// then to c; otherwise keys stays null.
			bool includeKeys = BoolParser.o(request.GetAttribute("includepks"));
			ObjectList keys = null;
			if (includeKeys)
			{
				keys = new ObjectList();
				reader = ConnectionFactory.C(connection, query, parameters, 1, keys);
			}
			else
			{
				reader = ConnectionFactory.l(connection, query, parameters, 1);
			}
			ConnectionFactory.c(reader, request, keys);
		}
		catch (Exception ex)
		{
			throw new MelmeTroException("select", ex.Message);
		}
		finally
		{
			bool hasConnection = connection != null;
			if (hasConnection)
			{
				// This runs on success and on failure, so the output item records the connection
				// string whenever a connection was obtained.
				request.GetOutputItem().SetAttr("data:connection", connection.BuildConnectionString(false));
			}
			try
			{
				bool hasReader = reader != null;
				if (hasReader)
				{
					reader.Close();
				}
			}
			catch (Exception readerError)
			{
				closeError = readerError;
			}
			try
			{
				bool mustClose = opened && connection != null;
				if (mustClose)
				{
					connection.CloseConnection();
				}
			}
			catch (Exception connectionError)
			{
				// A connection close error replaces an earlier reader close error, so only the
				// last message is reported.
				closeError = connectionError;
			}
		}
		// Reached only when the try block succeeded; if it threw, that exception propagates and
		// close errors are dropped.
		bool failed = closeError != null;
		if (failed)
		{
			throw new MelmeTroException("select", closeError.Message);
		}
	}
}
