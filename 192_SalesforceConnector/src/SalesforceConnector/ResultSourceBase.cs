/*
 * Base for result sources that report a count through GetResultCount.
 */
namespace SalesforceConnector
{
	internal abstract class ResultSourceBase
	{
		public abstract int GetResultCount();
	}
}
