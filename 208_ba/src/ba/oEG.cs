/*
 * Runs one paged REST query for a table. OM loads the table metadata and schema, reads the limit,
 * offset, page size and any next-page token, builds the oyB query and sends it through oyn. oEE
 * filters errors, and this object goes to the parser from oEw.Y as its provider. aK reads rowcount
 * and hasMore from the store's result to publish the next offset once, keeps the first result
 * wrapper and calls JM unless the result is empty or a child row lacks its foreign-key value. For
 * child tables, OM re-keys the wrapper's items.* fields after the request.
 */
using System;

namespace ba{
    /// <summary>
    /// This Class is used to query an OraHCM Object.
    /// </summary>
internal class oEG : oyy, ov
{
/// <summary>
/// First result wrapper seen by aK, renamed to internal names; OM re-keys its items.* fields
/// afterwards.
/// </summary>
private wtB wrapper = null;
/// <summary>
/// Cleared by ApplyPaging when there is no token, so OM does not send the request.
/// </summary>
private bool executeRequest = true;

/// <summary>
/// Set once aK has published the next offset, so later results can't overwrite it.
/// </summary>
private bool nextPageSet = false;

private rcy tableInfo;

private rrc pageProvider;

private oyB builder;

private string nextPageToken;

private int pageSize;

private int limit;

private int offset;
private bool hasChildEntries = false;
private BE schema;
/// <summary>
/// Filled by FindForeignKeyColumn; stays empty unless the table has a parent.
/// </summary>
private String foreignKeyColumn = "";
public void OM(Ul conn, rlz cmd, oyk req)
{
    wFa store = req.i();
    string tbname = cmd.w().p();
    bool isincludeco = conn.KO("includeCustomObjects", false);
    bool isincludeccobj = conn.KO("includeCustomChildObjects", false);

    pageProvider = (rrc)store.nt("PageProvider");
    
    tableInfo = JB.x((DQ)conn, conn.OE(), HX.YE(cmd.l().Lc().o(), conn.OO()), tbname, true, true);
    schema = JB.d(store, conn.OE(), HX.YE(cmd.l().Lc().o(), conn.OO()), tbname);
    nextPageToken = store.nc("rows@next");
    pageSize = HX.YY(conn.Ev("pagesize"), oEw.dfh);

    // A parent-table property makes this a child table, which changes the path map, the finder
    // column search and the row filter in aK.
    hasChildEntries = !HX.gx(tableInfo.BJ(oEw.dff)); 
    string url_ =  tableInfo.BJ(oEw.s);
    wz request = null;

    if(hasChildEntries)
    {
        FindForeignKeyColumn();
       
    }
    rUG limiti = (rUG)cmd.w();
    // Limit and offset come from the limit clause of cmd.w(); each is 0 when its part is absent.
    limit = limiti.w() == null ? 0 : HX.YY((string) ((rJa)limiti.w()).V(), 0);
    offset = limiti.o() == null ? 0 : HX.YY((string) ((rJa)limiti.o()).V(), 0);
    builder = oEw.KW(cmd.w(), schema, tableInfo, cmd.y());
    // An explicit limit is sent with its offset, and it also turns off the token paging below.
    if(limit > 0) {
        builder.A("limit", ""+ limit);
        builder.A("offset", "" + offset);
    }

    builder.m();

    // Token paging applies only without a limit, without a primary-key filter and outside count
    // queries.
    if(limit == 0 && ! builder.Ra() && ! builder.RK()) {
        ApplyPaging();
    }
    
    // Unless custom child objects are included or a custom object table matching _c per HX.n is
    // queried, the builder string is appended to the resource URL; otherwise it is sent as the
    // whole URL.
    if(!isincludeccobj && (!isincludeco || !HX.n(tbname,"_c", false))) {
        request = oEw.r(conn, HX.ym(builder.k(), "+", "%20"), true);
    } else {
        request = oEw.r(conn, HX.ym(builder.k(), "+", "%20"), false);
        
    }
    // Count queries read totalResults at the JSON root, so the relative path is cleared.
    if(builder.RK()) {
        url_ = "";
    }
    
    oyn gh = new oyn(request, oEw.Y(store, this, url_, false, BuildPathMap()));
    gh.f(new oEE());
        if(executeRequest) { gh.x(); }
        // Each items.-prefixed field is copied under a key built from its last dot segment, e.g.
        // items.Name under a key from Name.
        if(hasChildEntries && wrapper!=null) { 
                string[] fieldNames = HX.gB(wrapper); 
                    foreach (string colFullPath in fieldNames)
                    {
                        if (HX.e(colFullPath, "items.", false))
                        {
                            string[] sg = HX.dY(colFullPath, ".");
                            wrapper.k(HX.gL(sg[sg.Length-1]), wrapper.x(colFullPath)); 
                        }
                    }
        }
        

       
}

/// <summary>
/// Takes the first schema column whose no() holds and whose isforeignkey property HX.Yv doesn't
/// treat as true; with no match the field stays empty.
/// </summary>
private void FindForeignKeyColumn() {
    rXo[] meta = schema.d();
    foreach(rXo col in meta) {
        if(col.no() && !HX.Yv(col.BJ(oEw.L), false)) {
            foreignKeyColumn = col.p();
            break;
        }
    }
}

/// <summary>
/// Without a token, pageProvider gets the page size and offset, receives a token through aX, and
/// the request is skipped. With a token, rwM.N returns the offset and puts the limit in tt[0], both
/// go on the builder, and Fz rebuilds the query.
/// </summary>
private void ApplyPaging()
{
    int[] tt ;

    if(HX.gx(this.nextPageToken)) {
        ((rwM) this.pageProvider).N(pageSize);
        ((rwM) this.pageProvider).w(this.offset);
        this.pageProvider.aX("foo");
        executeRequest =false;
    } else {
    
        tt =new int[1];
        this.offset = rwM.N(nextPageToken,tt);
         builder.A("offset", HX.gy(this.offset));
        builder.A("limit", HX.gy(tt[0]));
        builder.Fz();
    }
}

public void aK(wFa store)
{
    wXi mr = store.JW();

    // The next offset is published only for the first full page still flagged hasMore, e.g.
    // pageSize 100, rowcount 100, hasMore true and offset 200 give 300.
    bool noNextPage = (nextPageSet || HX.YY(mr.ns("rowcount"), 0) != this.pageSize || !HX.Yv(mr.ns("hasMore"), false));
    if(!noNextPage)
    {
        this.nextPageSet = true;
        this.pageProvider.aX(HX.gy(this.offset + this.pageSize));
    }
    if(this.wrapper==null)
    {
        this.wrapper = (wtB)(mr.Jn());
        JB.m(wrapper, schema, "other:internalname", false);
    }
    if(HX.YY(mr.ns("rowcount"), -1) == 0 && !HX.Yv(mr.ns("hasMore"), false))
    {
        //Do Nothing
    } else
    {
        
        // Child-table rows whose foreign-key value HX.gx flags are dropped.
        if(hasChildEntries && HX.gx(mr.ns(foreignKeyColumn))) {
            return;
        }
        store.JM();
    }
}
/// <summary>
/// Count queries map /json/totalResults to the count column name or to count; other queries map
/// /json/count and /json/hasMore. For child tables whose child API name HX.dY turns into parts A, B
/// and C, each aggregate column X maps /json/items/A/items/B/items/C/items/X/items/ to X.
/// </summary>
private wtB BuildPathMap()
{

    wtB wtb = new wtB();

       
            if(builder.RK()) {
                wtb.k("/json/totalResults", (HX.gx(builder.RE()) ? "count": builder.RE()));
            } else {
                
                if(hasChildEntries)
                {
                   string[] segments = HX.dY(HX.YE(tableInfo.BJ(oEw.G),""), ".");
                    if(segments.Length == 3)
                    {
                        wzP re = new wzP();
                        re.vW("/json/items/");
                        foreach(string seg in segments)
                        {
                            
                            re.vW(seg).vW("/items/");
                        }
                        string[] imt = HX.dY(HX.YE(tableInfo.BJ(oEw.A),""), ",");
                        foreach(string s in imt){
                            wtb.k( re + s + "/items/" , s);
                        }
                        
                    }
                }    
            wtb.k("/json/count", "rowcount");
            wtb.k("/json/hasMore", "hasMore");
            
            }
        

        return wtb;
    }

}
/// <summary>
/// Inherits the oEG query unchanged.
/// </summary>
internal class oEn : oEG{
    
}
}
