/*
 * Deletes one MailChimp resource. YG requires resource, builds the URL from UkU.V with the
 * datacenter, resource and id, sends a DELETE with no body through H and passes the reply to M.
 */
using System;

namespace dorvaTor {

  internal class Uke : UkU, FS {
    public string Ra() {
			Ull sb = new Ull();

			sb.SU("<rsb:info desc='Deletes data from a MailChimp organization.'>");
			sb.SU(UkU.I);
			sb.SU(UkU.W);
			sb.SU("</rsb:info>");

			string ret = sb.ToString();
			return ret;
    }

    public void YG(Ugx item) {
      string resource = item.oD("resource");
      if (Uni.MB(resource)) {
        throw new UgQ("MailChimpException", "No resource specified");
      }

      string dc = item.oD("datacenter");
      string id = item.oD("id");

      string url = UkU.V.Replace("{dc}", dc) + "/" + resource + "/" + id;

      M(H(item, url, null, "DELETE"), item);
    }
  }
}
