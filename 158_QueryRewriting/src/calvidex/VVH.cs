/*
 * Runs an LDAP search: it maps the request's scope, column format and encoding lists, limits and
 * filter onto a fresh iiF, logs the settings, then executes through M(). When g is set after the
 * search, referrals in dgx are taken from the end one at a time, and the same filter is rerun
 * against each referral's DN and attributes. H(), R() and w() then finish the request, with V set
 * only for result code zero.
 */
using System;

namespace calvidex {
  internal class VVH : VVa, RS {
    
    internal aFB c = new aFB();

    /* LDAP SEARCH REQUEST */
    
    public string jC() {
      string result = "";
      return result;
    }

    public void jG(aGu request) {
      this.J = request;
      F = new iiF(this);
      K = "search";
      u(K);
      L();
      bool check = BV.Ag(request.rr("dn"));
      if (!check) {
        F.L(request.rr("dn"));
      }

      check = BV.Ag(request.hD().KO("DN"));
      if (!check) {
        request.fy("dn", "");
      }
      
      // The scope is compared in lowercase, so "SingleLevel" maps to 1 and "WholeSubtree" to 2.
      // Any other value, including the fallback BASEOBJECT, maps to 0.
      string scope = BV.Wk(request.rr("scope").ToLower(), "BASEOBJECT");
      check = !scope.Equals("singlelevel");
      if (!check) {
        F.Sb(1);
      }
      else {
        check = !scope.Equals("wholesubtree");
        if (!check) {
          F.Sb(2);
        }
        else {
          F.Sb(0);
        }
      }

      // The paired lists must have equal counts: index i of pushDataFormatCol, lower-cased, is
      // keyed to index i of pushDataFormat. Counts of 3 and 2 throw before any mapping is built.
      check = request.rP("pushDataFormat") > 0;
      if (check) {
        check = request.rP("pushDataFormat") == request.rP("pushDataFormatCol");
        if (!check) {
          throw VVJ.Q("LDAP Search Entries Exception", "pushDataFormat and pushDataFormatCol must be the same length.", new object[0]);
        }
        base.c = new aFl();
        for (int index = 0; index < request.rP("pushDataFormat"); index++) {
          base.c.u(request.fI("pushDataFormatCol", index).ToLower(), request.fI("pushDataFormat", index));
        }
      }
      
      check = request.rP("encodingType") > 0;
      if (check) {
        check = request.rP("encodingType") == request.rP("encodingCol");
        if (!check) {
          throw VVJ.Q("LDAP Search Entries Exception", "encodingType and encodingCol must be the same length.", new object[0]);
        }
        G = new aFl();
        for (int index = 0; index < request.rP("encodingType"); index++) {
          G.u(request.fI("encodingCol", index).ToLower(), request.fI("encodingType", index));
        }
      }

      // timeLimit and sizeLimit fall back to 0 and pagesize falls back to 250 through BV.Z; the
      // filter falls back to objectClass=*.
      int timeLimit = BV.Z(request.rr("timeLimit"), 0);
      int pageSize = BV.Z(request.rr("pagesize"), 250);
      dgm = BV.Z(request.rr("sizeLimit"), 0);
      string sortAttributes = BV.Wk(request.rr("sortAttributes"), "");
      string filter = BV.Wk(request.rr("filter"), "objectClass=*");

      F.SX(sortAttributes);
      F.ST(timeLimit);
      F.d(pageSize);
      F.SS(BV.WD(request.rr("returnValues"), true));
      
      u("LDAP Search: LimitAttributes: ", 3, true, false, true);
      
      // Each limit attribute is added to the search and appended, tab-separated, to one log line
      // that the empty entry after the loop closes.
      for (int index = 0; index < request.rP("limitAttributes"); index++) {
        F.S(request.fI("limitAttributes", index));
        u(request.fI("limitAttributes", index) + "\t", 3, false, false, false);
      }
      u("", 3, true, false, false);

      u("LDAP Search: Filter=\'" + filter + "\' Sort=\'" + sortAttributes + "\' PageSize=\'" + pageSize +
        "\' SearchSize=\'" + dgm + "\' TimeLimit=\'" + timeLimit + "\'", 3, true, false, true);

      F.Sv(filter);
      
      M();

      check = !g;
      if (!check) {
        E = true;
        // The count is re-read on each pass, and the loop stops once dgx.Vr() returns 0.
        while (dgx.Vr() > 0) {
          VVO referral = dgx.eU(dgx.Vr() - 1);
          referral.H();

          F.L(referral.dgy);
          F.S();
          F.S(referral.u());
          F.Sv(filter);
        }
      }
      
      H();
      R();
      check = (F.k() == 0);
      if (check) {
        this.V = true;
      }
      w();
    }

  }

}
