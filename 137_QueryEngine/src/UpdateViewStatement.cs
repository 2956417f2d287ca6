/*
 * Runs local-view statements through the command factory. Under CacheEnabled with
 * BF(ProviderFeature.q) false, ValidateQuery throws and names the operation by which query part is
 * set. L() gives CREATE LOCAL VIEW, Ba() gives ALTER LOCAL VIEW, and W() with M() matching "LOCAL
 * VIEW" gives DROP LOCAL VIEW. Anything else is reported as "Unknown".
 */
namespace QueryEngine
{
	internal sealed class UpdateViewStatement : QueryCommandBase
	{
		protected internal override void ValidateQuery()
		{
			base.ValidateQuery();
			if (CacheEnabled && !Connection.BF(ProviderFeature.q))
			{
				string _name = "Unknown";

				if (CurrentQuery.L() != null)
				{
					_name = "CREATE LOCAL VIEW";
				}
				else if (CurrentQuery.Ba() != null)
				{
					_name = "ALTER LOCAL VIEW";
				}
				else if (CurrentQuery.W() != null)
				{
					DropTableCommand dropCommand;
					dropCommand = CurrentQuery.W();
					if (StringUtil.Ay(dropCommand.M(), "LOCAL VIEW"))
					{
						_name = "DROP LOCAL VIEW";
					}
				}

				string _publicAPIName = "UpdateViewStatement";
				string _message = "The provider does not allow the \"{0}\" operation.";
				object[] _messageArgs = new object[] { _name };

				throw ErrorFactory2.g(_publicAPIName, _message, _messageArgs);
			}
		}

		protected internal override DataReader ExecuteCore()
		{
			DbRequest request;
			IExecutionSource source;
			DataReader result;
			request = new DbRequest(CurrentQuery, Position, null, null);
			source = GetCommandFactory();
			base.Statement = source.oG(request);
			result = source.lu(base.Statement, Parameters, base.ExecutionMode);
			return result;
		}
	}
}
