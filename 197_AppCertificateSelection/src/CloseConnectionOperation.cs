/*
 * Declares one required input, connectionid. When run, it passes that value straight to
 * ConnectionRegistry.Close without checking it first.
 */
namespace App.CertificateSelection
{
	internal class CloseConnectionOperation : ServiceOperation
	{
		public string Describe()
		{
			string info = "<rsb:info desc='Close the alive http connections.'>" 
				+ "<input name='connectionid' desc='The connection id.' required='true' />" + "</rsb:info>";
			return info;
		}
		public void Execute(ExecutionContext context)
		{
			ConnectionRegistry.Close(context.GetInput("connectionid"));
		}
	}
}
