/*
 * Reads MailChimp data with a GET. YG requires resource, appends id only when it is set, and adds
 * count, offset and fields as a query string before passing H's reply to M.
 */
using System;

namespace dorvaTor {
  internal class UkV : UkU, FS  {

    public string Ra() {
			Ull sb = new Ull();

			sb.SU("<rsb:info desc='Gets data from a MailChimp organization.'>");
			sb.SU(UkU.I);
			sb.SU(UkU.W);
			sb.SU("</rsb:info>");

			string ret = sb.ToString();
			return ret;
    }

    public void YG(Ugx item) {
      // optional prerequisite data
      string resource = item.oD("resource");

			if (Uni.MB(resource)) {
        throw new UgQ("MailChimpException", "No resource specified");
      }

      string dc = item.oD("datacenter");
      string id = item.oD("id");

      string url = UkU.V.Replace("{dc}", dc) + "/" + resource + (Uni.MB(id) ? "" : "/" + id);

      Ull sbParams = new Ull();

      if (!Uni.MB(item.oD("count"))) {
        sbParams.SU("count=" + item.oD("count"));
      }

      if (!Uni.MB(item.oD("offset"))) {
        // Each later parameter adds & only when something precedes it, so count 10 and fields id
        // give ?count=10&fields=id.
        if (sbParams.j() > 0) { sbParams.SU("&"); }
        sbParams.SU("offset=" + item.oD("offset"));
      }

      if (!Uni.MB(item.oD("fields"))) {
        if (sbParams.j() > 0) { sbParams.SU("&"); }
        sbParams.SU("fields=" + item.oD("fields"));
      }

      M(H(item, url + (sbParams.j() > 0 ? "?" + sbParams.ToString() : ""), null, "GET"), item);
    }
  }
}
