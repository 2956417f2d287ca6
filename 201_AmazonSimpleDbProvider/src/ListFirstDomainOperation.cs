/*
 * Sends a ListDomains request capped at one domain. OnRecord ignores each returned item, so this
 * class writes no output rows.
 */
namespace AmazonSimpleDbProvider
{
	internal class ListFirstDomainOperation : OperationBase, ConnectorCommand, IOperationHost
	{
		public void Execute(RequestContext c)
		{
			Initialize(c);
			ILanguageService p = (ILanguageService)c.lD("language.service");
			IQueryState _lJsoQuery = p.kH("_query");
			RequestProperties.cl("maxdomains", "1");
			Parameters.Clear();
			c.BH(new ListDomains(), RequestProperties, this);
		}

		public string Describe()
		{
			string tmpOut = ("");
			return tmpOut.ToString();
		}

		public void OnRecord(IQueryState c)
		{
		}
	}
}
