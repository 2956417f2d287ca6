/*
 * Adds a catalog item to the cart. The lower-cased ID goes into the add_to_cart URL, and the
 * lower-cased Quantity is POSTed at /json/sysparm_quantity. Success is then set to "true".
 */
using System;


using bn230O;


namespace bn230O
{
	internal class haC : hVn, tE
	{
		public void aV(CtZ context)
		{
			string baseUrl = context.nM().KB("InstanceUrl");
			string itemId = context.Sn("ID").ToLower();
			string url = baseUrl + "/api/sn_sc/servicecatalog/items/" + itemId + "/add_to_cart";

			hfk formatter = new hfo(context, true);
			formatter.s.Add("/json");
			han request = new han(context, formatter);

			Ba body = new Ba();
			body.w("/json/sysparm_quantity", context.Sn("Quantity").ToLower(), Bn<BP>.V);

			request.N(body.ToString(), url);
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
