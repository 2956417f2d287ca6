/*
 * Submits the current service catalog cart by POSTing an empty body to submit_order under
 * InstanceUrl, then sets Success to "true".
 */
using bn230O;


namespace bn230O
{
	internal class haP : hVn, tE
	{
		public void aV(CtZ context)
		{
			string baseUrl = context.nM().KB("InstanceUrl");
			string url = baseUrl + "/api/sn_sc/servicecatalog/cart/submit_order";

			hfk formatter = new hfo(context, true);
			formatter.s.Add("/json");
			han request = new han(context, formatter);

			request.N("", url);
			request.O("post");

			context.Mq("Success", "true");
			context.nl();
		}

		public string dt()
		{
			string result = null;
			return result;
		}
	}
}
