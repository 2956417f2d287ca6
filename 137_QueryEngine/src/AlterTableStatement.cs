/*
 * Runs an ALTER statement. ValidateQuery throws when CacheEnabled is set and
 * Connection.BF(ProviderFeature.A) returns false. ExecuteCore builds a statement from the current
 * query and runs it through the command factory.
 */
namespace QueryEngine
{
	internal sealed class AlterTableStatement : QueryCommandBase
	{
		protected internal override void ValidateQuery()
		{
			base.ValidateQuery();
			if (CacheEnabled && !Connection.BF(ProviderFeature.A))
			{
				string _publicAPIName = "AlterTableStatement";
				string _message = "The provider does not allow the \"{0}\" operation.";
				object[] _messageArgs = new object[] { "ALTER" };

				throw ErrorFactory2.g(_publicAPIName, _message, _messageArgs);
			}
		}

		protected internal override DataReader ExecuteCore()
		{
			DbRequest request = new DbRequest(CurrentQuery, Position, null, null);
			IExecutionSource source = GetCommandFactory();
			base.Statement = CreateStatement(source, request);
			// The reader is returned as is; unlike the CREATE and DROP statements, no schema-cache
			// reset follows.
			DataReader result = source.lu(base.Statement, Parameters, base.ExecutionMode);

			return result;
		}
	}
}
