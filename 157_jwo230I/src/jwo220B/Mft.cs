/*
 * Tests a connection. Ux appends "/dataSources" to the base URL from F, stores it in Q as "URL",
 * and runs MoY over the JSON "/data" path, mapping "/errors/error" into the field "@errors.error".
 * ql throws when a record carries a non-empty error field.
 */
using System;

using evdefen.util;
using evdefen.util.net;
using jwo220B.Mfu;


namespace jwo220B {
	internal class Mft : MYq, Vf, MN {

        public void Ux(JGI context) {
            WK(context);

			String URL = F();
            URL += "/dataSources";
			Q.YD("URL", URL);

			qCC<String> jsonPaths = new qCC<String>();
            jsonPaths.Add("/data");

			JhN repFieldMap = new JhN();
			repFieldMap.F("/errors/error", "@errors.error");   // json -> target field

			MoY rp = new MoY();
			try {
				rp.k(context, Q, this, jsonPaths, repFieldMap, 1);
			} catch(Exception ex) { throw MfS.y("", tx.LY(ex), ex); }
		}

        public void ql(JGI context) {
            JID record = context.Nx();
            bool noError = tx.hB(record.aN("@errors.error"));
            if (!noError)
                throw MfS.s("TestConnection" , record.aN("@errors.error") + ". " + record.aN("@errors.error"));
        }

		public String Dh() {
			String result = "";
			return result;
		}
	}
}
