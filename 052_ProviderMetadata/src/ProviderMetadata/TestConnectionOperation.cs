/*
 * Tests the connection with schema sources from connection.kE, falling back to connection.kF when
 * kE gives none, and passes the first source's values to connection.kd. With no sources, a schema
 * uri is enough to succeed, and no uri is an error. Every exception, that error included, is
 * rethrown wrapped in OperationException, and success ends with "success" set to "true".
 */
using System;
using ProviderMetadata;


namespace ProviderMetadata {
/// <summary>
/// Handles test connection operations.
/// </summary>

internal class TestConnectionOperation : JsonOps, ActionBase
{
	public string GetDescription()
	{
		string description = "";
		return description;
	}

	public void Execute(ActionContext op)
	{
		Initialize(op);
		CommonSettings.S(context, schema, uriSeparator, wildcardChar);
		string uri = schema.Oq("uri", 0);
		try
		{
			DocumentSource[] schemas = connection.kE(connection.jv(), connection.jH(), null);
			if (schemas == null || schemas.Length == 0)
			{
				schemas = connection.kF(connection.jv(), connection.jH(), null);
			}
			if (schemas != null && schemas.Length > 0)
			{
				connection.kd(schemas[0].w(), schemas[0].M(), schemas[0].S());
			}
			else if (StringUtil.Jf(uri))
			{
				throw new ConnectorException("TestConnection", "URI or DataSource must be set if schemas are not available in " + connection.LA());
			}

		}
		catch (Exception ex)
		{
			throw new OperationException(ex);
		}
		context.HF("success", "true");
		context.gH();
	}

}


}
