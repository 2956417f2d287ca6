/*
 * Holds four REST operations over XML documents. XmlStreamTableColumnsParser reads its options in
 * Exec and configures either an OX table reader in base.i (XMLFORMAT "XMLTABLE") or a VBJ reader
 * in dud. It then calls Lf once per URI, and gY adds extra columns to each output item before
 * pushing it. Exec and gY share state through fields: cx, executionRow, and the
 * plainoutput/erroroutput lists that pair failed URIs with messages. XmlPageState carries VBJ's
 * saved indexes between pages in the "statestore" object. XOpenOp opens a handle from a uri or
 * text, and XMLWriterOp maps a type name to a numeric code and passes names, values and namespaces
 * to VBs.p.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

using MelmeTro;

namespace EvdeFen.REST {
  /// <summary>
  /// Keeps per-run options in fields so that gY can read them; Exec must set cx and the options
  /// before any rows are handled.
  /// </summary>
  class XmlStreamTableColumnsParser: VuN, RSBOperation, WA {

    internal RSBContext cx;

    internal gEA<string> currencies;

    internal gEA<string> urls;

    public string Info() {
      string s = "";
      return s;
    }

    public void Exec(RSBContext context) {
      this.cx = context;

      // urls can be preset through n(uris). The "uri" inputs are read only when urls is null, and
      // GetUris depends on cx being set on the line above.
      if (urls == null) {
        urls = GetUris();
      }

      // When parsedata comes out false, only the first URI is handed to Lf. None of the option
      // setup, paging state or per-URI error collection below runs in that case.
      if (LA.LS(context.GetInput("parsedata"), true) == false) {
        Lf(context, urls.EN(0));
        return;
      }

      bool pagingcolumns = LA.LS(context.GetInput("pageidcolumns"), false);
      this.pusherrorsinresultset = LA.LS(context.GetInput("pusherrorsinresultset"), false);
      this.includeresourcecolumns = LA.LS(context.GetInput("includeresourcecolumns"), false);

      XmlPageState pageState = null;
      gJE stateStore = null;
      // Paging needs a "statestore" object in the context. Indexes saved by an earlier page come
      // back under "xmlsavedindexes" and are handed to the VBJ reader further down.
      if (pagingcolumns) {
        stateStore = (gJE)context.GetObject("statestore");
        pageState = (XmlPageState)stateStore.qY("xmlsavedindexes");
      }

      //List of header columns to add from requests.
      //The header names must all be lowercase.
      int inCount = context.GetInputCount("pushresponseheader");
      if(inCount > 0) {
        pushresponseheader = new String[inCount];
        for (int i = 0; i < inCount; i++) {
          string pushresponseheader_col = context.GetInput("pushresponseheader", i).ToLower();
          pushresponseheader[i] = pushresponseheader_col;
        }
      }
      inCount = context.GetInputCount("pushresponsecookie");
      if(inCount > 0) {
        pushresponsecookie = new String[inCount];
        for (int i = 0; i < inCount; i++) {
          // Cookie names, unlike header names, keep their case.
          string pushresponsecookie_col = context.GetInput("pushresponsecookie", i);
          pushresponsecookie[i] = pushresponsecookie_col;
        }
      }

      //Special column that will PUSH the query to request more than 'Limit' items.  If set to true, it means it's possible that there are more rows to query.
      pushrowsnext = LA.LS(context.GetInput("pushrowsnext"), false);

      //This is here, because the PageSize checks go through if this is false...
      this.Limit = LA.LQ(context.GetInput("Limit"), 0);

      int PageSize = LA.LQ(context.GetInput("PageSize"), 1000);
      // For example, a Limit of 200 with the default PageSize of 1000 gives a PageSize of 200,
      // while a Limit of 0 leaves 1000.
      if (this.Limit > 0 && this.Limit < PageSize) {
        PageSize = this.Limit;
      }

      string parentTablePath = context.GetInput("parenttablepath");

      // Only "PUSHEACHENTRY", in any letter case, switches to OT.D; "DELIMITED" or any other value
      // keeps OT.p.
      int collectionMode = OT.p;

      string CollectionMode = LA.LU(context.GetInput("collectionmode"), "DELIMITED").ToUpper();
      if (CollectionMode.Equals("PUSHEACHENTRY")) {
        collectionMode = OT.D;
      }

      this.d = LA.LU(context.GetInput("decoding"), "NONE").ToUpper();
      if (!JqD.t(this.d, "NONE")) {
        this.T = false;
      } else {
        this.T = true;
      }

      // The list is created on first use, so it stays null when no currencyname is given and gY
      // then skips currency handling.
      for (int i = 0; i < context.GetInputItem().GetAttrCount("currencyname"); i++)  {
        if (this.currencies == null) {
          this.currencies = new gEA<string>();
        }
        this.currencies.Add(context.GetInput("currencyname", i));
      }

      JAC elementMapping = new JAC();
      // Paths and names are paired by index, which is why their counts must match before the loop.
      if (context.GetInputCount("elementmappath") != context.GetInputCount("elementmapname")) {
        throw new RSBException("XMLGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
      }
      for (int i = 0; i < context.GetInputItem().GetAttrCount("elementmappath"); i++)  {
        elementMapping.j(context.GetInput("elementmappath", i), context.GetInput("elementmapname", i));
      }
      JAC aggregatePaths = new JAC();
      if (context.GetInputCount("aggregatepath") != context.GetInputCount("aggregatename")) {
        throw new RSBException("XMLGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
      }
      for (int i = 0; i < context.GetInputItem().GetAttrCount("aggregatepath"); i++)  {
        aggregatePaths.j(context.GetInput("aggregatepath", i), context.GetInput("aggregatename", i));
      }

      // These entries are mapped under fixed names, and gY looks those names up on the first row
      // to decide whether to throw.
      if (LA.Gh(context.GetInput("resultcodexpath")) == false) {
        elementMapping.j(context.GetInput("resultcodexpath"), "resultcodexpath");
      }
      if (LA.Gh(context.GetInput("resultsuccesscode")) == false) {
        elementMapping.j(context.GetInput("resultsuccesscode"), "resultsuccesscode");
      }
      if (LA.Gh(context.GetInput("errormsgxpath")) == false) {
        elementMapping.j(context.GetInput("errormsgxpath"), "errormsgxpath");
      }

      
      //Reflected column
      if(context.GetInputCount("reflectedelementname") > 0) {
        // Names and values are stored as parallel arrays of equal length, matched by index.
        if(context.GetInputCount("reflectedelementname") != context.GetInputCount("reflectedelementvalue") ) {
          throw new RSBException("JSONGetOps"
                                  , "You must specify an reflectedelementvalue for each reflectedelementname, and vice versa.");
        }
        int reflectedElemCount = context.GetInputItem().GetAttrCount("reflectedelementname");
        this.reflectedElementName = new String[reflectedElemCount];
        this.reflectedElementValue = new String[reflectedElemCount];
        for(int i = 0; i < reflectedElemCount; i++) {
          this.reflectedElementName[i] = context.GetInput("reflectedelementname", i);
          this.reflectedElementValue[i] = context.GetInput("reflectedelementvalue", i);
        }
      }

      // XMLFormat is compared in upper case, and only XML and XMLTABLE are accepted.
      string xmlFormat = LA.LU(context.GetInput("XMLFormat"), "XML").ToUpper();
      if(!(xmlFormat.Equals("XML") || xmlFormat.Equals("XMLTABLE"))) {
        throw new RSBException("xmlStreamTableColumnsParser", "Invalid xmlFormat specified: " + xmlFormat);
      }

      // XMLTABLE configures an OX reader in base.i and registers this object with it as a WA.
      // Every other accepted format configures a VBJ reader in dud instead.
      if(xmlFormat.Equals("XMLTABLE")) {
        base.i = new OX(context);
        base.i.Q((WA)this);
        base.i.y(elementMapping);
        base.i.H(context.GetInput("rowspath"));

        base.i.t(context.GetInput("columnnamepath"));
        base.i.v(context.GetInput("columnvaluepath"));
        base.i.su(collectionMode);
        base.i.ss(false);

        base.i.K(LA.LU(context.GetInput("qualifycolumns"), "none"));
        base.i.i(LA.LQ(context.GetInput("dropprefixcount"), 0));
        base.i.z(LA.LQ(context.GetInput("flattenrowlimit"), 0));

        //Mapping of ColumnName -> Alias names
        JAC ColumnAlias = new JAC();
        if (context.GetInputCount("rowcolumnmapname") != context.GetInputCount("rowcolumnmapalias")) {
          throw new RSBException("XMLGetOps", "You must specify an rowcolumnmapname for each rowcolumnmapalias, and vice versa.");
        }
        for (int i = 0; i < context.GetInputItem().GetAttrCount("rowcolumnmapname"); i++)  {
          ColumnAlias.j(context.GetInput("rowcolumnmapname", i), context.GetInput("rowcolumnmapalias", i));
        }
        base.i.n(ColumnAlias);

        base.i.Q();
      } else {

        dud = new VBJ(context);
        dud.H(this);
        dud.t(LA.LS(context.GetInput("getallrepeatelementtags"), false));
        dud.su(LA.LS(context.GetInput("pushattributes"), false));
        dud.ss(LA.LU(context.GetInput("acceptcontenttype"), ""));
        dud.DN(LA.LS(context.GetInput("identifyaggregates"), false));
        dud.K(collectionMode);
        dud.i(LA.LU(context.GetInput("pathdelimiter"), ".")[0]);
        dud.z(LA.LU(context.GetInput("valuedelimiter"), ","));
        dud.y(LA.LU(context.GetInput("qualifycolumns"), "none"));
        dud.Q(LA.LQ(context.GetInput("dropprefixcount"), 0));
        dud.b(LA.LQ(context.GetInput("flattenrowlimit"), 0));
        dud.sj(LA.LS(context.GetInput("pushoutervaluerow"), false));
        dud.sA(LA.LS(context.GetInput("selfclosingtagsasempty"), false));
        ((VBJ)dud).G(LA.LU(context.GetInput("datamodel"), ""));
        ((VBJ)dud).F(false);
        ((VBJ)dud).c(LA.LS(context.GetInput("pushkeycolumn"), true));
        ((VBJ)dud).l(LA.LU(context.GetInput("keycolumnname"), ""));
        ((VBJ)dud).R(LA.LU(context.GetInput("keycolumntabledelimiter"), ":"));
        ((VBJ)dud).b(parentTablePath);
        // Saved indexes are passed on only when paging is on and an earlier page stored them.
        if (pageState != null) {
          ((VBJ)dud).x(pageState.SavedIndexes);
        }

        gEA<string> repeatElements = new gEA<string>();
        for (int i = 0; i < context.GetInputItem().GetAttrCount("repeatelement"); i++)  {
          repeatElements.Add(context.GetInput("repeatelement", i));
        }

        dud.DB(elementMapping);
        dud.Dr(aggregatePaths);
        dud.Du(repeatElements);
      }

      // The lists are cleared so that failures from a previous Exec call on this instance do not
      // carry over.
      this.plainoutput.Clear();
      this.erroroutput.Clear();
      int numUrls = urls.Lq();

      if (numUrls > 1) {
        X = false;
      }

      try {
        for (int currUrl = 0; currUrl < numUrls; currUrl++) {
          // This snapshot lets the code after Lf spot a URI that added no rows.
          int rowsBefore = executionRow;

          try {
            if (dud != null) { //Building data first - so reset the state.
              dud.n();
            }
            this.uri = urls.EN(currUrl);

            Lf(context, this.uri);
            // With pusherrorsinresultset on, a pending base.O error, or a URI that added no rows,
            // is recorded as a uri/message pair. base.O is cleared so the error is not thrown at
            // the end.
            if (this.pusherrorsinresultset) {
              if (base.O != null) {
                this.plainoutput.Add(this.uri);
                this.erroroutput.Add(base.O.GetMessage());
                base.O = null;
              } else if (rowsBefore == executionRow) {
                this.plainoutput.Add(this.uri);
                this.erroroutput.Add("No results found in the file.  May be invalid XML or an incorrect XML document structure for the table.");
              }
            }
          } catch (RSBException e) {
            // With pusherrorsinresultset off, the exception is rethrown and the remaining URIs are
            // skipped; the finally block still calls n().
            if (this.pusherrorsinresultset) {
              // This records the uri from the list at the same index, the one that failed.
              this.plainoutput.Add(urls.EN(currUrl));
              this.erroroutput.Add(e.GetMessage());
              base.O = null;
            } else {
              throw;
            }
          }
        }
      } finally {
        n();
      }

      // Indexes are saved for the next page only when paging was requested (stateStore is set) and
      // a VBJ reader exists.
      if (stateStore != null && dud != null) {
        pageState = new XmlPageState();
        pageState.SavedIndexes = ((VBJ)dud).K();
        stateStore.VT("xmlsavedindexes", pageState);
      }

      // An error still held in base.O is thrown only after the paging state has been stored.
      if (base.O != null) {
        throw base.O;
      }
    }

    /// <summary>
    /// Counts the row, adds extra columns to cx's current output item, and pushes it; tmp is used
    /// only to read resultsuccesscode. For example, if the first row has resultcodexpath "ERR" and
    /// resultsuccesscode is "ok", the comparison is case-insensitive and fails, so the
    /// errormsgxpath value is thrown.
    /// </summary>
    public void gY(RSBContext tmp) {
      executionRow++;
      RSBItem outputItem = cx.GetOutputItem();

      if (executionRow == 1) { //If we find result codes or error messages indicating failure, we want to throw with those details.
        if (outputItem.GetKeyIndex().ContainsKey("resultcodexpath")) {
          if (!outputItem.GetAttr("resultcodexpath", 0).ToLower().Equals(tmp.GetInput("resultsuccesscode").ToLower())) {
            throw new RSBException("JSONGetOps", outputItem.GetAttr("errormsgxpath", 0));
          }
        } else if (outputItem.GetKeyIndex().ContainsKey("errormsgxpath")) {
          throw new RSBException("JSONGetOps", outputItem.GetAttr("errormsgxpath", 0));
        }
      }

      // The value is the running row number, so the third row gets LA.Gj(3).
      if (pushrowsnext) {
        outputItem.AppendAttr("rows@next", LA.Gj(executionRow));
      }

      // Header and cookie columns are added only when duc is set. Each column is named with a
      // "header:" or "cookie:" prefix and filled by looking up the requested name in duc's map.
      if (this.pushresponseheader != null && duc != null) {
        DPL<string, string> wri = duc.H();
        String reqHeader;
        //Individual requested headers
        for (int i = 0; i < pushresponseheader.Length; i++) {
          reqHeader = pushresponseheader[i];
          outputItem.SetAttr("header:" + reqHeader, wri.S(reqHeader));
        }
      }

      if (this.pushresponsecookie != null && duc != null) {
        DPL<string, string> typeCookies = duc.c();
        String reqCookie;
        //Individual requested cookies
        for (int i = 0; i < pushresponsecookie.Length; i++) {
          reqCookie = pushresponsecookie[i];
          outputItem.SetAttr("cookie:" + reqCookie, typeCookies.S(reqCookie));
        }
      }

      // The column name is Vuh.U in lower case, and its value is the URI currently being read.
      if (this.includeresourcecolumns) {
        outputItem.SetAttr(Vuh.U.ToLower(), this.uri);
      }

      // On the first row, the columns are set by name and their indexes recorded. Later rows write
      // by the recorded index, and once reflectedElementName is cleared, that index array is the
      // only link to the column names.
      if (reflectedElementValue != null) {
        //Grab the OutputItem offsets if it's the first row
        if(executionRow == 1) {
          reflectedElementValueColumnIndex = new int[reflectedElementValue.Length];
          for(int i = 0; i < reflectedElementName.Length; i++) {
            outputItem.SetAttr(reflectedElementName[i], reflectedElementValue[i]);
            reflectedElementValueColumnIndex[i] = outputItem.GetAttrIndex(Jsu.H(reflectedElementName[i]));
          }
        } else {
          reflectedElementName = null;

          for(int i = 0; i < reflectedElementValue.Length; i++) {
            outputItem.SetAttr(reflectedElementValueColumnIndex[i], reflectedElementValue[i]);
          }
        }
      }

      // Every configured currency column that has a value is rewritten with LA.jQ's result;
      // columns without a value are left unchanged.
      if (currencies != null) {
        using (JAf<String> itr = currencies.H()) {
          while (itr.MoveNext()) {
            string currency = itr.Current;
            string valueOfCurrency = outputItem.GetAttr(currency);
            if (LA.Gh(valueOfCurrency) == false) {
              valueOfCurrency = LA.jQ(valueOfCurrency);
              outputItem.SetAttr(currency, valueOfCurrency);
            }
          }
        }
      }

      cx.PushItem();
    }

    /// <summary>
    /// Returns the live list of URIs that failed or gave no rows; entry k pairs with entry k of
    /// j().
    /// </summary>
    public gEA<string> i() {
      gEA<string> result = plainoutput;
      return result;
    }

    /// <summary>
    /// Returns the live list of messages, each one matching the URI at the same index in i().
    /// </summary>
    public gEA<string> j() {
      gEA<string> result = erroroutput;
      return result;
    }

    /// <summary>
    /// Presets the URI list, so the next Exec call skips reading the "uri" inputs.
    /// </summary>
    public void n(gEA<string> uris) {
      urls = uris;
    }

    private gEA<string> GetUris() {
      gEA<string> result = new gEA<string>();
      int uriCount = cx.GetInputCount("uri");
      for (int i = 0; i < uriCount; i++) {
        result.Add(cx.GetInput("uri", i));
      }
      return result;
    }

    internal Boolean pushrowsnext = false;

    internal Boolean pusherrorsinresultset = false;

    internal gEA<string> plainoutput = new gEA<string>();

    internal gEA<string> erroroutput = new gEA<string>();

    internal int Limit = 0;
    
    internal bool includeresourcecolumns = false;

    internal string uri = null;

    internal String[] reflectedElementName = null;
    internal String[] reflectedElementValue = null;
    internal int[] reflectedElementValueColumnIndex = null;

    // We'll need the HTTP response to grab the header value
    internal String[] pushresponseheader = null;
    internal String[] pushresponsecookie = null;

    // Number of rows executed by the operation - for the rows@next.
    internal int executionRow = 0;
  }

  //Object to store the saved indexes between pages.
  sealed class XmlPageState : IA {
    /// <summary>
    /// Filled from VBJ's K() after a page and stored in the state store under "xmlsavedindexes".
    /// </summary>
    public WV SavedIndexes;

    public void Ag() {
    }
  }

  class XOpenOp : RSBOperation {

    public string Info() {
      string s = "";
      return s;
    }

    /// <summary>
    /// Pushes one item whose "handle" output holds the handle returned by VBs.JW.
    /// </summary>
    public void Exec(RSBContext context) {
      string uri = context.GetInput("uri");
      string text = context.GetInput("text");
      string mode = LA.LU(context.GetInput("mode"), "READ").ToUpper();

      if (!mode.Equals("READ") && !mode.Equals("WRITE")) {
        throw new RSBException("Open", "Open requires Mode to be READ or WRITE");
      }

      String sHandle = null;

      // When both uri and text are given, uri takes precedence and text is ignored.
      if (LA.Gh(uri) && LA.Gh(text)) {
        throw new RSBException("Open", "URI or Text must be supplied.");
      } else if (!LA.Gh(uri)){
        // READ passes 1 and WRITE passes 2 as the first argument to VBs.JW, while text uses 3.
        int uriMode = (mode.Equals("READ") ? 1 : 2);
        sHandle = VBs.JW(uriMode, context.GetInput("uri"), context.GetInput("schemafile"), context);
      } else if (!LA.Gh(text)) {
        sHandle = VBs.JW(3, text, context.GetInput("schemafile"), context);
      }

      context.SetOutput("handle", sHandle);
      context.PushItem();
    }
  }

  class XMLWriterOp : RSBOperation {

    private const int TYPE_ELEMENT = 1;
    private const int TYPE_ENDELEMENT = 2;
    private const int TYPE_ATTRIBUTE = 3;
    private const int TYPE_STRING = 4;
    private const int TYPE_EVDEFEN = 5;
    private const int TYPE_COMMENT = 6;
    private const int TYPE_RAW = 7;

    public string Info() {
      string s = "";
      return s;
    }

    /// <summary>
    /// Resolves the handle, maps the type name to a code, and sends the name, value and namespace
    /// inputs to VBs.p.
    /// </summary>
    public void Exec(RSBContext context) {

      VBD db = VBs.LI(context, context.GetInput("handle")); 

      try {
        int type;

        string xmlType = LA.LU(context.GetInput("type"), "ELEMENT").ToUpper();
        if (xmlType.Equals("ELEMENT")) {
          type = TYPE_ELEMENT;
        } else if (xmlType.Equals("ENDELEMENT")) {
          type = TYPE_ENDELEMENT;
        } else if (xmlType.Equals("ATTRIBUTE")) {
          type = TYPE_ATTRIBUTE;
        } else if (xmlType.Equals("STRING")) {
          type = TYPE_STRING;
        } else if (xmlType.Equals("EVDEFEN")) {
          type = TYPE_EVDEFEN;
        } else if (xmlType.Equals("COMMENT")) {
          type = TYPE_COMMENT;
        } else if (xmlType.Equals("RAW")) {
          type = TYPE_RAW;
        } else {
          // An unknown type throws before any input lists are built, but the finally block still
          // runs.
          throw new EM("Unknown input type.");
        }

        // Names, values and namespaces are gathered as separate lists, each in input order.
        JAM<string> names = new JAM<string>();
        for (int i = 0; i < context.GetInputCount("name"); i++)  {
          names.Add(context.GetInput("name", i));
        }

        JAM<string> values = new JAM<string>();
        for (int i = 0; i < context.GetInputCount("value"); i++)  {
          values.Add(context.GetInput("value", i));
        }

        JAM<string> namespaces = new JAM<string>();
        for (int i = 0; i < context.GetInputCount("namespace"); i++)  {
          namespaces.Add(context.GetInput("namespace", i));
        }

        VBs.p(db, type,  names, values, namespaces);
      } finally {
        // db.p() is called here only when the "handle" input is empty; when a handle is given, it
        // is not called.
        if (db != null && LA.Gh(context.GetInput("handle"))) {
          db.p();
        }        
      }
    }
  }
}
