/*
 * Fetches follower ids from followers/ids.json for the user given by user_id or screen_name. With
 * neither, it needs both token and secret_key. GetFollowerIds builds count, user and cursor
 * parameters, sets the mode to g, parses the JSON with this object as row callback, then passes
 * the request to k. In mode g, ll keeps the comma-split ids in T and the nextpage value in o. In
 * mode J it writes the kept nextpage and the row's id as user_id onto the input and calls Ig.
 */
using System;

using static exageraciones.Jwz;
using static arritmia.JtP;
using static ceno.JkN;
using static oposicion.Jx;

namespace gto170b {
  internal partial class Jfv: JRt, Ry, Rd {
    /// <summary>
    /// q holds the parse mode, g (0) or J (1), and starts at g.
    /// </summary>
    private int q = g;
    private string o = null;
    /// <summary>
    /// T starts as one empty string, so it is never null before any ids arrive.
    /// </summary>
    private string[] T = new string[1] {
      ""
    };
    private static int g = 0;
    private static int J = 1;

    public Jfv() {
    }

    public void Ou(JJE input) {
      this.a = input;
      RC request = new RC(this.a.Im());
      try {
        GetFollowerIds(request);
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
      info.cq("<rsb:info desc='Retrieves a list of followers of the authenticated user.'>");
      info.cq(JRt.det);
      info.cq("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
      info.cq("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
      info.cq("<input name='nextpagetoken' desc='Breaks the results into pages.' />");
      info.cq("<input name='maxuserlookup' desc='The maximum number of users to lookup. Each lookup operation is an extra request to Twitter and can get 100 users at a maximum per request.' default='100' />");
      info.cq("<input name='lookupusers' desc='Specifies whether or not to perform an additional request to lookup user information. Normally only Id&apos;s will be returned, but additional requests can be made to Twitter to retrieve user data.' default='false' />");
      info.cq("<input name='resultsreturned' desc='Number of results already returned - for use with maxuserlookup.' default='0' />");
      info.cq(JRt.deu);
      info.cq(JRt.f(""));
      info.cq("<output name='user_id' desc='Id of the user.' />");
      info.cq("</rsb:info>");
      string result = info.ToString();
      return result;
    }

    public void ll(JJE input) {
      if(q == g) {
        // An empty ids value leaves the previous T in place, while nextpage is overwritten on
        // every row.
        if(!vR.hT(input.IE().IT("ids"))) {
          this.T = vR.TO(input.IE().IT("ids"), ",");
        }
        o = input.IE().IT("nextpage");
      }else if(q == J) {
        input.KF("nextpage", o);
        input.KF("user_id", input.IE().IT("id"));
        input.Ig();
      }
    }

    public void lv(bfb<Jtq> rows) {
    }

    private void GetFollowerIds(RC request) {
      base.o();
      string url = "https://api.twitter.com/1.1/followers/ids.json";
      // && binds before ||, so the call is valid when user_id is set, or screen_name is set, or
      // both token and secret_key are set; a token alone, with no user, fails.
      bool valid = !vR.hT(this.a.AH("user_id")) || !vR.hT(this.a.AH("screen_name")) || !vR.hT(this.a.AH("token")) && !vR.hT(this.a.AH("secret_key"));
      if(!valid) {
        throw Jfa.d("User Followers", "Either a screen name or user Id must be specified to call this operation with app-only authentication.");
      }
      JPR parameters = new JPR();
      // count defaults to 5000. A limit from 1 to 4999 lowers it, e.g. 200 gives 200; 0, negative
      // or 5000 and up keep 5000.
      int count = 5000;
      if(!vR.hT(this.a.AH("limit"))) {
        int limit = vR.FL(this.a.AH("limit"));
        if(limit > 0 && limit < count) {
          count = limit;
        }
      }
      parameters.y("count", count + "");
      if(!vR.hT(this.a.AH("user_id"))) {
        parameters.y("user_id", this.a.AH("user_id"));
      }
      if(!vR.hT(this.a.AH("screen_name"))) {
        parameters.y("screen_name", this.a.AH("screen_name"));
      }
      // A nextpagetoken is sent as the cursor; without one, cursor -1 asks for the first page.
      if(!vR.hT(this.a.AH("nextpagetoken"))) {
        parameters.y("cursor", this.a.AH("nextpagetoken"));
      }else{
        parameters.y("cursor", "-1");
      }
      // The mode is reset before parsing so ll treats the rows as id rows.
      q = g;
      L(request, "GET", url, parameters);
      this.G(request.r(), "/json", this);
      k(request);
    }
  }
}
