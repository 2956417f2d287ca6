using dorvaTor;
using dorvaTor.Ma160Q;

namespace dorvaTor {
  internal class Ukg {

    public static string g(UPt oauth, Ugx item) {
      // required data
      oauth.f("2.0"); // set OAUTH version

      oauth.u("https://login.mailchimp.com/oauth2/authorize");
      oauth.r(item.oD("callbackurl")); // ... so the user can be directed
      oauth.I("code");

      // optional data
      string strState = item.oD("state");
      if (!Uni.MB(strState)) {
        oauth.iU().d("state", strState); // optional
      }
      string retStr = UPP.E(oauth, item, true);
			return retStr;
    }
  }
}
