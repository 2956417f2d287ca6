/*
 * Checks a connection by sending a GET for the sys_id of a single sys_db_object record under the
 * configured base URL and reading the answer from /json/result.
 */
using MelmeTro;
using XMLSchema;
using RSBCommons40m;
using RSBCommons40i;

namespace bn200L {
	internal class KGJ : KFz , OU {
		public void NN(iTG a) {
			o(a);
			E.ck("jsonPath", "/json/result");
			E.ck("requesttype", "GET");
			E.ck("url", E.YW("BaseUrl") + "sys_db_object?sysparm_limit=1&sysparm_fields=sys_id");

			a.aZ(new KGw(), E);
		}

		public string ND() {
			string result = null;
			return result;
		}
	}
}
