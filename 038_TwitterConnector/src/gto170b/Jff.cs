/*
 * Follows a user with a POST to friendships/create.json, identified by user_id or screen_name and
 * optionally with follow=true, and hands the JSON reply to X. Ou wraps any failure in vy and, in a
 * finally block, calls request.t() whenever request.i() is false.
 */
using System;

using static exageraciones.Jwz;
using static arritmia.JtP;
using static ceno.JkN;
using static oposicion.Jx;

namespace gto170b {
  internal class Jff: JRt, Ry {
    public void Ou(JJE input) {
      this.a = input;
      RC request = new RC(this.a.Im());
      try {
        FollowUser(request);
      }catch(System.Exception ex) {
        throw new vy(vR.dL(ex));
      }finally{
        if(!request.i()) {
          request.t();
        }
      }
    }

    public string sc() {
      Jih info = new Jih();
      info.cq("<rsb:info desc='Begin following the specified screen name or id.'>");
      info.cq(JRt.det);
      info.cq("<input name='user_id' desc='The ID of the user to return results for.' />");
      info.cq("<input name='screen_name' desc='The screen name of the user to return results for.' />");
      info.cq("<input name='follow' desc='The screen name of the user to return results for. Default false.' values='true,false' default='false' />");
      info.cq(JRt.deu);
      info.cq(JRt.f(""));
      info.cq("</rsb:info>");
      string result = info.ToString();
      return result;
    }

    private void FollowUser(RC request) {
      o();
      string userId = this.a.AH("user_id");
      string screenName = this.a.AH("screen_name");
      // At least one of user_id and screen_name must be non-empty; both are sent when both are
      // given.
      if(vR.hT(userId) && vR.hT(screenName)) {
        throw Jfa.d("User Follow", "The user_id or screen_name must be specified.");
      }
      string url = "https://api.twitter.com/1.1/friendships/create.json";
      JPR parameters = new JPR();
      if(!(userId == null || userId.Equals(""))) {
        parameters.y("user_id", userId);
      }
      if(!(screenName == null || screenName.Equals(""))) {
        parameters.y("screen_name", screenName);
      }
      string follow = this.a.AH("follow");
      // follow is sent only when it is exactly "true"; "false" or any other text leaves it out.
      if(follow.Equals("true")) {
        parameters.y("follow", follow);
      }
      L(request, "POST", url, parameters);
      X(request.r(), "/json");
    }
  }
}
