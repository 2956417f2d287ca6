/*
 * Renders script output as HTML and implements several script keywords. SHL and SHM share one
 * calling pattern: qU starts the output, Jh runs for each item, qd ends it, and Ja handles errors.
 * Each step writes its pending buffer to the context's bof channel when one is present, then
 * starts a new buffer, so output goes out in pieces. SHw, SHA and SHv read their element's
 * attributes in the constructor, throw SrY on an unknown one, and evaluate the attributes against
 * the script context in qI. SHA overwrites an item's title and description only while it pushes
 * the item, while SHv runs a template in a child context and refuses a template already recorded
 * in Root.B.U.
 */
using System;
using System.IO;
using rsscript;
using rsscript.comm;      
using rsscript.protocol;
namespace rsscript.signature {
//
// Renders the items of a response as a jQuery Mobile page with a
// list of items and a detail page for each item.
//
internal sealed class SHL : SKM, SKw {
  //
  // Expand the transaction into channels for rendering.
  //

  public void qU(SiM ctxt) {
    // Variables used to control the generated HTML Page.
    string htmlTitle;
    //
    // Get the page title and support a format where
    // only the title is specified and the rss:items
    // are evaluated only by the script.
    if (Stg.S("ex_non_rss", ctxt.B)) {
      // When set, Jh skips every key whose parsed k.E equals "rss" on the detail pages, so only
      // the item's other values are listed.
      distinct = true;
    }
    // dsItem is taken from the context on the first call only; later calls reuse the cached item.
    if (dsItem == null) {
      dsItem = ctxt.o();
    }
    
    htmlTitle = "";
    // With entries in Root.B.U the current element comes from U.v(); otherwise the "_opname" value
    // of dsItem is looked up in ctxt.B.K. In the first branch htmlTitle stays empty unless
    // iCurrent.p supplies it.
    if (ctxt.B.U.x() > 0) {
      Srg ce = (Srg)ctxt.B.U.v();
      if (ce != null) {
        iCurrent = ce.u();
      }
    }else{
      htmlTitle = dsItem.Jr("_opname", false);
      if (htmlTitle != null) {
        iCurrent = (Sig)ctxt.B.K.o(htmlTitle);
      }
    }
    // A non-empty p on the resolved element overrides the _opname text, so the page title prefers
    // the element's own value.
    if (iCurrent != null && !Stg.l(iCurrent.p)) {
      htmlTitle = iCurrent.p;
    }
    
    // The document head from B and the opening of the list page are gathered in ht and go out
    // together in the indexWait call below.
    ht.Nt(B(htmlTitle));
    //
    // By default this embeds a dynamically generated channel for the
    // results.
    ht.Nt  ("<div data-role=\"page\" id=\"items\">\n  <div data-role=\"header\">\n");
    ht.Nt  ("    <h1>").Nt(Stg.w(htmlTitle)).Nt("</h1>\n");
    ht.Nt  ("  </div>\n  <div data-role=\"content\">\n    <ul data-role=\"listview\" data-filter=\"true\">\n");
    indexWait(ctxt);
  }
  //
  // Called to write out an item
  //
  public void Jh(SiM ctxt, SPr itemPara) {
    string idStr = "item";
    
    //
    // Create the hyper-referenced page.
    //
    string target, title, infoHref;
    String shortDesc;
    // item_xx starts at 1, so the first item gets id "item1" and the second "item2"; this id ties
    // the list entry's "#item1" link to its detail page div.
    target = idStr + item_xx;
    item_xx += 1;
    // A missing or empty rss:title falls back to "Untitled item1" for the first item; title values
    // are passed through Stg.w because tags is true.
    title = nonNull(itemPara.Jt("rss:title", true), "Untitled " + target ,true); 
    ht.Nt("      <li>\n");

    // An rsb:infourl value adds an extra heading that links outside the page with rel="external".
    infoHref = nonNull(itemPara.Jt("rsb:infourl", true));
    if( !Stg.l(infoHref)){
      ht.Nt("        <h3 class=\"ui-li-heading\"><a href=\"" + infoHref + "\" rel=\"external\">" + title + "");
    }
    // Every list entry links to the in-page anchor of its own detail page.
    ht.Nt("        <h3 class=\"ui-li-heading\"><a href=\"#"+ target +"\">" + title + "");
    shortDesc = nonNull(itemPara.Jt("phone:shortdesc", true));
    if(!Stg.l(shortDesc)) {
      ht.Nt("        <p class=\"ui-li-desc\">" + shortDesc + "</p>\n");
    }
    ht.Nt("      </li>\n");

    // The list entry is flushed here; the detail page is built in the page buffer and only written
    // when qd runs.
    indexWait(ctxt);
    // Generate and add item detail page
    page.Nt("<div data-role=\"page\" id=\"" + target + "\">\n");
    page.Nt("  <div data-role=\"header\">\n");
    page.Nt("    <h1>" + title + "</h1>\n");
    page.Nt("  </div>\n  <div data-role=\"content\">\n");
    // Keys are sorted when there are any, so detail fields come out in sorted order rather than
    // insertion order.
    SbO keys = itemPara.JW(null, false);
    if (keys.w() > 0) {
      keys.Sort();
    }
    //
    // Not all elements are made primary.
    Suv priMary = new Suv();
    // Keys that Stg.XE cannot parse are skipped. Example: keys rss:description, rss:title and
    // x:link put the first two straight into page and x:link into priMary, which is appended after
    // them.
    for (int n = 0 ; n < keys.w() ; n++) {
      String v = (String) keys.E(n);
      Stw k = Stg.XE(v); 
      if( k == null || 
          (k.E != null && k.E.Equals("rss") 
           && distinct)){
        continue;
      }
      Suv high = priMary;
      //
      // Place description and titles above the 
      // other elements.
      if(k.f.Equals("rss:title") ||
         k.f.Equals("rss:description")){
        high = page;
      }
      high.Nt("<h4>" + k.f + "</h4>\n");
      // The description is not passed through Stg.w (tags false) so its markup is kept; all other
      // values are. Several values are joined with "<br/>".
      String val = nonNull(itemPara.Jt(v, true), !k.f.Equals("rss:description"));
      //
      // Values that begin with a URL are written as links.
      if(val.ToLower().StartsWith("http://") || val.ToLower().StartsWith("https://")){
        high.Nt("<a href=\"" + val + "\" rel=\"external\">" + val + "</a>");
      }else{
        high.Nt("" + val + "\n");
      } 
    }
    // Secondary fields follow the title and description collected directly in page.
    page.Nt(priMary);
    page.Nt("  </div>\n</div>\n");
  }

  //
  // Terminage of the transacition.
  public void qd(SiM ctxt) {
    // Closes the list; error blocks collected by Ja in extras appear below it inside the list
    // page.
    ht.Nt("    </ul>\n  </div>\n");
    if (extras.w() > 0) {
      ht.Nt(extras);
    }

    // The accumulated detail pages follow the main page div as separate data-role pages, then o()
    // closes body and html.
    ht.Nt("</div>\n");
    //
    // Append the item detail pages
    ht.Nt(page);
    // Add any template trailers
    ht.Nt(o());
    indexWait(ctxt);
  }


  //
  // Allow the template to show the error
  public void Ja(SiM cScriptCxt, Srj sError) {
    // The error is buffered in extras rather than written at once, so it is only shown when qd
    // writes the page end.
    extras.Nt("<div data-role=\"content\" data-theme=\"e\">\n");
    extras.Nt("<h3>Error Code</h3>\n");
    extras.Nt("<p>" + Stg.w(sError.P()) + "</p>\n");
    extras.Nt("<h3>Error Description</h3>\n");
    // A null description is written as an empty paragraph.
    string excep = sError.S();
    if (excep == null) {
      excep = "";
    }
    extras.Nt("<p>" + Stg.w(excep) + "</p>\n");
    extras.Nt("</div>\n");
  }

//
// The page header of the template.
//
  public static string B(string htmlTitle) {
    // B opens the document up to body and o() closes it; the two are meant to wrap everything SHL
    // writes.
    Suv ht = new Suv();
    ht.Nt("<!DOCTYPE html>\n<html>\n  <head>\n");
    ht.Nt("    <title>" + Stg.w(htmlTitle) + "</title>\n");
    ht.Nt("    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />\n" +
               "    <link rel=\"stylesheet\" href=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.css\" />\n" +
               "    <script src=\"http://code.jquery.com/jquery-1.4.4.min.js\"></script>\n");
    // The mobileinit handler must be bound before the jQuery Mobile script loads, because that
    // event fires during loading; it turns off Ajax form submission.
    ht.Nt("    <script language=javascript>\n" +
          "      $(document).bind(\"mobileinit\",function(){$.mobile.ajaxFormsEnabled=false;});\n" +
          "    </script>\n");
    ht.Nt	("    <script src=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.js\"></script>\n" +
                   "  </head>\n<body>\n");
    return ht.ToString();
  }

  public static string o() {
      string page = "</body>\n</html>";
      return page;
  }

  //
  // A form field with a label, an input, a text area or a choice list.
  public static string o(string fieldCap, string fieldname, string fieldType, string fieldvalue,
                    string note, SbO choice) {
    // Null type, value and note become empty strings so the comparisons and Stg.w calls below work
    // on them.
    if (fieldType == null) {
        fieldType = "";
    }
    if(fieldvalue == null){
      fieldvalue = "";
    }
    
    if(note == null){
      note = "";
    }
    Suv ht = new Suv();
    ht.Nt("    <div data-role=\"fieldcontain\">\n");
    ht.Nt("      <label for=\"" + Stg.w(fieldname) + "\">" + Stg.w(fieldCap) + ":</label>\n");
    // A non-empty choice list always wins over fieldType. The select uses fieldCap as name and
    // fieldname as id; an option is marked selected when it equals fieldvalue, e.g. value "b" with
    // choices a, b, c selects b.
    if( choice != null && choice.w() > 0 ){
      ht.Nt	  ("    <select name=\"" + Stg.w(fieldCap) + "\" id=\"" + Stg.w(fieldname) + "\">\n");
      for( int n = 0 ; n < choice.w() ; n++ ){
        
	  ht.Nt ("      <option value=\"" + Stg.w((String)choice.n(n)) + "\"");
   	  if ( fieldvalue.Equals(choice.n(n)) ) {
	    ht.Nt	(" selected=\"true\"");
	  }
	  ht.Nt(">" + Stg.w((String)choice.n(n))+ "</option>\n");

      }
      ht.Nt("    </select>\n");
    }else{
      // A caption containing "password" in any case forces a password input, e.g. "User Password"
      // overrides a fieldType of "text".
      if (fieldCap.ToLower().IndexOf("password") >= 0) {
        fieldType = "password";
      }
      // "multiline" and "multi-line" in any case both produce a textarea; every other type becomes
      // an input element with that type.
      if( fieldType.ToLower().Equals("multiline") ||
          fieldType.ToLower().Equals("multi-line")) {
        ht.Nt("      <textarea cols=\"40\" rows=\"8\" name=\"").Nt(Stg.w(fieldCap));
        ht.Nt("\" id=\"" + Stg.w(fieldname) + "\">");
        ht.Nt(Stg.w(fieldvalue));
        ht.Nt("</textarea>\n");
      }else{
        ht.Nt("<input type=\"" + Stg.w(fieldType));
        ht.Nt("\" name=\"" + Stg.w(fieldCap));
        ht.Nt("\" id=\"" + Stg.w(fieldname));
        ht.Nt("\" value=\"" + Stg.w(fieldvalue) + "\" />\n");
      }
    }
    ht.Nt("<p>" + Stg.w(note) + "</p>\n");
    ht.Nt("    </div>\n");
    return ht.ToString();
  }

  //
  // Called to write a segment to the output channel.
  private void indexWait(SiM ctxt) {
    //
    // Write only if the channel is available.
    try {
      // The buffer is converted by SFF.w and passed to ctxt.bof only when bof is set; ht is then
      // replaced, so text is dropped when no channel exists.
      byte[] tbac = SFF.w(ht.ToString());
      if(ctxt.bof != null) {
        ctxt.bof.qW(tbac);
        ctxt.bof.qh();
      }
      ht = new Suv();
    }catch(System.Exception e) {
      // Any failure while writing is rethrown as Srj with the text from SFD.o(e) appended.
      throw new Srj("rsb:iphone_repsonse","Unable to write Phone HTML to the response." +
		    "The write failed because of the following error." + SFD.o(e));
    }
  }

  //
  // Create a non-null string from an SbO with HTML tags encoded.
  private static String nonNull(SbO val) {
    string v = nonNull(val, "", true);
    return v;
  }


  //
  // Create a non null string from an SbO with optional
  // HTML encoding
  private static String nonNull(SbO val, bool tags) {
    string v = nonNull(val, "", tags);
    return v;
  }

  //
  // Create a non null string from the String part of an SbO array
  // with an optional default and HTML encoding
  private static String nonNull(SbO val, String dft, bool tags){
    // val null or with no values returns dft; one value returns it alone; several are appended to
    // dft joined by "<br/>". With dft "" and values a, b the result is "a<br/>b". Only the values
    // are passed through Stg.w, never dft.
    string ret = dft;
    if (val != null) {
      if (val.w() == 1) {
        ret = (tags) ? Stg.w((String)val.E(0)) : (String)val.E(0);
      }else{
        for (int n = 0 ; n < val.w() ; n++) {
          if (n != 0) {
            ret += "<br/>";
          }
          ret += (tags) ? Stg.w((String)val.E(n)) : (String)val.E(n);
        }
      }
    }
    return ret;
  }

  /// <summary>
  /// ht holds main page text not yet flushed, page the detail pages until qd, extras the error
  /// blocks from Ja.
  /// </summary>
  Suv ht = new Suv();
  Suv page = new Suv();
  Suv extras = new Suv();
  SPr dsItem = null;
  Sig iCurrent = null;
  int item_xx = 1;
  bool distinct = false;

}

//
// The deprecated rsb:pipe keyword.
internal sealed class SHg : SrX, Srr, SKw {
  //
  //
  public SHg(SFv cEle) {
    // Building an rsb:pipe element throws SrY, so such a script fails as soon as the element is
    // constructed; qI throws Srj if reached.
    throw new SrY("deprecated", "The rsb:pipe keyword has been deprecated. Please change the script to use rsb:call.", this.q);
  }

  public override void qI(SiM c) {
    throw new Srj("deprecated", "The rsb:pipe keyword has been deprecated. Please change the script to use rsb:call.");
  }
}


//
// An item that forwards every call to the current item of a script context.
internal sealed class SHn : SPr {
  private SiM ext;

  public SHn(SiM setScope) {
    this.ext = setScope;
  }

  //
  //
  public override void hp(string t, string v) {
    // ext.v() is called anew on every call, so each call reaches whatever item it returns at that
    // moment rather than one fixed at construction.
    SPr scope = ext.v();
    scope.hp(t, v);
    return;
  }

  public override void Na(SPr find) {
    SPr scope = ext.v();
    scope.Na(find);
    return;
  }

  public override void Jy(string p, string v) {
    SPr scope = ext.v();
    scope.Jy(p, v);
  }

  public override void Nq(string t) {
    SPr scope = ext.v();
    scope.Nq(t);
  }

  public override void qO() {
    SPr scope = ext.v();
    scope.qO();
  }

  public override SPr Js(String t0, bool bRef) {
    SPr scope = ext.v();
    SPr res = scope.Js(t0,bRef);
    return res;
  }

  public override void JI(SPr val, bool bRef) {
    SPr scope = ext.v();
    scope.JI(val, bRef);
  }

  //
  // Dynamic data method. 
  public override string JV(string name, bool pubDef) {
    SPr scope = ext.v();
    string val = scope.JV(name, pubDef);
    return val;
  }

  public override string pt(String name, bool pubDef, int auxIndex) {
    SPr scope = ext.v();
    string val = scope.pt(name, pubDef, auxIndex);
    return val;
  }

  public override int Jf(string q, bool OnlyMine) {
    SPr scope = ext.v();
    int val = scope.Jf(q, OnlyMine);
    return val;
  }

  public override SbO Jt(string q, bool OnlyMine) {
    SPr scope = ext.v();
    SbO sea = scope.Jt(q, OnlyMine);
    return sea;
  }

  public override string Jr(string q, bool OnlyMe) {
    SPr scope = ext.v();
    string str = scope.Jr(q, OnlyMe);
    return str;
  }

  public override SbO qk() {
    SPr scope = ext.v();
    SbO keys = scope.qk();
    return keys;
  }

  public override String Ne(string t) {
    SPr scope = ext.v();
    string name = scope.Ne(t);
    return name;
  }

  public override SuK qg() {
    SPr scope = ext.v();
    SuK deep = scope.qg();
    return deep;
  }

  public override SbO JW(string t, bool OnlyMine) {
    SPr scope = ext.v();
    SbO keys = scope.JW(t, OnlyMine);
    return keys;
  }

  //
  // Dynamic data method. Various type of put overloads
  public override void hX(String name, String textval) {
    SPr scope = ext.v();
    scope.hX(name, textval);
  }

  public override bool Jm(string t, string s) {
    SPr scope = ext.v();
    bool match = scope.Jm(t, s);
    return match;
  }

  public override void JZ(String name, String textval) {
    SPr scope = ext.v();
    scope.JZ(name, textval);
  }

  public override void hb(String name, String textval) {
    SPr scope = ext.v();
    scope.hb(name, textval);
  }

  public override void hb(String name, SbO val) {
    SPr scope = ext.v();
    scope.hb(name, val);
  }

  public override void NN(SbO cXY) {
    SPr scope = ext.v();
    scope.NN(cXY);
  }

}



//
// The rsb:print keyword.
internal sealed class SHw : Srr {
  //
  // Private storage objects
  private SPw sd;
  private SFv bP;
  private Suv data = new Suv();
  //
  internal bool bDoLiteral = false;
  internal bool bFeedData = false;

  //
  //
  public SHw(SFv cEle) {
    bP = cEle;
    // data starts with bP.chm; addData can append more text before evaluation.
    data.Nt(bP.chm);
    
    //
    Sue ec = bP.X.B();
    // printtofeed and literal take effect only when their value is "true" in any case; any other
    // attribute name throws SrY.
    while (ec.qf()) {
      SFA ent = (SFA)ec.qV();
      string name = ent.K();
      string val = ent.E();
      if (Sun.R(name, "printtofeed") && 
          val.ToLower().Equals("true")) {
        bFeedData = true;
      }else if( Sun.R(name, "literal") && 
                val.ToLower().Equals("true")) {
        bDoLiteral = true;
      }else{
        throw new SrY("rsb:print","Unknown attribute \"" + name + "\".", bP);
      }
    }
  }

  //
  // Called sometimes to add more data to expand.
  internal void addData(string more) {
    data.Nt(more);
  }

  //
  // Render the data out to the process.
  public void qI(SiM c) {
    c.R();
    c.id(bP.cho);

    try {
      // SMv.b decides whether B converts the text with SFF.v or SFF.w.
      byte[] enc = B(c, SMv.b);
	Srb dOut = c.C();
      // The bytes go to the output from c.C() when present, and are also copied to c.bof when
      // printtofeed was set.
      if( dOut != null ){
        dOut.qW(enc);
      }
      if(bFeedData){
        if(c.bof != null){
	  c.bof.qW(enc);
        }
      }
    }catch(System.Exception e){
      // Any failure is rethrown as SrY tied to this element.
      throw new SrY("rsb:print",SFD.o(e), bP);
    }
  }

  //
  // Evaluation method
  internal byte[] B(SiM c, Boolean bHeader) { 
    byte[] ret = null;
    if( bHeader){
      ret = SFF.v(H(c));
    }else{
      ret = SFF.w(H(c));
    }
    return ret;
  }

  internal string H(SiM c) {
    string data = "";
    // Literal mode returns data unchanged without evaluation.
    if (bDoLiteral) {
      data = this.data.ToString();
    } else {
      // sd is built once on the first evaluation and reused, so text added by addData after that
      // is not seen by later evaluations.
      if (sd == null) {
  	  sd = new SPw(this.data.ToString(), bP, false);
      }
      data = sd.H(c);
    }
    return data;
  }
}

//
// Writes the header, the items and the footer of a mask to the response.
internal sealed class SHM : SKM, SKw {
  SKb maskOut = null;
  Suv outBuffer = new Suv();

  public SHM(SKb channels) {
    this.maskOut = channels;
  }

  
  //
  // Encapsulate an item of data into a mask
  public void Jh(SiM c, SPr cItem) {
    // Each item is wrapped in a new SiY before maskOut.qO formats it; a null or empty result
    // writes nothing for that item.
    SiY sQCtxt = new SiY(cItem);
    sQCtxt.o(false);
    string valOut = maskOut.qO(sQCtxt);
    if (!(valOut == null || valOut.Equals(""))) {
      outBuffer.Nt(valOut);
      wait(c);
    }
  }

  //
  // tabular support for masks that need them
  public void qd(SiM c) {
    // maskOut.af() supplies the closing text; an empty result writes nothing.
    string bck = maskOut.af();
    if( !(bck == null || bck.Equals(""))){
      outBuffer.Nt(bck); 
      wait(c);
    }
  }

  /// <summary>
  /// Flushes outBuffer to c.bof in the same way SHL.indexWait does, replacing the buffer even when
  /// bof is null.
  /// </summary>
  void wait(SiM c) {
    //
    // Write only if the channel is available.
    try {
      byte[] tbac = SFF.w(outBuffer.ToString());
      if(c.bof != null) {
        c.bof.qW(tbac);
        c.bof.qh();
      }
      outBuffer = new Suv();
    }catch(System.Exception e) {
      throw new Srj("rsb:repsonse","Unable to write to the response." +
		    "The write failed because of the following error." + SFD.o(e));
    }
  }

  //
  // Errors are passed on.
  public void Ja(SiM c, Srj e) {
    // Errors are rethrown unchanged instead of being rendered into the mask output.
    throw e;
  }

  //
  //
  public void qU(SiM c) {
    // get initial data
    string htmlHeader = maskOut.Jb(new SiY(c.G()),null);
    // The header comes from maskOut.Jb over a SiY built from c.G(); empty headers are skipped.
    if (!(htmlHeader == null || htmlHeader.Equals(""))) {
      outBuffer.Nt(htmlHeader);
      wait(c);
    }
  }


}

//
// The rsb:push keyword. Pushes an item to the output, optionally
// setting its title and description.
internal sealed class SHA : Srr {
  //
  //
  private SPw anExtItem;
  private SPr insertItem;
  private SPw anExtEnc;
  private SFv WSW;

  //
  private SPw titleText;
  private SPw descText;
  private SPw metaText;

  //
  public SHA(SFv c) {
    //
    WSW = c;
    //
    Sue e = WSW.X.B();
    // item and title must match via Sun.R; desc, meta and encod are case-insensitive prefixes, so
    // "desc" and "description" both set descText.
    while (e.qf()) {
      SFA l = (SFA)e.qV();
      string q = l.K();
      string x = l.E();
      if (Sun.R(q, "item") ) {
        anExtItem = new SPw(x, WSW);
      }else if (Sun.R(q, "title") ) {
        titleText = new SPw(x, WSW);
      }else if (q.ToLower().StartsWith("desc") ) {
        descText = new SPw(x, WSW);
      }else if (q.ToLower().StartsWith("meta") ) {
        metaText = new SPw(x, WSW);
      }else if(q.ToLower().StartsWith("encod")){
        anExtEnc = new SPw(x, WSW);
      }else{
        throw new SrY("rsb:push","Unknown attribute " + q + ".", WSW);
      }
    }
  }


  public void qI(SiM cScriptCxt) {
    cScriptCxt.R();
    cScriptCxt.id(WSW.cho);
    //
    string enc = null;
    string t = null;
    string d = null;
    SbO titleOld = null;
    SbO itemOld = null;
    //
    // Check For special encoding options
    if( anExtEnc != null){
      string evl = anExtEnc.H(cScriptCxt);
      // Only the value "evdefen" in any case turns on the flag set below; other values are
      // ignored.
      if(evl.ToLower().Equals("evdefen")){
        enc = "evdefen";
      }
    }
    //
    // The item to push.
    if( anExtItem != null){
      // A named item must exist in the context, otherwise SrY is thrown; without the attribute the
      // item comes from cScriptCxt.n().
      insertItem = cScriptCxt.Q(anExtItem.H(cScriptCxt));
      if( insertItem == null){
        throw new SrY("rsb:push", "No such item " + anExtItem.H(cScriptCxt), WSW);
      }
    }else{
      insertItem = cScriptCxt.n();
    }


    if (titleText != null) {
      t = titleText.H(cScriptCxt);
    }

    // Without a desc attribute the child elements are run with output redirected to fData, and
    // their output becomes the description. The previous output is restored in finally and also
    // receives the captured bytes.
    if (descText == null) {
      Srb sInBuf = null;
      try{
        SuO fData = new SuO();
        sInBuf = cScriptCxt.wR();
        cScriptCxt.ib(fData);
        SbO sptl = WSW.v();
        Sue iang = sptl.B();
	while(iang.qf()) {
          SFv l = (SFv)iang.qV();
	  Srr u = (Srr)l.chr;
          if (u != null) {
            u.qI(cScriptCxt);
          }
	}
        //
        // stream the File contents here
        byte[] cont = fData.F();
        if(cont.Length > 0) {
          if(sInBuf != null){
            sInBuf.qW(cont);
          }
          d = SFF.G(cont);
	}
      }catch(System.IO.IOException) {
        throw new SrY("rsb:push","Unable to write to the template stream.", WSW);
      }finally{
        cScriptCxt.ib(sInBuf);
        // Empty captured text becomes null, so the item's description is left untouched.
        if (d != null && d.Equals("")) {
          d = null;
        }
      }
    }else{
      d = descText.H(cScriptCxt);
    }
    // The old values are saved before being overwritten. Example: title "Old" with attribute
    // title="New" is pushed as "New" and set back to "Old" in the finally block after iG.
    if (d != null) {
      itemOld = insertItem.Jt("rss:description",false);
      insertItem.hb("rss:description",d);
    }
    if (t != null) {
      titleOld = insertItem.Jt("rss:title",false);
      insertItem.hb("rss:title",t);
    }


    if (enc != null) {
      insertItem.hb("_evdefen_description","true");
    }
    // A meta item found by name is passed to ia before the push; z is called in finally only when
    // dup was set, keeping the two calls paired.
    SPr dup = null;
    if( metaText != null){
      dup = cScriptCxt.Q(metaText.H(cScriptCxt));
    }
    if( dup != null){
      cScriptCxt.ia(dup);
    }
    // Restoring in finally keeps the item unchanged even when iG throws.
    try{
      cScriptCxt.iG(insertItem);
    }finally{
      if (d != null) {
        insertItem.hb("rss:description", itemOld);
      }
      if (t != null) {
        insertItem.hb("rss:title", titleOld);
      }

      if( dup != null){
	cScriptCxt.z();
      }
    }
  }
}


//
// The rsb:render keyword. Runs a template with the given input items.
internal sealed class SHv : Srr, SrD, SKw {
  //
  private SFv module;
  private SPw inputText;
  private SPw outputText;
  private SPw templateText = null;
  private SPw toText = null;
  internal Sie finallyModule = null;
  private SbO modules = new SbO();
  private string nestedError = null;
  private Srj defErr = null;
  private SPr inputPara = new SPr("rsb:render input item");
  private string onErrMsg = null;
  /// <summary>
  /// Stg.F fills the two slots from the template attribute; only templateParts[0] is used, as the
  /// path for Stg.P.
  /// </summary>
  private string[] templateParts = new string[2];

  //
  public SHv(SFv cEle) {
    module = cEle;
    modules = new SbO();
    
    Sue e = cEle.X.B();
    while (e.qf()) {
      SFA l = (SFA)e.qV();
      string q = l.K();
      string x = l.E();
      // template is a prefix match; in/input, out/output, to and onerror are matched through
      // Sun.R, and anything else throws SrY.
      if (q.ToLower().StartsWith("template")) {
        templateText = new SPw(x, module);
      }else if(Sun.R(q, "in") || Sun.R(q, "input")){
	  inputText = new SPw(x, module);
      }else if(Sun.R(q, "out") || Sun.R(q, "output")){
	  outputText = new SPw(x, module);
      }else if(Sun.R(q,"to")){
	  toText = new SPw(x, module);
      }else if(Sun.R(q,"onerror")){
	  onErrMsg = x;
      }else{
        throw new SrY("rsb:render","Unknown keyword parameter " + q + ".", module);
      }
    }
    if (templateText == null) {
      throw new SrY("rsb:render","The parameter template must be specified.", module);
    }
    if(nestedError != null){
      // encountered an error that is now
      // reported
      throw new SrY("rsb:render", nestedError, module);
    }
  }

//
//
  public void qI(SiM Root) {
    Root.R();
    Root.id(module.cho);

    SiM cNewBUSch = Root;
    SiM childBlock = null;
    SuO hnd = null;
    // templateParts and inputPara are filled again on each run from the evaluated template
    // attribute.
    Stg.F(templateText.H(Root), inputPara, templateParts);
    //
    // Load the template.
    String id = (String)Root.S.v();
    // The template is resolved relative to the id from Root.S.v() and loaded by nVert.n() before
    // the recursion check.
    SPZ nVert = new SPZ(Stg.P(Root, id, templateParts[0]), id);
    nVert.n();
    //
    // A template that is already being rendered can not be rendered again.
    String tmpl = Stg.XK(Stg.o(nVert.E.E()));
    // Names are normalised with Stg.XK(Stg.o(...)) on both sides; a match with any recorded
    // template throws SrY before anything runs.
    for (int n = 0 ; n < Root.B.U.x() ; n++) {
      Srg bE = (Srg)Root.B.U.T(n);
      String oth = Stg.XK(Stg.o(bE.E()));
      if (oth.Equals(tmpl)) {
        throw new SrY("rsb:render", "Unable to render template because scripts circular references.", module);
      }
    }
    // The entry added here is paired with Root.B.U.E() in the finally block.
    Root.B.U.j(nVert.E);
    //
    // The output is buffered when it goes to an attribute or
    // when errors clear it.
    //
    if (!(toText == null && (onErrMsg == null || !Sun.R(onErrMsg, "clear")))) {
      hnd = new SuO();
      childBlock = Root.n(this, (Srb)null, (Srb)hnd);
    }else{
      childBlock = Root.n(this, (Srb)null, Root.wR());
    }
    //
    childBlock.B = Root.B;
    childBlock.bny = Root.bny;
    // The _input item gets inputPara first, then each name Stg.Nx returns from the lowercased in
    // attribute; an unknown name throws SrY.
    SPr rmItems = childBlock.T("_input");
    rmItems.Na(inputPara);
    if (inputText != null) {
      SbO items = Stg.Nx(this.inputText.H(Root).ToLower(), null);
      for (int n = 0 ; n < items.w() ; n++) {
        SPr put = Root.Q((String)items.E(n));
        if (put == null) {
          throw new SrY("rsb:render","Item " + (String)items.E(n) + " used as an input item does not exist.", module);
        }
        rmItems.Na(put);
      }
    }

    //
    // Inherit another modules output
    //
    if (outputText != null) {
      SbO items = Stg.Nx(this.outputText.H(Root).ToLower(), null);
      for (int n = 0 ; n < items.w() ; n++) {
        // Each named output item is registered in childBlock.bob under its e value.
        SPr further = Root.F((String)items.E(n));
        childBlock.bob.u(further.e, further);
      }
    }
    //
    // Execute the template.
    try {
      nVert.C(childBlock);
      // Buffered bytes are only written after the template ran without an exception, so with
      // onerror="clear" a failing run writes nothing; an empty buffer writes nothing either.
      if (hnd != null) {
        byte[] dOut = hnd.F();
        try {
          if (dOut != null && dOut.Length > 0) {
            if (this.toText == null) {
              Root.wR().qW(dOut);
            }else{
              // "res.body" stores the text as value body of item res from Root.T; a name with no
              // dot uses the item from Root.n().
              string addrRoom = this.toText.H(Root);
              int io = addrRoom.IndexOf('.');
              SPr cSc = null;
              if (io > 0) {
                cSc = Root.T(Sun.n(addrRoom, 0, io));
                addrRoom = Sun.E(addrRoom, io + 1);
              }else{
                cSc = Root.n();
              }
              cSc.hb(addrRoom, SFF.H(dOut));
            }
          }
        }catch (System.Exception ex) {
          throw new SrY("rsb:render", SFD.o(ex), module);
        }
      }
    }catch (SrZ) {
    }catch (Srj e) {
 
      // SrZ is swallowed silently just above; any other Srj goes to the catch handlers.
      hk(Root, e);
    }finally{
      // The finally module runs before a deferred error is thrown, so rsb:finally runs even when
      // no handler caught the error.
      Root.B.U.E();
      try{
        if (finallyModule != null) {
          finallyModule.qI(Root);
        }
      } finally {
        // defErr is cleared before throwing, so a later run starts without a stale error.
        if (defErr != null) {
          Srj er = defErr;
          defErr = null;
          throw er;
        }
      }
    }
  }

  /// <summary>
  /// Each catch handler receives the error through B and runs; the loop stops at the first handler
  /// whose T() is true.
  /// </summary>
  private void hk(SiM Root, Srj e) {
    bool didCatch = false;
    try {
      for (int n = 0 ; n < modules.w() ; n++) {
        SrL handler = (SrL)modules.E(n);
        //
        // try to set the value, allow a defered error if necessary.
        handler.B(e);
        handler.qI(Root);
        // The assignment inside the condition records whether this handler caught the error.
        if (didCatch = handler.T()) {
          break;
        }
      }
    } catch (Srj bEF) {
        defErr = bEF;
        didCatch = true;
    }
    //
    if (!didCatch) {
      // When no handler caught it, the original error is deferred and thrown from qI's finally
      // block; an error thrown by a handler replaces it.
      defErr = e;
    }
  }

  //
  public void qm(SFv cElementDef) {
    // rsb:catch children are kept in modules in order; only one rsb:finally is allowed, and any
    // other child is recorded in nestedError.
    if (cElementDef.chr is SrL) {
      module.F(cElementDef);
      modules.x(cElementDef.chr);
    }else if (cElementDef.chr is Sie) {
      if (finallyModule == null) {
        finallyModule = (Sie)cElementDef.chr;
      }else{
        throw new SrY("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", module);
      }
      module.F(cElementDef);
    }else{
      nestedError = "Only rsb:catch or rsb:finally may be used within rsb:render.";
    }
  }

  //
  //
  public void Jh(SiM s, SPr Data) {
  }
}

}
