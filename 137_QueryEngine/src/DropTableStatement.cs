/*
 * Executes a DROP query through the command factory. When ConnectionOption.br is set it then
 * resets the schema cache, logging any failure instead of rethrowing so the drop result still
 * comes back. ValidateQuery rejects DROP under CacheEnabled when BF(ProviderFeature.A) fails.
 */
using System;

namespace QueryEngine
{
	internal sealed class DropTableStatement : QueryCommandBase
	{
		protected internal override DataReader ExecuteCore()
		{
			DbRequest request;
			IExecutionSource source;
			DataReader reader;
			bool resetCache;
			DataReader result;
			request = new DbRequest(CurrentQuery, Position, null, null);
			source = GetCommandFactory();
			base.Statement = CreateStatement(source, request);
			reader = source.lu(base.Statement, Parameters, base.ExecutionMode);

			// The reset happens only after the reader is obtained, so a drop that throws never
			// reaches it.
			resetCache = Connection.iX(ConnectionOption.br, false);
			if (resetCache)
			{
				try
				{
					ResetSchemaCache();
				}
				catch (Exception ex)
				{
					Connection.li("Resetting cache in DROP TABLE statement is failed. Error: " + StringUtil.jE(ex), 3, "META", "Cache ");
				}
			}

			result = reader;
			return result;
		}

		protected internal override void ValidateQuery()
		{
			base.ValidateQuery();
			if (CacheEnabled && !Connection.BF(ProviderFeature.A))
			{
				string _publicAPIName = "DropTableStatement";
				string _message = "The provider does not allow the \"{0}\" operation.";
				object[] _messageArgs = new object[] { "DROP" };

				throw ErrorFactory2.g(_publicAPIName, _message, _messageArgs);
			}
		}
	}
}
