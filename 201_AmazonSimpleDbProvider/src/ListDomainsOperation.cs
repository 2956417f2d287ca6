/*
 * Lists SimpleDB domains as tables. Execute sends a ListDomains request with a "maxdomains"
 * property, and OnRecord copies each returned "amz:domain" into "tablename" before writing the
 * row. The cap comes from the query's "limit" when one is present.
 */
namespace AmazonSimpleDbProvider
{
	internal class ListDomainsOperation : OperationBase, ConnectorCommand, IOperationHost
	{
		/// <summary>
		/// Starts at 100 and is not reset by Execute, so a later call on the same instance without
		/// a limit reuses the previous value.
		/// </summary>
		private int maxDomains = 100;
		//SYSTABLES
		public void Execute(RequestContext c)
		{
			Initialize(c);
			ILanguageService p = (ILanguageService)c.lD("language.service");
			IQueryState _lJsoQuery = p.kH("_query");
			if (_lJsoQuery != null)
			{
				if (!RequestHelper.Us(_lJsoQuery.lQ("limit")))
				{
					maxDomains = RequestHelper.UL(_lJsoQuery.lQ("limit"));
				}
			}

			RequestProperties.cl("maxdomains", maxDomains + "");

			Parameters.Clear();
			c.BH(new ListDomains(), RequestProperties, this);
		}

		public string Describe()
		{
			StringBuilderWrapper tmpOut = new StringBuilderWrapper();
			tmpOut.le("<rsb:info                     desc='Executes a stored procedure.'>");
			tmpOut.le("<input name='*'               desc='Inputs may vary for various operations.' />");
			tmpOut.le("<output name='domain'         desc='The name of the domain.' />");
			tmpOut.le("<output name='nexttoken'      desc='The next token for the list of domains. Returned only in the last item if the number of domains exceeds \"maxdomains\". Can be passed into subsequents calls to \"amazonDbListDomains\" to retrieve more results.' />");
			tmpOut.le("</rsb:info>");
			return tmpOut.ToString();
		}

		public void OnRecord(IQueryState c)
		{
			c.cl("tablename", c.lQ("amz:domain"));
			Context.kD();
		}
	}
}
