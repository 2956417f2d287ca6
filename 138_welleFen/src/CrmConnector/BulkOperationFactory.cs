/*
 * Supplies a new DelegatingSource as each Response this factory creates.
 */
namespace CrmConnector
{
	internal sealed class BulkOperationFactory : ResultFactoryBase
	{
		public override Response CreateResponse()
		{
			Response response = new DelegatingSource();
			return response;
		}
	}
}
