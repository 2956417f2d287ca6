/*
 * Passes each request to the base handler, then wraps the result as ResponseData in a
 * WrappedReply.
 */
namespace XmlDataProvider {
	internal sealed class ResultDecorator : BaseHandler {
		public ResultDecorator(HandlerOptions a, ProviderConnection b) : base(a, b){

		}
		public override Reply Process(RequestMessage a, ProviderParameters b){
			// The cast throws InvalidCastException when the base result is not a ResponseData.
			ResponseData c = (ResponseData)(object)base.Process(a, b);
			Reply e = new WrappedReply(c);
			return e;
		}
	}
}
