/*
 * Abstract DbProviderFactory base that adds only a protected parameterless constructor.
 */
using SalesforceConnector;
using System.Data.Common;

namespace SalesforceConnector
{
	public abstract class ProviderFactoryBase : DbProviderFactory
	{
		protected ProviderFactoryBase()
		{
		}
	}
}
