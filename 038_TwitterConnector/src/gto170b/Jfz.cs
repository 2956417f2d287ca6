/*
 * Looks up a user with a GET on users/lookup.json by user_id, screen_name or both, forwarding
 * include_entities when set, and passes the JSON reply to X. Ou wraps any failure in vy and, in a
 * finally block, calls request.t() whenever request.i() is false.
 */
using System;

using static exageraciones.Jwz;
using static arritmia.JtP;
using static ceno.JkN;
using static oposicion.Jx;

namespace gto170b {
  internal class Jfz: JRt, Ry {
    public void Ou(JJE input) {
      this.a = input;
      RC request = new RC(this.a.Im());
      try {
        LookupUser(request);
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
      info.cq("<rsb:info desc='Looks up information on a specified user id or screen name.'>");
      info.cq(JRt.det);
      info.cq("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
      info.cq("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
      info.cq("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
      info.cq(JRt.deu);
      info.cq(JRt.f(""));
      info.cq("</rsb:info>");
      string result = info.ToString();
      return result;
    }

    private void LookupUser(RC request) {
      o();
      string url = "https://api.twitter.com/1.1/users/lookup.json";
      string userId = this.a.AH("user_id");
      string screenName = this.a.AH("screen_name");
      // The request is refused before sending when both inputs are empty; this check applies in
      // every authentication mode, not only app-only.
      if(vR.hT(userId) && vR.hT(screenName)) {
        throw Jfa.d("User Lookup", "Either a screen name or user Id must be specified to call this operation with app-only authentication.");
      }
      JPR parameters = new JPR();
      // Each non-empty input becomes its own parameter, so both are sent when both are given.
      if(!vR.hT(this.a.AH("user_id"))) {
        parameters.y("user_id", this.a.AH("user_id"));
      }
      if(!vR.hT(this.a.AH("screen_name"))) {
        parameters.y("screen_name", this.a.AH("screen_name"));
      }
      // include_entities is forwarded as the text given and left out when empty.
      if(!vR.hT(this.a.AH("include_entities"))) {
        parameters.y("include_entities", this.a.AH("include_entities"));
      }
      L(request, "GET", url, parameters);
      X(request.r(), "/json");
    }
  }
}
