/*
 * Lists OData tables and views as schema rows and prepares supporting request data. QYF writes one
 * table row per entity set or singleton, either parsed from a $metadata document or taken entry by
 * entry from a service listing. QYY writes view rows for navigation properties, for a feed, or for
 * procedures that return collections. QYp maps between Edm type names and integer type codes, and
 * QYG assembles a multipart batch body. QpU adds an etag column when the query's condition
 * compares the etag column, and QpH and Qpv fill OAuth settings for the Azure authentication
 * schemes from connection properties.
 */
using System;
using ceTVT;
using System.Web;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
namespace belmelia {
  /// <summary>
  /// Table lister; w, firstRow and dvj carry state across Nf calls on the same instance.
  /// </summary>
  internal class QYF : QFF, Yl, zY {
    protected internal string dvk;
    public string WI() {
      string result = "";
      return result;
    }
    public void Wf(QQU context){
      D(context);
      A(context);
    }
    public void A(QQU context){
      // Tables are listed only when ez.Xj accepts the context and no FeedURL is configured; with a
      // FeedURL set, this class writes nothing.
      bool check = ez.Xj(context) && rH.Le(dsu.aI("FeedURL"));
      if(!check){
        return;
      }
      simpleNames = dsu.TC("UseSimpleNames",false);
      // The service url gets a trailing slash so entity set names can be appended directly, e.g.
      // "svc" becomes "svc/" and an href becomes "svc/Orders"; an empty url is left as is.
      dvk = N.BI("url");
      check = rH.Le(dvk) || dvk.EndsWith("/");
      if(!check){
        dvk+="/";
      }
      r(dsn);
    }
    /// <summary>
    /// Chooses the source of table names from the Url property. A url ending in "$metadata"
    /// (compared after ToLower, so in any case) is parsed here and its rows are written by L. Any
    /// other url is handed to context.IH with a new Qpe and this object, with response headers
    /// requested in the output.
    /// </summary>
    protected internal virtual void r(QQU context){
      bool check = rH.Le(dsu.aI("Url")) || !dsu.aI("Url").ToLower().EndsWith("$metadata");
      if(!check){
        QGc metadata = HO(context,N);
        // The detected OData version is stored only when none is recorded yet, so an earlier value
        // wins.
        check = !rH.Le(dsu.aI("_DetectedODataVersion"));
        if(!check){
          dsu.Jz("_DetectedODataVersion",""+metadata.F);
        }
        L(metadata,dsn,dsu,dvk);
      }else{
        N.gx("addHeadersToOutput","true");
        // When base.T holds and rH.Le(dsu.aI("")) is true, the request also asks for a CSRF token
        // by sending X-CSRF-Token: Fetch.
        check = base.T && rH.Le(dsu.aI(""));
        if(check){
          N.gH("header:name","X-CSRF-Token");
          N.gH("header:value","Fetch");
        }
        context.IH(new Qpe(),N,this);
      }
    }
    /// <summary>
    /// Writes one row per entity set across every entity container, in the column order set by M:
    /// schema, catalog, table name, real name, href, kind, content type, table type, description,
    /// OData version and open type. Table name and real name are both the set name U, and href is
    /// serviceUrl plus U. On this path content type is null and description is empty. After the
    /// eleven fixed values, A may append more before the row is committed with Bd and mW.
    /// </summary>
    public void L(QGc metadata,QQU output,er connection,string serviceUrl){
      QOF columns = new QOF();
      M(columns);
      output.mI().Bg(true);
      output.mI().BS(columns);
      foreach(QzW container in metadata.dyl){
        foreach(QGN entitySet in container.ead){
          QON row = new QON();
          row.Add(rH.Do(connection.aC(),output.OO("schemaname")));
          row.Add(connection.Iz());
          row.Add(entitySet.U);
          row.Add(entitySet.U);
          row.Add(serviceUrl+entitySet.U);
          // The set's L flag selects "Singleton"; otherwise the kind is "EntitySet".
          row.Add(entitySet.L?"Singleton":"EntitySet");
          row.Add(null);
          row.Add("TABLE");
          row.Add("");
          row.Add(connection.aI("_DetectedODataVersion"));
          row.Add(r(entitySet,"OpenType","false"));
          A(metadata,entitySet,row);
          output.mI().Bd(row);
          output.mW();
        }
      }
    }
    /// <summary>
    /// Extension point: passes the set's dxu collection and its entity type's c.H collection to the
    /// overridable L and r, each only when non-null; both methods are empty here.
    /// </summary>
    protected internal virtual void A(QGc metadata,QGN entitySet,QON row){
      bool check = entitySet.dxu!=null;
      if(check){
        L(entitySet.dxu,row);
      }
      check = entitySet.c.H!=null;
      if(check){
        this.r(entitySet.c.H,row);
      }
    }
    protected internal virtual void L(QOK<QGT> items,QON row){
    }
    protected internal virtual void r(QOK<QGT> items,QON row){
    }
    /// <summary>
    /// Reads a named property from the entity type's dxt collection through rH.Do with the default.
    /// It returns the default outright when the set has no entity type; L uses it for "OpenType"
    /// with "false".
    /// </summary>
    protected internal static string r(QGN entitySet,string name,string defaultValue){
      string value;
      bool hasType = entitySet.c!=null;
      if(hasType){
        value = rH.Do(entitySet.c.dxt.b(name),defaultValue);
      }else{
        value=defaultValue;
      }
      return value;
    }
    /// <summary>
    /// Maps lower-cased column names to row positions. The positions, not the call order, decide
    /// where each value lands, so TableType is position 7 although it is registered fourth. L and V
    /// must add their values in this position order.
    /// </summary>
    public virtual void M(QOF columns){
      columns.F("BaseSchemaName".ToLower(),0);
      columns.F("BaseCatalogName".ToLower(),1);
      columns.F("TableName".ToLower(),2);
      columns.F("TableType".ToLower(),7);
      columns.F("other:TableRealName".ToLower(),3);
      columns.F("other:TableHref".ToLower(),4);
      columns.F("other:TableKind".ToLower(),5);
      columns.F("other:ContentType".ToLower(),6);
      columns.F("Description".ToLower(),8);
      columns.F("other:odataversion",9);
      columns.F("other:opentype",10);
    }
    protected internal virtual void r() {
      M(dvm);
    }
    /// <summary>
    /// Handles one entry of the service listing. The first call fills dvm through r, starts the
    /// output and clears firstRow, so the columns are set up once.
    /// </summary>
    public virtual void Nf(QdM entry){
      bool check = firstRow;
      if(check){
        r();
        dsn.mI().Bg(true);
        dsn.mI().BS(dvm);
        firstRow=false;
      }
      // dvj is set once, from the first entry with a non-empty contenttype, and only while
      // DataFormat is empty or AUTO. Later entries keep that first value, and with any other
      // DataFormat, dvj stays empty.
      check = !rH.Le(dvj) || rH.Le(entry.BI("contenttype")) || !rH.Le(dsu.aI("DataFormat")) && !rH.Dm(dsu.aI("DataFormat"),"AUTO");
      if(!check){
        dvj = entry.BI("contenttype");
      }
      String kind = entry.BI("kind");
      String name = entry.BI("name");
      String title = entry.BI("title");
      // An entry without a title uses its name as the title.
      check = rH.Le(title);
      if(check){
        title = name;
      }
      // Only entries whose kind is EntitySet or Singleton become rows. An entry is also skipped
      // when its title is already in w, which receives the name of each written entry.
      check = w.Contains(title) || rH.Le(kind) || !kind.Equals("EntitySet") && !kind.Equals("Singleton");
      if(!check){
        QON row = new QON();
        dsn.mI().Bd(row);
        // The row is sized for the eleven columns set up by M before V appends to it.
        check = row.Capacity<11;
        if(check){
          row.Capacity=11;
        }
        V(row,entry,title,name);
        w.Add(name);
        dsn.mW();
      }
      check = !rH.Le(entry.BI("_odataserviceurl"));
      if(check){
        dsu.Jz("_odataserviceurl",entry.BI("odata:_odataserviceurl"));
      }
      // n runs for every entry, whether or not a row was written.
      n(base.T,dsu,entry);
    }
    /// <summary>
    /// Fills a row in M's position order. The display name goes through HH, after rH.Lv when
    /// UseSimpleNames is on, while the real name stays the raw entry name. An entry without an href
    /// gets dvk plus rH.Lp(name), e.g. "svc/" followed by rH.Lp("Orders").
    /// </summary>
    protected internal virtual void V(QON row,QdM entry,string title,string name){
      row.Add(rH.Do(dsu.aC(),entry.BI("schemaname")));
      row.Add(dsu.Iz());
      if(simpleNames){
        row.Add(HH(rH.Lv(title)));
      }else{
        row.Add(HH(title));
      }
      row.Add(name);
      string href = entry.BI("href");
      bool check = rH.Le(href);
      if(check){
        href=dvk+rH.Lp(name);
      }
      row.Add(href);
      row.Add(entry.BI("kind"));
      row.Add(dvj);
      row.Add("TABLE");
      row.Add(entry.BI("Description"));
      row.Add(dsu.aI("_DetectedODataVersion"));
      row.Add("false");
    }
    protected internal HBv<string> w = new HBv<string>();
    bool simpleNames = false;
    bool firstRow = true;
    /// <summary>
    /// Content type written into every row Nf adds after it is first set.
    /// </summary>
    protected internal string dvj = "";
    protected internal QOF dvm = new QOF();
  }
  /// <summary>
  /// View lister that writes each view row straight to dsn, one gC call per column, ending the row
  /// with mW.
  /// </summary>
  internal class QYY : QFF, Yl {
    public string WI() {
      string result = "";
      return result;
    }
    public void Wf(QQU context){
      D(context);
      M(context);
    }
    /// <summary>
    /// Runs only when ez.XS accepts the context. Procedure views are written first, independent of
    /// the two flags below. Metadata is fetched and parsed only when a FeedURL is set or navigation
    /// views are enabled, and a FeedURL takes precedence, so navigation views are not written then.
    /// </summary>
    public void M(QQU context){
      if(!(ez.XS(context))){
        return;
      }
      dvn = !rH.Le(dsu.aI("FeedURL"));
      bool proceduresAsViews = dsu.TC("StoredProceduresAsViews",false);
      if(proceduresAsViews){
        D();
      }
      // dso keeps any value already set and otherwise takes the url; it prefixes every navigation
      // href.
      if(rH.Le(dso)){
        dso = N.BI("url");
      }
      // B starts true, so NavigationPropertiesAsViews defaults to on. When it yields false, the
      // key spelled "NavigationProperitesAsViews" is read with default false and can turn it back
      // on.
      B=dsu.TC("NavigationPropertiesAsViews",B);
      if(!(B)){
        B=dsu.TC("NavigationProperitesAsViews",false);
      }
      if(!(dvn || B)){
        return;
      }
      Qpl parser = new Qpl();
      J = dsu.TC("UseSimpleNames",false);
      context.gJ(parser,N);
      QGc metadata = parser.i();
      if(rH.Le(dsu.aI("_DetectedODataVersion"))) {
        dsu.Jz("_DetectedODataVersion",""+metadata.F);
      }
      if(dvn){
        u(metadata);
      }else{
        this.F(metadata);
      }
      // parser.b() runs only after the rows are written; an exception from u or F skips it.
      parser.b();
    }
    /// <summary>
    /// Adds a VIEW row for each procedure from dsu.Jv that returns a collection and has no
    /// complex-type input. Each row has an empty href and is marked executeAsSP. Errors that are
    /// already OW propagate unchanged; any other exception is wrapped in an OW with code "500" and
    /// the message from rH.sF.
    /// </summary>
    void D(){
      try {
        string schema = QFF.HA(dsu,N);
        string catalog = QFF.Hd(dsu,N);
        vQM[] procedures = dsu.Jv(catalog,schema,null);
        foreach(vQM procedure in procedures){
          bool check = rH.DF(procedure.dE("other:returnscollection"),false) && !rH.DF(procedure.dE("other:containsComplexTypeInput"),false);
          if(check){
            string procedureName = procedure.k();
            dsn.gC("TableName",HH(J?rH.Lv(procedureName):procedureName));
            dsn.gC("BaseCatalogName",catalog);
            dsn.gC("TableType","VIEW");
            dsn.gC("BaseSchemaName",schema);
            dsn.gC("IsUpdateable","false");
            dsn.gC("other:TableHref","");
            dsn.gC("other:TableRealName",procedureName);
            dsn.gC("other:TableKind","navigation_set");
            dsn.gC("other:ParentIsSingle","false");
            dsn.gC("other:executeAsSP","true");
            dsn.gC("other:odataversion",dsu.aI("_DetectedODataVersion"));
            k(dsn);
            dsn.mW();
          }
        }
      }catch(Exception error){
        bool check = error is OW;
        if(check){
          throw (OW)error;
        }else{
          throw new OW("500",rH.sF(error),error);
        }
      }
    }
    protected internal virtual void F(QGc metadata){
      QTT builder = new QTT();
      foreach(QzW container in metadata.dyl){
        foreach(QGN entitySet in container.ead){
          // Sets without an entity type have no navigation properties to list.
          if(entitySet.c==null){
            continue;
          }
          foreach(QGe navigation in entitySet.c.f){
            r(navigation,builder,entitySet);
          }
        }
      }
    }
    /// <summary>
    /// Builds the view name and href in one reused builder, cleared with F(0) before each use. For
    /// set "Orders" and property "Items", the name is "Orders_Items" and the href is dso plus
    /// "Orders/Items". navigation.w selects navigation_set over navigation_single, and
    /// ParentIsSingle records whether the parent set is a singleton.
    /// </summary>
    protected internal virtual void r(QGe navigation,QTT builder,QGN entitySet){
      builder.F(0);
      builder.BK(entitySet.U).BK("_").BK(navigation.t);
      String viewName = builder.ToString();
      dsn.gC("TableName",HH(J?rH.Lv(viewName):viewName));
      dsn.gC("BaseSchemaName",QFF.HA(dsu,N));
      dsn.gC("BaseCatalogName",QFF.Hd(dsu,N));
      dsn.gC("TableType","VIEW");
      dsn.gC("IsUpdateable","false");
      dsn.gC("other:TableRealName",viewName);
      builder.F(0);
      builder.BK(dso).BK(entitySet.U).BK("/").BK(navigation.t);
      dsn.gC("other:TableHref",builder.ToString());
      dsn.gC("other:TableKind", navigation.w?"navigation_set":"navigation_single");
      dsn.gC("other:ParentIsSingle",entitySet.L?"true":"false");
      dsn.gC("other:executeAsSP","false");
      dsn.gC("other:odataversion",dsu.aI("_DetectedODataVersion"));
      k(dsn);
      dsn.mW();
    }
    /// <summary>
    /// Writes one VIEW row per entity set. All rows point at the same FeedURL and differ only by
    /// name and feedpotentialxpath, which is empty when the set's N has no such entry.
    /// </summary>
    protected internal virtual void u(QGc metadata){
      foreach(QzW container in metadata.dyl){
        foreach(QGN entitySet in container.ead){
          String xpath = entitySet.N.ContainsKey("feedpotentialxpath")?entitySet.N.b("feedpotentialxpath"):"";
          dsn.gC("TableName",HH(J?rH.Lv(entitySet.U):entitySet.U));
          dsn.gC("BaseSchemaName",QFF.HA(dsu,N));
          dsn.gC("BaseCatalogName",QFF.Hd(dsu,N));
          dsn.gC("TableType","VIEW");
          dsn.gC("IsUpdateable","false");
          dsn.gC("other:TableHref", dsu.aI("FeedURL"));
          dsn.gC("other:feedpotentialxpath", xpath);
          dsn.mW();
        }
      }
    }
    /// <summary>
    /// Hook called before each navigation or procedure row is committed; empty here, so overrides
    /// can add columns to the current row.
    /// </summary>
    protected internal virtual void k(QQU output){
    }
    /// <summary>
    /// J holds UseSimpleNames, B enables navigation views, and dvn is true when a FeedURL is set.
    /// </summary>
    protected internal bool J = false;
    protected internal bool f = false;
    protected internal bool B = true;
    protected internal bool dvn = false;
  }
  internal class QYp {
    public static string k(string typeName){
      string result = p(Hdl.e(typeName));
      return result;
    }
    /// <summary>
    /// Maps a type code to an Edm name, falling back to Edm.String for any code not listed. Both 5
    /// and 6 give Edm.DateTime, and 9 gives Edm.Guid.
    /// </summary>
    public static string p(int dataType){
      string edmType = "Edm.String";
      if(dataType==8){
        edmType="Edm.Double";
      }else if(dataType==7){
        edmType="Edm.Decimal";
      }else if(dataType==3){
        edmType="Edm.Boolean";
      }else if(dataType==17){
        edmType="Edm.Time";
      }else if(dataType==5 || dataType==6){
        edmType="Edm.DateTime";
      }else if(dataType==11){
        edmType="Edm.Int32";
      }else if(dataType==12){
        edmType="Edm.Int64";
      }else if(dataType==1){
        edmType="Edm.Binary";
      }
      if(dataType==9){
        edmType="Edm.Guid";
      }
      return edmType;
    }
    /// <summary>
    /// Uses the same codes as p but returns lower-case names, keeping 5 ("date") apart from 6
    /// ("datetime"); unknown codes give "string".
    /// </summary>
    public static string D(int dataType){
      string typeName = "string";
      if(dataType==8){
        typeName="double";
      }else if(dataType==7){
        typeName="decimal";
      }else if(dataType==3){
        typeName="boolean";
      }else if(dataType==17){
        typeName="time";
      }else if(dataType==5){
        typeName="date";
      }else if(dataType==6){
        typeName="datetime";
      }else if(dataType==11){
        typeName="integer";
      }else if(dataType==12){
        typeName="long";
      }else if(dataType==1){
        typeName="binary";
      }else if(dataType==9){
        typeName="uuid";
      }
      return typeName;
    }
    /// <summary>
    /// Guids are not mapped here, so "Edm.Guid" yields 16 like any unrecognised name.
    /// </summary>
    public static int n(string edmType){
      int result = i(edmType,false);
      return result;
    }
    /// <summary>
    /// Most checks are suffix matches, so a qualified name such as "X.Edm.Int32" still maps. The
    /// order of checks matters: "Edm.DateTimeOffset" maps to 6. Byte, SByte and Int16 widen to 11,
    /// and Single widens to 8. For example, i("Edm.Int16", false) gives 11, and p(11) then gives
    /// "Edm.Int32". Unknown names, and Guid when mapGuid is false, give 16, which p turns into
    /// Edm.String.
    /// </summary>
    public static int i(string edmType,bool mapGuid){
      int dataType;
      if(edmType.EndsWith("Edm.Boolean")){
        dataType = 3;
      } else if(edmType.EndsWith("Edm.Date")){
        dataType = 5;
      } else if(edmType.EndsWith("Edm.DateTime") || edmType.EndsWith("Edm.DateTimeOffset")){
        dataType = 6;
      } else if(edmType.Equals("Edm.Time") || edmType.EndsWith("Edm.TimeOfDay")){
        dataType = 17;
      } else if(edmType.EndsWith("Edm.Double") || edmType.EndsWith("Edm.Single")){
        dataType = 8;
      } else if(edmType.EndsWith("Edm.Decimal")){
        dataType = 7;
      } else if(edmType.EndsWith("Edm.Byte") || edmType.EndsWith("Edm.SByte") || edmType.EndsWith("Edm.Int16") || edmType.EndsWith("Edm.Int32")){
        dataType = 11;
      } else if(edmType.EndsWith("Edm.Int64")){
        dataType = 12;
      } else if(edmType.EndsWith("Edm.Binary")){
        dataType = 1;
      } else if(mapGuid && edmType.EndsWith("Edm.Guid")){
        dataType = 9;
      } else{
        dataType = 16;
      }
      int result = dataType;
      return result;
    }
    /// <summary>
    /// Picks the wider of two numeric Edm names by fixed precedence: Double, Decimal, Int64, Int32,
    /// Int16, SByte, then Byte, each matched with rH.Dm. For example, ("Edm.Int32", "Edm.Decimal")
    /// gives Edm.Decimal. When neither name is in the list, first is returned unchanged.
    /// </summary>
    public static string Y(string first,string second){
      if(rH.Dm(first,"Edm.Double") || rH.Dm(second,"Edm.Double")){
        return "Edm.Double";
      }else if(rH.Dm(first,"Edm.Decimal") || rH.Dm(second,"Edm.Decimal")){
        return "Edm.Decimal";
      }else if(rH.Dm(first,"Edm.Int64") || rH.Dm(second,"Edm.Int64")){
        return "Edm.Int64";
      }else if(rH.Dm(first,"Edm.Int32") || rH.Dm(second,"Edm.Int32")){
        return "Edm.Int32";
      }else if(rH.Dm(first,"Edm.Int16") || rH.Dm(second,"Edm.Int16")){
        return "Edm.Int16";
      }else if(rH.Dm(first,"Edm.SByte") || rH.Dm(second,"Edm.SByte")){
        return "Edm.SByte";
      }
      if(rH.Dm(first,"Edm.Byte") || rH.Dm(second,"Edm.Byte")){
        return "Edm.Byte";
      }
      return first;
    }
  }
  /// <summary>
  /// Builds a multipart batch body. Each appended request either gets its own changeset boundary
  /// or, after q(true), shares one changeset that ToString wraps around all parts. Set the mode
  /// before adding parts, because both q and ToString read it.
  /// </summary>
  internal class QYG {
    bool fixedIds = false;
    bool sharedChangeset = false;
    string batchId = "";
    string label = "";
    string changesetId = "";
    string serviceUrl = "";
    string method = "";
    int index = 0;
    QTT body = new QTT();
    /// <summary>
    /// With fixed ids, the batch and changeset ids are the literal "guid", which makes the output
    /// repeatable; otherwise each id comes from rH.u().
    /// </summary>
    public QYG(bool useFixedIds)  {
      fixedIds = useFixedIds;
      batchId=fixedIds?"guid":rH.u();
      changesetId=fixedIds?"guid":rH.u();
    }
    public void D(string url){
      serviceUrl=url;
    }
    public void q(bool shared){
      this.sharedChangeset=shared;
    }
    public string i(){
      string result = batchId;
      return result;
    }
    /// <summary>
    /// Appends one request using the method last set by L. With fixed ids and no shared changeset,
    /// the changeset id is "guid_" plus position+1, so position 0 gives "guid_1". Non-empty content
    /// adds a Content-Length header to the caller's list; the header stays "0" if computing the
    /// length throws Bd. In separate mode each part opens the batch boundary, declares its own
    /// changeset and closes it.
    /// </summary>
    public void q(int position,string content,string url,HBv<HttpHeader> headers){
      String currentChangeset = fixedIds && !this.sharedChangeset ?"guid_"+(position+1):changesetId;
      bool check = rH.Le(content);
      if(!check){
        HttpHeader lengthHeader = new HttpHeader("Content-Length","0");
        try{
          lengthHeader.yE(rH.px(rH.sQ(content).Length));
        }catch(Bd){
        }
        headers.Add(lengthHeader);
      }
      check = this.sharedChangeset;
      if(!check){
        body.BK(h(batchId,false));
        body.BK("Content-Type: multipart/mixed; boundary=changeset_").BK(currentChangeset).BK(dvo).BK(dvo);
      }
      body.BK(p(currentChangeset,false));
      body.BK("Content-Type: application/http").BK(dvo);
      body.BK("Content-Transfer-Encoding: binary").BK(dvo).BK(dvo);
      body.BK(method).BK(" ").BK(url).BK(" HTTP/1.1").BK(dvo);
      foreach(HttpHeader header in headers){
        body.BK(header.b()).BK(dvo);
      }
      // A blank line separates the headers from the content, and non-empty content gets one more
      // line break after it.
      body.BK(dvo).BK(content).BK(dvo);
      check = rH.Le(content);
      if(!check){
        body.BK(dvo);
      }
      check = this.sharedChangeset;
      if(!check){
        body.BK(p(currentChangeset,true));
      }
    }
    /// <summary>
    /// In shared mode, the batch boundary and a single changeset header come before all parts, and
    /// the changeset is closed after them. The closing batch boundary always ends the body. With
    /// fixed ids, this ends in "--changeset_guid--\r\n\r\n--batch_guid--\r\n".
    /// </summary>
    public override string ToString() {
      QTT builder = new QTT();
      bool check = this.sharedChangeset;
      if(check){
        builder.BK(h(batchId,false));
        builder.BK("Content-Type: multipart/mixed; boundary=changeset_").BK(changesetId).BK(dvo).BK(dvo);
      }
      builder.BK(body.ToString());
      check = this.sharedChangeset;
      if(check){
        builder.BK(p(changesetId,true));
      }
      builder.BK(h(batchId,true));
      string result = builder.ToString();
      return result;
    }
    public void L(string httpMethod){
      method=httpMethod;
    }
    public string b(){
      string url = this.serviceUrl;
      string host = QTA.M(url,url.IndexOf("://")+3);
      if(host.Contains("/")){
        host=QTA.X(host,0,host.IndexOf("/"));
      }
      return host;
    }
    static string h(string id,bool closing){
      string result = D("batch",id,closing);
      return result;
    }
    /// <summary>
    /// Closing changeset boundaries carry an extra CRLF after the boundary line.
    /// </summary>
    static string p(string id,bool closing){
      string result = D("changeset", id,closing)+(closing?dvo:"");
      return result;
    }
    /// <summary>
    /// Formats a boundary line as "--", prefix, "_" and id, with "--" appended when closing and
    /// CRLF at the end. For example, ("batch", "guid", true) gives "--batch_guid--\r\n".
    /// </summary>
    private static string D(string prefix,string id,bool closing){
      QTT builder = new QTT();
      builder.BK("--").BK(prefix).BK("_").BK(id);
      if(closing){
        builder.BK("--");
      }
      builder.BK(dvo);
      string result = builder.ToString();
      return result;
    }
    public static string dvo = "\r\n";
  }
  /// <summary>
  /// Immutable pair of a vQT value and an optional name, created only through the nested eI
  /// builder.
  /// </summary>
  internal class QYz {
    private readonly vQT value;
    private readonly bool hasName;
    private readonly string name;
    private QYz(QYz.eI builder) {
      value = builder.O;
      this.hasName = builder.h;
      name = builder.t;
    }
    public sealed class eI {
      internal string t;
      internal vQT O;
      public QYz.eI b(vQT item) {
        O = item;
        return this;
      }
      public QYz.eI M(string text) {
        t = text;
        // h follows the latest text, so passing an empty text clears it again.
        h = !rH.Le(t);
        return this;
      }
      public QYz D() {
        QYz result = new QYz(this);
        return result;
      }
      internal bool h = false;
    }
  }
  internal class QpU : HvA, HHY {
    /// <summary>
    /// Adds an etag column to the base column list whenever the query's PS() expression compares
    /// the etag column anywhere in it.
    /// </summary>
    public override Hpd<HYY> IS(pr connection,HYx query){
      Hpd<HYY> columns = base.IS(connection,query);
      if(w(query.PS())){
        columns.Add(new HGI("etag","etag"));
      }
      return columns;
    }
    /// <summary>
    /// Walks the expression tree. A comparison counts when its q() operand is a column whose name
    /// matches "etag" by rH.Dm, and a logical node counts when either side does, checked
    /// recursively. Any other expression type returns false.
    /// </summary>
    protected internal virtual bool w(HYF expression) {
      if(expression is HpJ){
        HpJ comparison = (HpJ)expression;
        if(comparison.q() is HGI){
          HGI column = (HGI)comparison.q();
          if(rH.Dm(column.c(),"etag")){
            return true;
          }
        }
      }else if(expression is Hpl){
        Hpl logical = (Hpl)expression;
        bool left = w(logical.s());
        bool right = w(logical.q());
        if(left || right){
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Returns only the key columns of the query's table, as reported by connection.JK, plus etag
    /// under the same rule as IS.
    /// </summary>
    public Hpd<HYY> Ig(pr connection,HYx query){
      var columns = new Hpd<HYY>();
      HzG table = query.PN();
      vvU[] tableColumns = connection.JK(table.s(),table.j(),table.M());
      foreach(vvU tableColumn in tableColumns){
        String columnName = tableColumn.w();
        bool isKey = tableColumn.G();
        if(isKey){
          columns.Add(new HGI(columnName,columnName));
        }
      }
      if(w(query.PS())){
        columns.Add(new HGI("etag","etag"));
      }
      return columns;
    }
  }
  internal class QpH {
    static string[] errorDescriptionPaths = new string[] {"/json/error_description"};
    static string[] errorCodePaths = new string[] {"/json/error_codes"};
    /// <summary>
    /// Copies context.mT() into fresh settings from context.mU() and hands them to k.
    /// </summary>
    public virtual QdM yR(QQU context){
      QdM settings = context.mU();
      rH.sr(context.mT(),settings,true);
      QdM result = k(context,settings);
      return result;
    }
    /// <summary>
    /// Fills the settings in order: AzureEnvironment (defaulting to GLOBAL), then ez.j and the
    /// error paths, then the AzurePassword grant type through M and the OpenID scope through F. F
    /// throws when no tenant is set.
    /// </summary>
    public virtual QdM k(QQU context,QdM settings){
      SA connection = (SA)context.Ox("connection");
      string environment = rH.Do(connection.aI("AzureEnvironment"), "GLOBAL");
      settings.gx("AzureEnvironment",environment);
      ez.j(settings,connection);
      rH.CH(settings,errorDescriptionPaths,errorCodePaths);
      M(context,settings);
      this.F(connection,settings);
      return settings;
    }
    /// <summary>
    /// True for grant type CLIENT or either AzureServicePrincipal scheme.
    /// </summary>
    public static bool s(SA connection){
      bool result = rH.Dm(connection.aI("oauthgranttype"),"CLIENT") || rH.Dm(connection.aI("AuthScheme"),"AzureServicePrincipal") || rH.Dm(connection.aI("AuthScheme"),"AzureServicePrincipalCert");
      return result;
    }
    public virtual string KC() {
      string result = null;
      return result;
    }
    public virtual string Kf() {
      string result = null;
      return result;
    }
    public virtual string KJ() {
      string result = null;
      return result;
    }
    public virtual string D() {
      string result = null;
      return result;
    }
    /// <summary>
    /// Only the AzurePassword scheme changes the settings. When AUd.A fills an assertion for the
    /// connection's user, the grant type is saml_1 and the assertion is copied into the settings;
    /// otherwise the grant type is password.
    /// </summary>
    public void M(QQU context,QdM settings) {
      SA connection = (SA)context.Ox("connection");
      if(rH.Dm(connection.aI("AuthScheme"),"AzurePassword")){
        QdM assertion = context.mU();
        QdM request = context.mU();
        ez.j(request,connection);
        request.gx("user",connection.aI("user"));
        if(AUd.A(request,assertion,connection)){
          settings.gx("GrantType","saml_1");
          rH.sr(assertion,settings,false);
        }else{
          settings.gx("GrantType","password");
        }
      }
    }
    /// <summary>
    /// The scheme in the settings takes precedence over the connection's. AzureADOpenID, or AzureAD
    /// with UseOIDCProtocol, requires the tenant property named by AUv.Q. It then sets the scope,
    /// defaulting to "openid offline_access", and endpoint version 2.0.
    /// </summary>
    public void F(SA connection,QdM settings) {
      string authScheme = rH.Do(settings.BI("AuthScheme"),connection.aI("AuthScheme"));
      bool useOidc = rH.Dw(settings.BI("UseOIDCProtocol"),false);
      if(rH.Dm(authScheme,"AzureADOpenID") || (rH.Dm(authScheme,"AzureAD") && useOidc)){
        if(rH.Le(connection.aI(AUv.Q))){
          throw new OW("300","When connecting using the AzureAD OpenID Authentication, the AzureTenant must be specified!");
        }
        string scope = connection.aI("scope");
        settings.gx("scope",rH.Do(scope,"openid offline_access"));
        settings.gx("oauthendpointversion","2.0");
      }
    }
    /// <summary>
    /// Builds a signed token from the OAuthJWT certificate properties, using subject "*" when none
    /// is set, and returns it after rH.sQ, rH.Lo and rH.Lx. Without a certificate it throws code
    /// "300", with a message naming AzureServicePrincipalCert when that scheme is active.
    /// </summary>
    public static string t(SA connection) {
      int certType = rH.Ds(connection.aI("OAuthJWTCertType"));
      string cert = connection.aI("OAuthJWTCert");
      string certPassword = connection.aI("OAuthJWTCertPassword");
      string subject = rH.Do(connection.aI("OAuthJWTSubject"),"*");
      string token = null;
      if(rH.Le(cert)){
        if(rH.Dm(connection.aI("AuthScheme"),"AzureServicePrincipalCert")) {
          throw new OW("300","The OAuthJWTCert connection property is required to connect with the AzureServicePrincipalCert auth scheme.");
        }else{
          throw new OW("300","To connect with Azure AD Certificate Authentication, JWT connection properties are required.");
        }
      }
      IJT signer = new IJT(null,new object());
      signer.e(2);
      signer.F(certType,cert,certPassword,subject);
      token = signer.c();
      string result = rH.Lx(rH.Lo(rH.sQ(token)));
      return result;
    }
  }
  internal class Qpv : QpH {
    protected internal string m = "AuthURL";
    public Qpv(){
    }
    /// <summary>
    /// m names the property that holds the auth url; it is "AuthURL" unless given here.
    /// </summary>
    public Qpv(string authUrlName) {
      m=authUrlName;
    }
    /// <summary>
    /// Extends the base settings with useEvdeFenCallback and endpoint version 2.0. A scope in the
    /// context wins; otherwise the connection's scope is used when set. When neither is set, any
    /// scope written earlier by F stays.
    /// </summary>
    public override QdM yR(QQU context){
      QdM settings = base.yR(context);
      SA connection = (SA)context.Ox("connection");
      settings.gx("useEvdeFenCallback","true");
      settings.gx("oauthendpointversion","2.0");
      if(rH.Le(context.OO("scope"))){
        if(!(rH.Le(connection.aI("scope")))){
          settings.gx("scope",connection.aI("scope"));
        }
      }else{
        settings.gx("scope",context.OO("scope"));
      }
      return settings;
    }
    public override string Kf() {
      string result = "";
      return result;
    }
    public override string KJ() {
      string result = "";
      return result;
    }
  }
}
