/*
 * Describes a command with one required input and, when executed, passes the 'connectionid' value
 * to ConnectionPool.i.
 */
namespace Records
{
	internal class CloseConnections : ICommand
	{
		public string GetDescription()
		{
			string to = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
			return to;
		}

		public void Execute(IRequest request)
		{
			ConnectionPool.i(request.Dq("connectionid"));
		}
	}
}
