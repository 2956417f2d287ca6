/*
 * Lists a Dropbox folder through the list_folder endpoint, following the returned cursor until the
 * service reports no more entries. The instance is its own row handler: the parser calls Hw for
 * the top-level response and for each entry, Hw updates cursor and hasMore and appends a WPB for
 * every tagged entry, and r returns the accumulated list. Because entries and cursor live on the
 * instance, each WTy serves one listing, which is why WTV.iq creates a new one each time.
 */
using System;
using System.IO.Compression;
using sys = System;

namespace rxo200P
{
    internal sealed class WTy : WB
    {
        public ked<WPB> r(WPX settings, string path)
        {
            bool recursive = LF.Cf(settings.U("IncludeSubdirectories"), false);
            path = TrimPath(path); // ensure a leading '/' and drop a trailing one
            Wi http = WTj.t(settings, false);
            string url;
            bool more;

            do
            {
                url = "https://api.dropboxapi.com/2/files/list_folder";
                ee body = new ee();
                // The first request sends the path and the recursive flag; later ones post only
                // the cursor to the continue endpoint.
                more = (cursor != null);
                if (more)
                {
                    url += "/continue";
                    body.t("/json/cursor", cursor, WR<Wc>.Y);
                } else {
                    body.t("/json/path", path, WR<Wc>.Y);
                    body.t("/json/recursive", LF.oC(recursive).ToLower(), WR<Wc>.ajd);
                }

                http.Av(url);

                WN parser = new WN(settings.n());
                parser.e(this);
                ked<string> rows = new ked<string>();
                // Both the response root and each item under entries are delivered to Hw.
                rows.Add ("/json/");
                rows.Add ("/json/entries/");
                parser.c(rows);

                WyT call = new WyT(http, parser);
                call.W(body.ToString());

                try
                {
                    call.I();
                } 
                catch (HB e)
                {
                    string message = LF.jQ(e);
                    // A path naming a file answers not_folder; clearing hasMore ends the loop and
                    // returns whatever was collected, while other errors propagate.
                    bool notFolder = message.Contains("not_folder");
                    if (notFolder)
                    {
                        hasMore = false;
                    } else {
                        throw e;
                    }
                } finally {
                    // The call is released on every pass, including failing ones.
                    call.m();
                }

                more = (hasMore && cursor != null);
            } while (more);

            return entries;
        }

        public void Hw(iVj row)
        {
            iBq values = row.Ka();
            cursor = values.bP("cursor");
            hasMore = LF.Cf(values.bP("has_more"), false);
            
            bool isEntry = values.bP(".tag") != null;
            if (isEntry)
            {
                bool isFolder = values.bP(".tag").Equals("folder");
                // A missing server_modified gives -1; path_lower becomes the WPB path and
                // path_display the name, both without the leading slash.
                long modified = !LF.Sk(values.bP("server_modified")) ? HT.h(values.bP("server_modified")).ey () : -1L;
                entries.Add (new WPB (1, StripLeadingSlash(values.bP("path_lower")), 
                    StripLeadingSlash(values.bP("path_display")), !isFolder, modified));
            }
        }

        /// <summary>
        /// For "docs/" the path becomes "/docs", and "/" becomes the empty string, before LF.Cp is
        /// applied.
        /// </summary>
        private static string TrimPath(string path)
        {
            bool check = LF.Sk(path);
            if (!check)
            {
                check = path[0] != '/';
                if (check)
                {
                    path = "/" + path;
                }

                check = path[path.Length-1] == '/';
                if (check)
                {
                    path = path.Substring(0, path.Length-1);
                }
            }
            
            string result = LF.Cp(path, "");
            return result;
        }

        private static string StripLeadingSlash(string path)
        {
            bool leading = path.StartsWith("/");
            if (leading)
            {
                path = path.Substring(1);
            }
            
            string result = path;
            return result;
        }

        private readonly ked<WPB> entries = new ked<WPB> ();
        
        private string cursor = null;
        private bool hasMore = false;
    }
}
