/*
 * Pairs a parsed query with its parameters, runs it on a session, and keeps the handle and cursor
 * so Dispose can close both.
 */
using System;

namespace Ado.Email;

internal class SchemaQuery
{
	private readonly SqlParser query;

	private readonly ParameterCache parameters;

	private CommandHandle commandHandle;

	private DataCursor cursor;

	public SchemaQuery(SqlParser pQuery, ParameterCache pParameters)
	{
		query = pQuery;
		parameters = pParameters;
	}

	public DataCursor Execute(SessionContext pConnection)
	{
		commandHandle = pConnection.Dl(new CommandRequest(query, 1));
		cursor = pConnection.kh(commandHandle, parameters, 0);
		return cursor;
	}

	/// <summary>
	/// Each close swallows its exceptions so that the other close still runs; before Execute, both
	/// are null and nothing happens.
	/// </summary>
	public void Dispose()
	{
		if (cursor != null) {
			try {
				cursor.CloseAll();
			}
			catch (Exception) {
			}
		}
		if (commandHandle != null) {
			try {
				commandHandle.Gp();
			}
			catch (Exception) {
			}
		}
	}
}
