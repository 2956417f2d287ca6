/*
 * Creates a fresh AzureTableQueryHandler each time a handler is requested.
 */
namespace App.DateFormatting {
	internal sealed class AzureQueryHandlerFactory : HandlerFactoryBase {
		public override QueryHandler CreateHandler() {
			QueryHandler handler = new AzureTableQueryHandler();
			return handler;
		}
	}}
