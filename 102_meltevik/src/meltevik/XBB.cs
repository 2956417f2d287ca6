/*
 * Turns an OData service document into rows of href, name and kind, reading either Atom XML or
 * JSON. D picks the format, hands this object to xmlParser or jsonParser and runs that parser over
 * the data. The handlers M, W and EL (for XML) or sc, EZ and EL (for JSON) keep currentPath as a
 * '/'-joined stack of open names, gather text in textBuffer and build WorkspaceItem objects in
 * entries. The handlers store exceptions in error instead of throwing them, and D rethrows after
 * parsing and again after writing rows. Rows go to context through rJ and qp after SortByName
 * rebuilds the list keyed on each entry's name.
 */
using System;
using Microsoft.VisualBasic;
using System.Net.Mail;
using System.Web;
using System.Xml.Serialization;
using System.Data.Common;
using System.Data.Odbc;

namespace meltevik {
internal class XBB : XBL, QL, tc
{
    /// <summary>
    /// Receives the output: one rJ call per column, then qp to end the row.
    /// </summary>
    internal XHB context;
    internal Qf xmlParser = new Qf();
    internal ta jsonParser = new ta();
    /// <summary>
    /// Open element or member names joined by '/', for example
    /// "/service/workspace/collection/title" while inside a collection's title.
    /// </summary>
    private string currentPath = "";
    /// <summary>
    /// Exception caught inside a handler. While it is set, most handlers skip their work, and D
    /// raises it as an XHz.
    /// </summary>
    private System.Exception error = null;
    /// <summary>
    /// Entries in document order while parsing. D replaces the list with the rebuilt one from
    /// SortByName before writing rows.
    /// </summary>
    internal XIM entries = new XIM();
    /// <summary>
    /// Text received through EL since the last end handler. W and EZ always empty it.
    /// </summary>
    internal string textBuffer = "";

    public XBB(XHB owner)
    {
        context = owner;
    }

    /// <summary>
    /// Parses data completely before sorting, because names and titles are only filled in at end
    /// handlers. Example: format "application/json" selects JSON, while "xml", or any value that
    /// XDz.WB flags, selects ATOM and records it in N.
    /// </summary>
    public void D(string data, string format)
    {
        int index;
        bool flag = XDz.WB(format) || !format.ToLower().Contains("json");
        if(!flag)
        {
            N = "JSON";
        }
        else
        {
            N = "ATOM";
        }
        flag = !N.Equals("ATOM");
        if(!flag)
        {
            xmlParser.t(this);
            xmlParser.Q(false);
            xmlParser.I(false);
            xmlParser.EF(data);
        }
        else
        {
            jsonParser.Q((tc)this);
            jsonParser.y(false);
            jsonParser.H(data);
        }
        // An XHz captured during parsing is rethrown unchanged. Any other exception is wrapped in
        // an XHz tagged "xml", even on the JSON path.
        flag = error == null;
        if(!flag)
        {
            flag = !(error is XHz);
            if(!flag)
            {
                throw (XHz)error;
            }
            throw new XHz("xml", XDz.hy(error));
        }
        entries = SortByName(entries);
        // Writes one row per entry with columns href, name and kind in that order. Each value goes
        // through XDz.Wm inside WriteValue.
        for(index = 0;index < entries.w();index++)
        {
            WriteValue("href", ((WorkspaceItem)entries.R(index)).I);
            WriteValue("name", ((WorkspaceItem)entries.R(index)).D);
            WriteValue("kind", ((WorkspaceItem)entries.R(index)).S);
            EndRow();
        }
        // WriteValue and EndRow also capture exceptions instead of throwing, so a failure while
        // writing rows is raised only here.
        flag = error == null;
        if(!flag)
        {
            flag = !(error is XHz);
            if(!flag)
            {
                throw (XHz)error;
            }
            throw new XHz("xml", XDz.hy(error));
        }
    }

    /// <summary>
    /// Appends the chunk decoded by XDz.Ws with E. Once an error is recorded, further text is
    /// ignored; a decoding failure empties the buffer and records the exception.
    /// </summary>
    public void EL(byte[] bytes)
    {
        try
        {
            bool flag = !(error == null);
            if(!flag)
            {
                textBuffer += XDz.Ws(bytes, E);
            }
        }
        catch(System.Exception ex)
        {
            textBuffer = "";
            error = ex;
        }
    }

    /// <summary>
    /// These handlers and the other empty ones below do nothing. Only element or member boundaries
    /// and text contribute to the listing.
    /// </summary>
    public void sT(string text)
    {
    }

    public void sr(string text)
    {
    }

    public void ch(int code, string text)
    {
    }

    public void cV(string name, string[] values)
    {
    }

    public void sX(string text)
    {
    }

    public void sE(string text)
    {
    }

    public void ss(string text)
    {
    }

    public void cf(string name, string value)
    {
    }

    public void cL(string name, string value)
    {
    }

    /// <summary>
    /// Start of an XML element. It pushes the unprefixed name and, for a collection, singleton or
    /// function-import directly under /service/workspace, adds an entry built from that element's
    /// href attribute. Once an error is recorded, nothing is pushed.
    /// </summary>
    public void M(string uri, string localName, string qualifiedName, bool isEmpty)
    {
        try
        {
            string lowerPath, href;
            WorkspaceItem entry;
            bool flag = !(error == null);
            if(!flag)
            {
                // Prefixes are dropped so that "atom:title" and "title" produce the same path.
                qualifiedName = StripPrefix(qualifiedName);
                currentPath = currentPath + "/" + qualifiedName;
                lowerPath = currentPath.ToLower();
                flag = !lowerPath.Equals("/service/workspace/collection") && !lowerPath.Equals("/service/workspace/singleton") && !lowerPath.Equals("/service/workspace/function-import");
                if(!flag)
                {
                    href = xmlParser.Em("href");
                    // An href that does not start with "http" gets cmb prepended, so "Products"
                    // becomes cmb + "Products".
                    flag = href.StartsWith("http");
                    if(!flag)
                    {
                        href = cmb + href;
                    }
                    entry = new WorkspaceItem();
                    entry.I = href;
                    // qualifiedName is already unprefixed and is the last path segment, so exactly
                    // one of these three branches applies.
                    flag = !qualifiedName.ToLower().Equals("collection");
                    if(!flag)
                    {
                        entry.S = "EntitySet";
                    }
                    else
                    {
                        flag = !qualifiedName.ToLower().Equals("singleton");
                        if(!flag)
                        {
                            entry.S = "Singleton";
                        }
                        else
                        {
                            flag = !qualifiedName.ToLower().Equals("function-import");
                            if(!flag)
                            {
                                entry.S = "FunctionImport";
                            }
                        }
                    }
                    entries.Add(entry);
                }
            }
        }
        catch(System.Exception ex)
        {
            error = ex;
        }
    }

    /// <summary>
    /// End of an XML element. For a title inside one of the three entry kinds, the gathered text
    /// becomes D of the entry that entries.v() returns.
    /// </summary>
    public void W(string uri, string localName, string qualifiedName, bool isEmpty)
    {
        try
        {
            string lowerPath = currentPath.ToLower();
            WorkspaceItem entry;
            bool flag = !lowerPath.Equals("/service/workspace/collection/title") && !lowerPath.Equals("/service/workspace/singleton/title") && !lowerPath.Equals("/service/workspace/function-import/title");
            if(!flag)
            {
                entry = (WorkspaceItem)entries.v();
                entry.D = textBuffer;
            }
            flag = !(error == null);
            if(!flag)
            {
                // Drops the innermost name by cutting currentPath at its last '/' with XOv.v. This
                // is skipped once an error is recorded, matching M, which stops pushing then.
                currentPath = XOv.v(currentPath, 0, currentPath.LastIndexOf('/'));
            }
        }
        catch(System.Exception ex)
        {
            error = ex;
        }
        // Emptied in every case, so text from one element does not carry into the next.
        textBuffer = "";
    }

    /// <summary>
    /// Start of a JSON member or value. A non-empty name is pushed onto currentPath; an unnamed
    /// item directly inside /json/value or /json/d/entitysets adds a new entry.
    /// </summary>
    public void sc(string name)
    {
        try
        {
            WorkspaceItem entry;
            bool flag = !(error == null);
            if(!flag)
            {
                flag = name.Equals("");
                if(!flag)
                {
                    currentPath = currentPath + "/" + name;
                }
                // Example: each object in the array under "value" arrives with an empty name while
                // the path is "/json/value", so each one adds exactly one entry.
                flag = !currentPath.ToLower().Equals("/json/value") && !currentPath.ToLower().Equals("/json/d/entitysets") || !name.Equals("");
                if(!flag)
                {
                    entry = new WorkspaceItem();
                    entries.Add(entry);
                }
            }
        }
        catch(System.Exception ex)
        {
            error = ex;
        }
    }

    /// <summary>
    /// End of a JSON member or value. Depending on currentPath, it fills the entry that entries.v()
    /// returns from textBuffer, after XDz.Wj and C.
    /// </summary>
    public void EZ(string name)
    {
        try
        {
            WorkspaceItem entry;
            string url;
            bool flag = !currentPath.ToLower().StartsWith("/json/value/");
            if(!flag)
            {
                entry = (WorkspaceItem)entries.v();
                flag = !currentPath.ToLower().Equals("/json/value/name");
                if(!flag)
                {
                    entry.D = C(XDz.Wj(textBuffer));
                }
                else
                {
                    flag = !currentPath.ToLower().Equals("/json/value/kind");
                    if(!flag)
                    {
                        entry.S = C(XDz.Wj(textBuffer));
                    }
                    else
                    {
                        // A url that does not start with "http" gets cmb prepended, as XML hrefs
                        // do.
                        flag = !currentPath.ToLower().Equals("/json/value/url");
                        if(!flag)
                        {
                            url = C(XDz.Wj(textBuffer));
                            flag = url.StartsWith("http");
                            if(!flag)
                            {
                                url = cmb + url;
                            }
                            entry.I = C(XDz.Wj(url));
                        }
                    }
                }
            }
            else
            {
                // Under d/EntitySets, each unnamed string is both the name and, prefixed with cmb,
                // the link. Example: "Orders" gives href cmb + "Orders".
                flag = !currentPath.ToLower().Equals("/json/d/entitysets") || !name.Equals("");
                if(!flag)
                {
                    entry = (WorkspaceItem)entries.v();
                    entry.D = C(XDz.Wj(textBuffer));
                    entry.I = cmb + entry.D;
                }
            }
            // Only named members were pushed by sc, so only named members are popped here.
            flag = error != null || name.Equals("");
            if(!flag)
            {
                currentPath = XOv.v(currentPath, 0, currentPath.LastIndexOf('/'));
            }
        }
        catch(System.Exception ex)
        {
            error = ex;
        }
        textBuffer = "";
    }

    public void cd(int code, string text)
    {
    }

    public void cs(string name, int code, string text)
    {
    }

    public void cb(int code, string text)
    {
    }

    public void co(string name, string value)
    {
    }

    public void cG(string name, bool[] flags)
    {
    }

    public void a(string name, string prefix, string uri, string localName, string value, bool specified)
    {
    }

    public void cq(string name, int code, string text)
    {
    }

    /// <summary>
    /// Passes one column to the context after XDz.Wm. It does nothing once an error is recorded and
    /// captures its own failure.
    /// </summary>
    private void WriteValue(string name, string value)
    {
        try
        {
            bool flag = !(error == null);
            if(!flag)
            {
                value = XDz.Wm(value);
                context.rJ(name, value);
            }
        }
        catch(System.Exception ex)
        {
            error = ex;
        }
    }

    /// <summary>
    /// Ends the current output row through context.qp, following the same error rule as WriteValue.
    /// </summary>
    private void EndRow()
    {
        try
        {
            bool flag = !(error == null);
            if(!flag)
            {
                context.qp();
            }
        }
        catch(System.Exception ex)
        {
            error = ex;
        }
    }

    /// <summary>
    /// Walks source in order and compares each entry's D with string.CompareTo against the entries
    /// already placed. At the first placed entry whose D compares greater, the entry is handed to P
    /// with that index. If no placed D compares greater, the entry is appended with Add, so equal
    /// names are never placed ahead of each other. The work grows with the square of the entry
    /// count.
    /// </summary>
    private XIM SortByName(XIM source)
    {
        XIM sorted = new XIM();
        int sourceIndex, targetIndex;
        sourceIndex = 0;
        while(sourceIndex < source.w())
        {
            WorkspaceItem entry = (WorkspaceItem)source.R(sourceIndex);
            string name = entry.D;
            bool inserted = false;
            for(targetIndex = 0;targetIndex < sorted.w();targetIndex++)
            {
                WorkspaceItem other = (WorkspaceItem)sorted.R(targetIndex);
                if(name.CompareTo(other.D) < 0)
                {
                    sorted.P(entry, targetIndex);
                    inserted = true;
                    break;
                }
            }
            if(!inserted)
            {
                sorted.Add(entry);
            }
            sourceIndex++;
        }
        return sorted;
    }

    /// <summary>
    /// For "atom:title" the colon is at index 4, so XOv.l is called from index 5. A name without a
    /// colon is returned as given.
    /// </summary>
    private string StripPrefix(string name)
    {
        string result;
        bool flag = name.IndexOf(':') == -1;
        if(!flag)
        {
            result = XOv.l(name, name.IndexOf(':') + 1);
        }
        else
        {
            result = name;
        }
        return result;
    }
}
}
