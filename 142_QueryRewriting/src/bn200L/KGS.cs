/*
 * Adds a catalogue item to the cart. It builds the add_to_cart URL from the Instance setting and
 * the lowercased ID input, then posts a JSON body holding the lowercased Quantity input. After the
 * post returns, it sets Success to "true" and emits the result row.
 */
using System;

using MelmeTro;
using XMLSchema;
using RSBCommons40m;
using RSBCommons40i;

namespace bn200L {
	internal class KGS : KFz , OU {
		public void NN(iTG a) {
			iOT url = new iOT();

			string instance = a.GH().YW("Instance");
			string itemId = a.vI("ID").ToLower();

			url.GH("").GH(instance).GH(".service-now.com/api/sn_sc/servicecatalog/items/").GH(itemId).GH("/add_to_cart");

			KMJ options = new KMa(a, true);
			options.a.Add("/json");

			KGw client = new KGw(a, options);
			Mb body = new Mb();
			body.n("/json/sysparm_quantity", a.vI("Quantity").ToLower(), Ky<KU>.q);

			client.t(body.ToString(), url.ToString());
			client.o("post");

			a.aP("Success", "true");
			a.Gc();
		}

		public string ND() {
			String result = null;
			return result;
		}
	}
}
