/*
 * Implements IProvider by passing each parameter lookup and each parameter-name request to one
 * PayPalRequestBuilder that the instance keeps.
 */
namespace App.Web
{	internal class ForwardingProvider : IProvider
	{
		private PayPalRequestBuilder requestBuilder = new PayPalRequestBuilder();
		public override string ResolveParameter(string name, RequestInfo request)
		{
			string result = requestBuilder.ResolveParameter(name, request);
			return result;
		}
		public override ItemList<string> GetParameterNames()
		{
			ItemList<string> result = requestBuilder.GetParameterNames();
			return result;
		}
	}
}
