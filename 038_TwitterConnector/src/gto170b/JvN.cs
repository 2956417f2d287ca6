/*
 * Searches user accounts with a GET on users/search.json, 20 results per page, and records the
 * next page number for each returned row. SearchUsers takes the page from nextpagetoken, or else
 * the page input, and computes nextPage before sending. It parses the reply with this object as
 * the row callback, so ll writes nextPage onto every row. Searches past page 50 send no request.
 */
using System;

using static exageraciones.Jwz;
using static arritmia.JtP;
using static ceno.JkN;
using static oposicion.Jx;

namespace gto170b {
  internal class JvN: JRt, Ry, Rd {
    /// <summary>
    /// SearchUsers overwrites nextPage from nextpagetoken before any row is parsed.
    /// </summary>
    private string nextPage = "1";

    public JvN() {
    }

    public void Ou(JJE input) {
      this.a = input;
      RC request = new RC(this.a.Im());
      try {
        SearchUsers(request);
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
      info.cq("<rsb:info desc='Searches user accounts with a given query. Returns up to 1000 results, 20 results per page.'>");
      info.cq(JRt.det);
      info.cq("<input name='searchterms' desc='The query to use when searching.' required='true' />");
      info.cq("<input name='page' desc='Specifies the page of results to retrieve. For instance, 3.' />");
      info.cq("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use page.' />");
      info.cq("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
      info.cq(JRt.deu);
      info.cq(JRt.f(""));
      info.cq("</rsb:info>");
      string result = info.ToString();
      return result;
    }

    public void ll(JJE input) {
      input.IE().KZ("nextpage", this.nextPage);
      input.Ig();
    }

    public void lv(bfb<Jtq> rows) {
    }

    private void SearchUsers(RC request) {
      o();
      string url = "https://api.twitter.com/1.1/users/search.json";
      this.nextPage = this.a.AH("nextpagetoken");
      // -1 marks that neither the token nor the page input set a page.
      int page = -1;
      string searchTerms = this.a.AH("searchterms");
      if(vR.hT(searchTerms)) {
        throw Jfa.d("User Search", "SearchTerms must be specified.");
      }
      JPR parameters = new JPR();
      if(!vR.hT(this.a.AH("searchterms"))) {
        parameters.y("q", this.a.AH("searchterms"));
      }
      if(!vR.hT(this.a.AH("include_entities"))) {
        parameters.y("include_entities", this.a.AH("include_entities"));
      }
      // The token wins over the page input; when both are given, only the token's value is sent.
      if(!vR.hT(this.nextPage)) {
        parameters.y("page", this.nextPage);
        page = vR.G(this.nextPage, page);
      }else if(!vR.hT(this.a.AH("page"))) {
        parameters.y("page", this.a.AH("page"));
        page = vR.G(this.a.AH("page"), page);
      }
      parameters.y("per_page", "20");
      // 50 pages × 20 = 1000 results, so a page above 50 sends nothing and yields no rows.
      // Otherwise page 3 gives next page 4, and token "7" gives 8; a non-numeric token makes
      // int.Parse throw, which Ou rethrows as vy.
      if(page <= 50) {
        if(vR.hT(this.nextPage)) {
          // Without a token, the next page follows the page input, or is 2 when none is given.
          this.nextPage = (page > 0 ? page + 1 : 2) + "";
        }else{
          this.nextPage = int.Parse(this.nextPage) + 1 + "";
        }
        L(request, "GET", url, parameters);
        this.G(request.r(), "/json", this);
      }
    }
  }
}
