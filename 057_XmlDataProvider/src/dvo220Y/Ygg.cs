/*
 * Throws JQQ when Jve.Nj holds for the pagetoken input; otherwise the token goes to vv on the
 * context's PAGEPROVIDER entry, cast to ntt.
 */
namespace dvo220Y {
	internal class Ygg : JZZ {
		public string Cq() {
			string description = "";

			return description;
		}
		public void CC(goQ c) {
			string pageToken = c.av("pagetoken");
			ntt provider;
			bool flag = !Jve.Nj(pageToken);

			if(!flag) {
				throw new JQQ("PageToken input is required when calling PushPageToken");
			}

			provider = (ntt) c.aD("PAGEPROVIDER");
			provider.vv(pageToken);
		}
	}
}
