/*
 * Builds a schema from L, tags it with the requested table as entityset, and hands both back to
 * the request.
 */
using System;
using evdefen.util;

namespace pelnoFen {
  class scJ : scq, iU {
    public string rg() {
      String result = "";
      return result;
    }
    public void vd(sUx req) {
			T(req);
			scx schema = scx.V(L);
			S(schema);
			this.q.SetAttr("entityset", V(req.fv("table")));
			((sUG)req).Yd(schema.fk(), this.q);
    }
  }
}
