/*
 * Reads objects from a bucket-based storage service over HTTP with a bearer token, where a path's
 * first segment names the bucket and the rest names the object or prefix. iE streams one object
 * into the shared sink; iq pages through the object list, feeding each row to an ObjectCollector
 * that builds WPB entries. OO and Ov signal the sink and then act on the last download, if there
 * was one.
 */
using System;

namespace rxo200P
{
internal class WTq : WMc
{
    private readonly WPX settings;
    private readonly WPg sink;
    private iP download;

    public WTq(WPX settings, WPg sink)
    {
	    this.settings = settings;
    	this.sink = sink;

        bool present = this.settings != null;
        if (present)
        {
            iBq properties = this.settings.p();
            // Registers /json/error/message and /json/error/code with LF.Pl on the settings'
            // properties before any request is made.
            LF.Pl(properties, new string[] { "/json/error/message" }, new string[] { "/json/error/code" });
        }
    }

    public void iE(WPB file)
    {
        string objectName = "";
        string bucket = "";

        string path = file.X ();
        int slash = path.IndexOf("/");
        
        bool split = slash != -1;
        if (split)
        {
	        // Splits at the first slash: "photos/trip/a.jpg" gives bucket "photos" and object
	        // "trip/a.jpg", each passed through Wyj.d before entering the URL.
	        bucket = path.Substring(0, slash);
	        objectName = path.Substring(slash + 1);
        }

        string url = WyB.X + "/" + Wyj.d(bucket) + "/o/" + Wyj.d(objectName) + "?alt=media";

        Wi http = new Wi(settings.p());
        download = new iP(http);
        http.k("Bearer " + settings.U("token"));
        http.Ap(10000000);
        http.Av(url);
               
        download.p(sink);
        download.j();
    }

    public WPB[] iq(WPB folder)
    {
        string prefix = null;
        string bucket = "";
        
        string path = folder.X ();
        int slash = path.IndexOf("/");
        
        bool split = slash != -1;
        if (split)
        {
	        bucket = path.Substring(0, slash);
	        prefix = path.Substring(slash + 1);
        } else {
	        // A path with no slash is the bucket itself, listed without a prefix.
	        bucket = path;
        }

        ObjectCollector collector = new ObjectCollector (bucket, prefix);
                
        string pageToken = null;
        do {
	        // The query is rebuilt on each pass so that only the current pageToken is sent; the
	        // first pass sends none.
	        ked<ON> query = new ked<ON> ();
	        query.Add(new ON("prettyPrint", "false"));
        	query.Add(new ON("fields", "items(name,updated),nextPageToken"));
        	query.Add(new ON("project", settings.U("ProjectId")));

            bool add = !LF.Sk(prefix);
            if (add)
            {
                query.Add(new ON("prefix", prefix));
            }

            add = pageToken != null;
            if (add)
            {
                query.Add(new ON("pageToken", pageToken));
            }

            string url = WyB.X + "/" + bucket + "/o" + Mc.A(query);
            // Paging ends once a response gives no next page token.
            pageToken = FetchPage(settings, url, "/json/items", collector);
        } while (!LF.Sk(pageToken));

		WPB[] result = collector.Results().F(typeof(WPB));
        return result;
    }
    
    public void OO()
    {
        sink.F();

        bool active = download != null;
        if (active)
        {
            download.X();
        }
    }
    
    public void Ov()
    {
        sink.r();
        
        bool active = download != null;
        if (active)
        {
            download.g();
        }
    }

    public static int[] Q()
    {
        int[] sources = new int[] { 20 };
        return sources;
    }

    /// <summary>
    /// Sends a GET to url, hands every row found under rowPath to handler, and returns parser.W(),
    /// which iq uses as the next page token.
    /// </summary>
    private static string FetchPage(WPX settings, string url, string rowPath, WB handler)
    {
        Wi http = new Wi(settings.p());
        http.Av(url);
        http.k("Bearer " + settings.p().bP("token"));
        http.n("application/json");
        http.ld("application/json");

        string response = new WF().m(new iP(http), "GET");

        WN parser = new WN(settings.n());
        parser.t("/json/nextPageToken");
        parser.I(false);
        parser.d(rowPath);
        parser.e(handler);
        parser.A(response);

        string nextToken = parser.W();
        return nextToken;
    }

    private sealed class ObjectCollector : WB
    {
        private readonly string bucket;
        private readonly string prefix;
        private readonly ked<WPB> items = new ked<WPB>();
        private bool exactMatch = false;

        public ObjectCollector(string bucket, string prefix)
        {
            this.bucket = bucket;
            this.prefix = prefix;
        }

        public void Hw(iVj row)
        {
            iBq values = row.Ka();

            string name = values.bP("name");
            // For "a/b/c.txt" the short name is "c.txt"; a folder marker "a/b/" trims to "a/b", so
            // its short name is "b" and isFile is false.
            int slash = name.TrimEnd('/').LastIndexOf('/');
            bool isFile = !name.EndsWith("/");
            string shortName = (slash != -1 ? name.Substring(slash + 1) : name).TrimEnd('/');

            // A missing updated value gives -1.
            long modified = !LF.Sk(values.bP("updated")) ? HT.h(values.bP("updated")).ey() : -1;

            // Records that some file's full name matched the prefix under LF.CY.
            bool match = isFile && LF.CY(prefix, name);
            if (match)
            {
                exactMatch = true;
            }

            items.Add(new WPB(20, bucket + "/" + name, shortName, isFile, modified));
        }

        public ked<WPB> Results()
        {
            ked<WPB> result;

            // When the only item is the file that matched the prefix, an empty list is returned,
            // so listing a path that names a single object yields no entries.
            bool single = exactMatch && items.EL() == 1;
            if (single)
            {
                result = new ked<WPB>();
            } else {
                result = items;
            }

            return result;
        }
    }
}
}
