/*
 * Describe advertises closing the kept-alive HTTP connections. Execute passes the connectionid
 * input to ConnectionRegistry.o.
 */
namespace App.DateFormatting

{
	internal class CloseConnectionOperation : IOperation
	{
		#region IRSBCustomOperation Members

		public string Describe()
		{
			string info = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
			return info;
		}

		public void Execute(OperationContext ctx)
		{
			ConnectionRegistry.o(ctx.PB("connectionid"));
		}
		#endregion
	}
}
