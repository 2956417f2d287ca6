/*
 * Fetches the ids of accounts followed by the user named by user_id or screen_name from
 * friends/ids.json. With neither, it needs both token and secret_key. GetFriendIds builds the
 * count, user and cursor parameters, sets the mode to X, parses the JSON with this object as the
 * row callback and passes the request to this.C. In mode X, ll stores the comma-split ids in n and
 * the row's nextpage in O. In mode M it writes that saved nextpage and the row's id as user_id
 * onto the input and calls Ig.
 */
using System;

using static exageraciones.Jwz;
using static arritmia.JtP;
using static ceno.JkN;
using static oposicion.Jx;

namespace gto170b {
  internal partial class Jfw: JRt, Ry, Rd {
    /// <summary>
    /// A selects how ll reads rows, X (0) or M (1), and starts at X.
    /// </summary>
    private int A = X;
    private string O = null;
    /// <summary>
    /// n starts as a one-element array holding an empty string rather than null.
    /// </summary>
    private string[] n = new string[1] {
      ""
    };
    private static int X = 0;
    private static int M = 1;

    public Jfw() {
    }

    public void Ou(JJE input) {
      this.a = input;
      RC request = new RC(this.a.Im());
      try {
        GetFriendIds(request);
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
      info.cq("<rsb:info desc='Retrieves a list of people the authenticated user or specified id is following.'>");
      info.cq(JRt.det);
      info.cq("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
      info.cq("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
      info.cq("<input name='nextpagetoken' desc='Breaks the results into pages. This is recommended for users who are distinguishing many users. Provide a value of -1 to begin paging. Provide values as returned in the response body&apos;s next_cursor and previous_cursor attributes to page back and forth in the list.' />");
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
      if(A == X) {
        // Rows with an empty ids value keep the earlier n; O is replaced on every row, even by an
        // empty value.
        if(!vR.hT(input.IE().IT("ids"))) {
          this.n = vR.TO(input.IE().IT("ids"), ",");
        }
        O = input.IE().IT("nextpage");
      }else if(A == M) {
        input.KF("nextpage", O);
        input.KF("user_id", input.IE().IT("id"));
        input.Ig();
      }
    }

    public void lv(bfb<Jtq> rows) {
    }

    private void GetFriendIds(RC request) {
      o();
      string url = "https://api.twitter.com/1.1/friends/ids.json";
      // Because && binds tighter than ||, either user field alone passes, but with neither both
      // token and secret_key must be non-empty.
      bool valid = !vR.hT(this.a.AH("user_id")) || !vR.hT(this.a.AH("screen_name")) || !vR.hT(this.a.AH("token")) && !vR.hT(this.a.AH("secret_key"));
      if(!valid) {
        throw Jfa.d("User Following", "Either a screen name or user Id must be specified to call this operation with app-only authentication.");
      }
      JPR parameters = new JPR();
      // At most 5000 ids per page: a limit of 300 sends 300, while 0 or 9000 sends 5000.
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
      // Without a nextpagetoken, cursor -1 starts from the first page.
      if(!vR.hT(this.a.AH("nextpagetoken"))) {
        parameters.y("cursor", this.a.AH("nextpagetoken"));
      }else{
        parameters.y("cursor", "-1");
      }
      // A is set back to X before the reply is parsed, so each row is read as an id row.
      A = X;
      L(request, "GET", url, parameters);
      this.G(request.r(), "/json", this);
      this.C(request);
    }
  }
}
