/*
 * Tests a connection by requesting myself, and skips login validation when the connection setting
 * read in ValidateLogin equals Anonymous.
 */
namespace JiraConnector
{
	internal class TestConnectionOperation : ConnectionOperationBase
	{
		public override void ValidateLogin(OperationRequest d)
		{
			ConnectionInfo h = (ConnectionInfo)d.Nz("connection");
			string i = h.MM("");
			bool flag = ConnectionStringParser.tQ(i, "Anonymous");
			if (flag)
			{
				return;
			}
			base.ValidateLogin(d);
		}
		public override void ConfigureTestRequest()
		{
			Q = X + "myself";
			dhg.Iz("IsTestConnection", "true");
		}
	}
}
