/*
 * Defines operations that each run through Exec(RSBContext). Each one reads named inputs,
 * configures a connection object and makes one or more calls on it, then writes outputs and pushes
 * result items to the context. Most follow one error pattern: a Qud is passed to Qun.SK and then
 * Qun.D, while any other RSBException is passed to Qun.SK and rethrown. Classes that also
 * implement Qf, Qvi, Qvv, Qvu or Qvy hand themselves to their connection. In QES the callback
 * reads a field Exec set, and in QEa, QEb and QEf the callbacks set fields that Exec reads after
 * the connection call, so the order of flag changes and calls in Exec decides how each row is
 * handled. ListColumn holds one column's description for QEf and sorts by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MelmeTro;

namespace dwo220T
{
    /// <summary>
    /// Copies one document from the library named by "library" to the one named by "newlibrary",
    /// optionally under a new name. Exec resolves both locations with Qun.Sj, then takes one of two
    /// paths chosen by Wv.wq on the two trimmed site URLs. When that returns false, the document
    /// goes through a temporary local file: KK reads it from the source and F sends it to the
    /// destination. Otherwise a single conn.U call gets the source name and the destination list
    /// and name.
    /// </summary>
    class QEP : RSBOperation, Qvi
    {
        RSBContext currentContext; public void Exec(RSBContext context)
        {
            currentContext = context;

            Qkg conn = new Qkg(this);
            Qun.F(context, conn);
            // When Wv.a() is true, the operation throws a SharePointException before any location
            // is resolved or any input is read for the copy.
            if (Wv.a())
                throw Qnk.r("SharePointException", "This operation is not supported in the GAE platform.", new object[0]);

            Qun.J("library", context);
            Qun.J("newlibrary", context);

            try
            {
                String sSiteURL     = context.GetInput("siteurl");
                String sDocumentName    = context.GetInput("documentname");
                // If Wv.gm is true for newdocumentname, the copy keeps the source name:
                // documentname "a.docx" with no new name targets "a.docx" in the new library.
                String sNewDocName  = (Wv.gm(context.GetInput("newdocumentname"))) ? sDocumentName : context.GetInput("newdocumentname");

                QuM Source      = Qun.Sj(sSiteURL, context.GetInput("library"), sDocumentName);
                QuM Destination = Qun.Sj(sSiteURL, context.GetInput("newlibrary"), sNewDocName);
                // sSiteURL is replaced here by the resolved source URL and keeps any trailing
                // slash, because the trim below writes only to Source.g. The later ID lookup
                // passes this untrimmed value to Qun.Sj.
                sSiteURL = Source.g;
                String sDestinationURL = Destination.g;
    
                //cut off ending '/' in URLs
                Source.g      = (sSiteURL.EndsWith("/")) ? sSiteURL.Remove(sSiteURL.Length - 1, 1) : sSiteURL;
                // Only one trailing slash is dropped: "x/site/" becomes "x/site", while "x/site//"
                // becomes "x/site/". Both trims happen before the branch comparison, so both
                // compared values have had the same treatment.
                Destination.g = (sDestinationURL.EndsWith("/")) ? sDestinationURL.Remove(sDestinationURL.Length - 1, 1) : sDestinationURL;

                conn.t(Source.g);
                conn.KN(Source.a);
                // This result path serves the temp-file branch. The other branch calls IW(true)
                // and replaces it with a path carrying soap: prefixes and wildcards.
                conn.Ih("Envelope/Body/GetListItemsResponse/GetListItemsResult/listitems/rs:data/z:row/*/");
    
                if (!Wv.wq(Source.g, Destination.g))
                {
                    // The name joins the folder from G with a fresh GUID, for example
                    // EvdeFen.Temp<guid>.bak, so two copies running at once get different files.
                    String sTmpFile = Wv.e(G(), "EvdeFen.Temp" + System.Guid.NewGuid().ToString() + ".bak");
                    try{
                        conn.G(sTmpFile);
                        conn.KK(Source.f);
    
                        // The source read above and the destination write below share one
                        // connection, so t and KN are set again with the destination parts before
                        // F sends the temp file.
                        conn.t(Destination.g);
                        conn.KN(Destination.a);
                        conn.F(Destination.f);
                    }
                    catch (System.Exception exc){
                        // The error is passed to Qun.SK and wrapped in Wg. The outer catch then
                        // passes the wrapper to Qun.SK and Qun.D again.
                        Qun.SK(context, conn, exc);
                        throw new Wg(exc);
                    }
                    finally{ 
                        // Because it sits in finally, this check on the temp path runs whether the
                        // transfer returned or threw, and before the outer catch sees any error.
                        PuE tmpFile = new PuE(sTmpFile);  
                        if (tmpFile.fd()) tmpFile.fn();
                    }
                    
                }
                else
                {
                    conn.IW(true);
                    conn.Ih("soap:Envelope/soap:Body/GetListItemsResponse/*/*/rs:data/z:row/*/");
    
                    conn.U(Source.f, Destination.a, Destination.f);
                }

                // result is set to "true" right after the copy. A later failure of the ID lookup
                // does not change it.
                Qun.r(context, conn);
                context.SetOutput("result", "true");     
                
                // The extra outputs below are produced only when ReturnID passes both checks.
                // Otherwise only result and the pushed message are output.
                if (!Wv.gm(context.GetInput("ReturnID")) && Wv.wq(context.GetInput("ReturnID"), "true") )
                {
                    // Every attribute of the first row in conn.u becomes an output under its own
                    // name, and document_name is also copied to FileRef. Rows after the first are
                    // ignored.
                    if (conn.u.Pj() > 0)
                    {
                        RSBItem item = conn.u.wj(0);
                        foreach (String sKey in item.ListAttrs())
                        {
                            if (Wv.wq("document_name", sKey))
                                context.SetOutput("FileRef", item.GetAttr(sKey));
                            context.SetOutput(sKey, item.GetAttr(sKey));
                        }
                    }

                    // retrieve ItemID
                    try
                    {
                        // The ID lookup resolves against the "newlist" input rather than
                        // "newlibrary", using the untrimmed site URL and the new document name.
                        QuM newListInfo  = Qun.Sj(sSiteURL, context.GetInput("newlist"), sNewDocName);
                        conn.KN(newListInfo.a);
                        conn.Kw(newListInfo.f);
                        if (conn.u.Pj() > 0)
                            context.SetOutput("ID", conn.u.wj(0).GetAttr("ows_id"));
                    }
                    catch (System.Exception curEx)
                    {
                        context.SetOutput("ID", "");
                        Qun.SK(context, conn, curEx);
                    }

                    Qun.r(context, conn);
                }

                // This message is pushed only when every step above returned. Any exception goes
                // to the outer catch, and nothing is pushed here.
                context.PushItem("Successfully copied the document from document library " + context.GetInput("library") + " to new document library " + context.GetInput("newlibrary"), null);
            }
            catch (System.Exception ex)
            {
                Qun.SK(context, conn, ex);
                Qun.D(context, ex);
            }
        }
        private static string G()
        {
            string result = System.IO.Path.GetTempPath();
            return result;
        }


        public string Info()
        {
            string docs = "";
            return docs;

        }

        public void d(string name, string path, string author, string editor, string created, string modified, string type, bool isFolder){}
        public void i(string name, string path, string url, long size, string modified, string type){}
    }
    /// <summary>
    /// Takes a URL and passes a list name and a display name, both taken from the URL's path
    /// tokens, to conn.U and conn.J. A non-empty list input overrides the list name taken from the
    /// URL.
    /// </summary>
    class QEQ : RSBOperation
    {

        public void Exec(RSBContext context)
        {
            Qkr conn = new Qkr(this);
			Qun.F(context, conn);

            // On the branch where Wv.a() is true, Wv.Ix runs first and the connection then gets
            // UsePlatformHTTPClient=true. The other operations here repeat this step.
            if(Wv.a()){
				Wv.Ix(context, null);
				conn.F("UsePlatformHTTPClient=true");
			}    

            // get HTTP Cookies if any
            String cookieName = conn.F("HttpCookies");
            // The value read back from the HttpCookies setting is written back only when Wv.gm is
            // false for it.
            if (!Wv.gm(cookieName))
            {
                conn.F("HttpCookies=" + cookieName);
            }

            String sUrl  = context.GetInput("url");
            String sList = Wv.wf(context.GetInput("list"), "");

            String sDisplayName = "";
            if (!Wv.gm(sUrl))
            {
                // Tokens are counted from the end, so the number of leading segments does not
                // matter. For tokens [a, b, c, d, e] (length 5), the list is b and the display
                // name is d. The last token is never used.
                String[] tokens = Wv.IU(sUrl, true, "/");

                // With three tokens, the index length minus 4 would be -1. Such URLs are rejected,
                // with the URL in the message.
                if (tokens.Length < 4) {
					throw Qnk.r("SharePointException", "Invalid URL: {0}", new object[]{sUrl});
			    }

                // Only an exact empty string triggers the URL fallback. sList comes from Wv.wf of
                // the list input with "" as the second argument.
                if (sList == "") {
					sList = tokens[tokens.Length - 4];
				}

                sDisplayName = (tokens[tokens.Length - 2]);
            }
            else
            {
                throw Qnk.r("SharePointException", "URL is null or empty.", new object[0]);
            }

        // A Qud goes to Qun.SK and then Qun.D. Any other RSBException goes to Qun.SK and is
        // rethrown unchanged, so the outputs below are skipped.
        try{
			conn.U(sList);
			conn.J(sDisplayName, sUrl);
		}catch (Qud e ) {
			Qun.SK(context, conn, e);
			Qun.D(context, e);
		}catch (MelmeTro.RSBException iEx) {
			Qun.SK(context, conn, iEx);
			throw;
		}


            Qun.r(context, conn); 
            context.SetOutput("result", "Success");
            context.PushItem();
   
        }
        /// <summary>
        /// Info returns whatever the virtual O returns, an empty string here, so a subclass can
        /// override O to change it.
        /// </summary>
        public string Info()
        {
            string docs = this.O();
            return docs;

        }
        protected internal virtual string O()
        {
            string docs = "";
            return docs;

        }
        protected internal virtual string  D()
        {
            string docs = "";
            return docs;

        }
    }

    /// <summary>
    /// Deletes the document or folder named by the path input from the library on the given site.
    /// The location is resolved with Qun.Sj, and its parts go to t, KN and Kp in that order.
    /// </summary>
    class QEr : RSBOperation, Qvi
    {
        RSBContext currentContext; public void Exec(RSBContext context)
        {
            currentContext = context;

            Qkg conn = new Qkg(this);
            Qun.F(context, conn);
            if (Wv.a())
            {
                Wv.Ix(context, null);
                conn.WD("UsePlatformHTTPClient=true");
            }
            Qun.J("library", context);
			QuM Location = Qun.Sj
				(context.GetInput("siteurl"), context.GetInput("library"), context.GetInput("path"));
            try{
				conn.t(Location.g);
				conn.KN(Location.a);
				conn.Kp(Location.f);
			}catch (Qud fEx) {
				Qun.SK(context, conn, fEx);
				Qun.D(context, (System.Exception)fEx);
			}catch (MelmeTro.RSBException rEx) {
				Qun.SK(context, conn, rEx);
				throw;
			}


            Qun.r(context, conn);

            // rss:guid joins library and path with one slash: library "Docs" and path "a/b.txt"
            // give "Docs/a/b.txt".
            context.SetOutput("rss:guid",
                context.GetInput("library") + "/" + context.GetInput("path"));
            context.SetOutput("result", "true");
            context.PushItem("Successfully deleted document (or folder) from the document library " + context.GetInput("library"), null);
        }
        public string Info()
        {
            string docs = "";
            return docs;

        }
        public void d(string name, string path, string author, string editor, string created, string modified, string type, bool isFolder){}
        public void i(string name, string path, string url, long size, string modified, string type){}
    }
    /// <summary>
    /// Registers itself with the connection through Ir, then passes the name input to connection.G.
    /// The Qf callback ln then emits the name with one affected row.
    /// </summary>
    class QEx : RSBOperation, Qf
    {


        Quy connection; public void Exec(RSBContext context)
        {
            connection = new Quy();
            Qun.F(context, connection);
            if(Wv.a()){
				Wv.Ix(context, null);
				connection.WD("UsePlatformHTTPClient=true");
			}    
            Qun.J("name", context);
            try{
				connection.Ir(this);
				connection.G(context.GetInput("name"));
			}catch (Qud e ) {
				Qun.SK(context, connection, e);
				Qun.D(context, (System.Exception)e);
			}catch (MelmeTro.RSBException iEx) {
				Qun.SK(context, connection, iEx);
				throw;
			}


            Qun.r(context, connection);

        }
        public string Info()
        {
            string docs = "";
            return docs;

        }
        public void ln(RSBContext context)
        {
            context.SetOutput("name", context.GetInput("name"));
            context.SetOutput("@affectedrows", "1");
            context.PushItem();
        }
    }
    /// <summary>
    /// Updates list items in one of two modes, chosen by the itemcount input. With itemcount, it
    /// builds that many items whose fields are named by the fieldname inputs. Without it, it builds
    /// one item holding ID and, if given, FileRef. After the items are built, Ir registers this
    /// object, the result path is set and b() sends the request. ln then reports each result row,
    /// using itemCount to tell which mode ran.
    /// </summary>
    class QES : RSBOperation, Qf
    {

        RSBContext currentContext; public void Exec(RSBContext context)
        {
            currentContext = context;

            Qkr conn = new Qkr(this);
            Qun.F(context, conn);
            if(Wv.a())
            {   
				Wv.Ix(context, null);
				conn.F("UsePlatformHTTPClient=true");
			}    
            Qun.J("list", context);
            Qun.J("itemid", context);

            try{
				
				conn.U(context.GetInput("list"));
				// ContinueOnError is passed through only when the continueonerror input is given,
				// and its text goes into the setting unchanged.
				if (!Wv.gm(context.GetInput("continueonerror"))) {
					conn.F("ContinueOnError=" + context.GetInput("continueonerror"));
				}
				
				if (!Wv.gm(context.GetInput("itemcount")))
				{
				// Setting itemCount here is what switches ln into per-row reporting. In
				// single-item mode it stays -1.
				itemCount = Wv.gh(context.GetInput("itemcount"));
				for (int i = 0; i < itemCount; i++)
				{
					conn.L();
					// Each item is sized to the number of fieldname inputs, and the inner loop
					// then runs up to conn.a(i).
					conn.O(i, context.GetInputCount("fieldname"));
                    for (int j = 0; j < conn.a(i); j++) {

                        conn.r(i, j);

						String sFieldName = context.GetInput("fieldname", j);
						conn.M(i, sFieldName);
						// A field is read from its attr_-prefixed input when the input item lists
						// attributes under that name. For example, fieldname "Title" reads
						// "attr_Title" if it is present, else "Title".
						if (context.GetInputItem().ListAttrs("attr_" + sFieldName).Length > 0) {
							sFieldName = "attr_" + sFieldName;
						}

						// The value comes from index i of that input, so each field input carries
						// one value per item. With itemcount 3, Title is read at indexes 0, 1 and
						// 2.
						String sValue = context.GetInput(sFieldName, i);
						conn.b(i, sValue);
					}
				}
				}
				else
				{
                conn.L();
                // The single item is addressed as conn.I() minus one, right after conn.L(). It is
                // given one field, ID, at position 0.
                Int32 itemIndex = conn.I() - 1;
                conn.O(itemIndex, 1);

                conn.r(itemIndex, 0);

                conn.M(itemIndex, "ID");
                conn.b(itemIndex, context.GetInput("itemid"));

                if (!Wv.gm(context.GetInput("fileref")))
                {

                    // When fileref is given, the item is resized to two fields and FileRef goes to
                    // position 1, after ID.
                    conn.O(itemIndex, 2);

                    conn.r(itemIndex, 1);

                    conn.M(itemIndex, "FileRef");
                    conn.b(itemIndex, context.GetInput("fileref"));
                }
				}

				
                conn.Ir(this);
                conn.Ih("/soap:Envelope/soap:Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result");
                conn.b();

            }catch (Qud e ) {
				Qun.SK(context, conn, e);
				// In batch mode, a Qud whose H() is 909 is only passed to Qun.SK, and Qun.r still
				// runs afterwards. Every other Qud also reaches Qun.D.
				if(!Wv.gm(context.GetInput("itemcount")) && e.H() == 909){
				}else{
					Qun.D(context, (System.Exception)e);
				}
			}catch (MelmeTro.RSBException iEx) {
				Qun.SK(context, conn, iEx);
				throw;
			}


            Qun.r(context, conn);

        }
        public string Info()
        {
            string docs = "";
            return docs;

        }
        /// <summary>
        /// -1 marks single-item mode; any value from 0 upward means itemcount was given.
        /// </summary>
        private Int32 itemCount = -1;
        
        public void ln(RSBContext context)
        {
            RSBItem CurrentOutItem = context.GetOutputItem();

            if (itemCount > -1)
            {
                if (Wv.gm(CurrentOutItem.GetAttr("errortext")))
                {
                    context.SetOutput("Success", "true");
                }
                else
                {

                    context.SetOutput("Success", "false");
                    context.SetOutput("ErrorMessage", CurrentOutItem.GetAttr("errortext"));
                }

            }
            else
            {
                if (!Wv.gm(CurrentOutItem.GetAttr("errortext")))
                {
                    throw new MelmeTro.RSBException("400", CurrentOutItem.GetAttr("errortext"));
                }

                context.SetOutput("@affectedrows", "1");
            }
            context.SetOutput("id", context.GetInput("itemid"));
            context.PushItem();

        }



    }
    /// <summary>
    /// Passes the list input to CurrentConnection.H and, unless an exception escapes, outputs
    /// result "Success" and pushes one item.
    /// </summary>
    class QEW : RSBOperation
    {

        public void Exec(RSBContext context)
        {
            QkW CurrentConnection = new QkW(this);
            Qun.F(context, CurrentConnection);
            if(Wv.a())
            {Wv.Ix(context, null);
					CurrentConnection.WD("UsePlatformHTTPClient=true");
				}    
            Qun.J("list", context);
            try
            {
                CurrentConnection.H(context.GetInput("list"));
            }
            catch (Qud e)
            {
                Qun.SK(context, CurrentConnection, e);
                Qun.D(context, (System.Exception)e);
            }
            catch (RSBException iEx)
            {
                Qun.SK(context, CurrentConnection, iEx);
                throw;
            }


            Qun.r(context, CurrentConnection);
            context.SetOutput("result", "Success");
            context.PushItem();

        }

        public string Info()
        {
            string docs = "";
            return docs;

        }
    }
    /// <summary>
    /// Deletes one column from a list in three passes over one connection, and ln tells the passes
    /// apart by two flags. First, U() runs while rows_to_check_first is true, and ln looks for a
    /// row whose title matches the list. Next, O(list) runs with is_Column true, and ln looks for
    /// the column. Finally, both flags are false, the delete request is built and r(list) sends it,
    /// and ln turns each result row into a Result output. A missing list or column throws with code
    /// "500" before anything is sent.
    /// </summary>
    class QEa : RSBOperation, Qf
    {

        RSBContext currentContext; public void Exec(RSBContext context)
        {
            currentContext = context;

            CurrentConnection = new QkW(this);
            Qun.F(context, CurrentConnection);
            CurrentListName = context.GetInput("list");
            ColumnName = context.GetInput("ColumnName");
            // Ir is called before U(), so the rows of the first pass reach ln while
            // rows_to_check_first is still true.
            CurrentConnection.Ir(this);
            CurrentConnection.U();
            if (!listFound)
            {
                throw Qnk.r("500", "The list {0} was not found.", new string[] { CurrentListName });
            }
            // The flags are switched before O, so rows from the column listing take the is_Column
            // branch of ln instead of the title check.
            rows_to_check_first = false;
            is_Column = true;
            CurrentConnection.O(CurrentListName);

            if (!columnFound)
            {
                throw Qnk.r("500", "The {0} column is not found.", new string[] { ColumnName });
            }

            // With is_Column cleared before the update, ln takes its last branch for the result
            // rows.
            is_Column = false;
            CurrentConnection.b();

            // The delete request holds one field at index 0, named by the ColumnName input as
            // given, not by the name matched on the server.
            CurrentConnection.wZ(0, ColumnName);
            CurrentConnection.qu(0, ColumnName);
            CurrentConnection.qX(0, 1);
            CurrentConnection.Ih("/Envelope/Body/UpdateListResponse/UpdateListResult/Results/DeleteFields");

            try
            {
                CurrentConnection.r(CurrentListName);
            }
            catch (Qud e)
            {
                Qun.SK(context, CurrentConnection, e);
                Qun.D(context, (System.Exception)e);
            }
            catch (RSBException iEx)
            {
                Qun.SK(context, CurrentConnection, iEx);
                throw;
            }
        }

        /// <summary>
        /// Set only by ln; Exec reads them after U() and O() return and throws when either is still
        /// false.
        /// </summary>
        private Boolean columnFound = false;
        private Boolean listFound = false;

        private String ColumnName = "";
        private String CurrentListName = "";

        internal QkW CurrentConnection = null;

        public string Info()
        {
            string docs = null;
            return docs;

        }

        /// <summary>
        /// Starts true, so rows that arrive before Exec's first flag switch are treated as list
        /// rows.
        /// </summary>
        private Boolean rows_to_check_first = true;
        private Boolean is_Column = false;

        public void ln(RSBContext context)
        {
            RSBItem CurrentOutItem = context.GetOutputItem();


            if (rows_to_check_first)
            {
                if (!listFound && Wv.wq(CurrentListName, CurrentOutItem.GetAttr("title")))
                {
                    // A list with a matching title was found on the server
                    listFound = true;
                }
            }
            else if (is_Column)
            {
                // The name tested is Wv.wf of the row's colname and displayname, compared with
                // ColumnName by Wv.IO with true. Once the flag is set, later rows are not tested.
                if (!columnFound && Wv.IO(Wv.wf(CurrentOutItem.GetAttr("colname"),
                    CurrentOutItem.GetAttr("displayname")), ColumnName, true))
                {
                    // A column with a matching name was found on the server
                    columnFound = true;
                }
            }
            else
            {
                // failed is computed before the row's attributes are cleared. The pushed row then
                // carries only Result, "Failed" or "Success".
                bool failed = Wv.IO(CurrentOutItem.GetAttr("method.errortext"), "failed", true);

                // Clean row first
                CurrentOutItem.ClearAttrs("*");
                CurrentOutItem.SetKeyIndex(new PkQ());
                if (failed)
                    context.SetOutput("Result", "Failed");
                else
                    context.SetOutput("Result", "Success");
                context.PushItem();
            }
        }

    }
    /// <summary>
    /// Passes the name input to connection.Ix and reports one affected row. This operation pushes
    /// its output before calling Qun.r.
    /// </summary>
    class QEo : RSBOperation
    {

        Quy connection; public void Exec(RSBContext context)
        {
            connection = new Quy();
            Qun.F(context, connection);
            if(Wv.a())
            {
				Wv.Ix(context, null);
				connection.WD("UsePlatformHTTPClient=true");
			}    
            Qun.J("name", context);
            try
            {
                connection.Ix(context.GetInput("name"));
            }
            catch (Qud e)
            {
                Qun.SK(context, connection, e);
                Qun.D(context, (System.Exception)e);
            }
            catch (RSBException iEx)
            {
                Qun.SK(context, connection, iEx);
                throw;
            }

            context.SetOutput("@affectedrows", "1");
            context.SetOutput("name", context.GetInput("name"));
            context.PushItem();

            Qun.r(context, connection);
        }
        public string Info()
        {
            string docs = "";
            return docs;

        }
    }
    class QEC : RSBOperation, Qvv
    {

        Quy connection; RSBContext currentContext; public void Exec(RSBContext context)
        {
            currentContext = context;

            connection = new Quy(this);
            Qun.F(context, connection);
            if(Wv.a())
            {
                Wv.Ix(context, null);
                connection.WD("UsePlatformHTTPClient=true");
            }
            Qun.J("loginname", context);
            try
            {
                connection.II(context.GetInput("loginname"));
            }
            catch (Qud e)
            {
                Qun.SK(context, connection, e);
                Qun.D(context, (System.Exception)e);
            }
            catch (RSBException iEx)
            {
                Qun.SK(context, connection, iEx);
                throw;
            }

            context.SetOutput("@affectedrows", "1");
            context.SetOutput("loginname", context.GetInput("loginname"));
            context.PushItem();

            Qun.r(context, connection);
        }
        public string Info()
        {
            string docs = "";
            return docs;

        }
        public void wj(int index, string value){}
        public void Z(string name, string title, string email, string login, string notes){}
        public void f(string name, bool isDomainGroup, string email, string login, long id, string description){}
        public void n(string name, string title, bool isSiteAdmin, bool isDomainGroup, string email, string login, string notes, string sid){}
    }
    /// <summary>
    /// Passes group and then loginname to connection.e, then reports Result "True" with the login
    /// name.
    /// </summary>
    class QEi : RSBOperation, Qvv
    {

        Quy connection; RSBContext currentContext; public void Exec(RSBContext context)
        {
            currentContext = context;

            connection = new Quy(this);
            Qun.F(context, connection);
            if (Wv.a())
            {
                Wv.Ix(context, null);
                connection.WD("UsePlatformHTTPClient=true");
            }
            Qun.J("loginname", context);
            Qun.J("group", context);
            try
            {
                connection.e(context.GetInput("group"), context.GetInput("loginname"));
            }
            catch (Qud e)
            {
                Qun.SK(context, connection, e);
                Qun.D(context, (System.Exception)e);
            }
            catch (RSBException iEx)
            {
                Qun.SK(context, connection, iEx);
                throw;
            }

            context.SetOutput("loginname", context.GetInput("loginname"));
            context.SetOutput("Result", "True");
            context.PushItem();

            Qun.r(context, connection);
        }
        public string Info()
        {
            string docs = "";
            return docs;

        }
        public void wj(int index, string value){}
        public void Z(string name, string title, string email, string login, string notes){}
        public void f(string name, bool isDomainGroup, string email, string login, long id, string description){}
        public void n(string name, string title, bool isSiteAdmin, bool isDomainGroup, string email, string login, string notes, string sid){}
    }
    /// <summary>
    /// Passes role and then loginname to connection.z, then reports Result "True" with the login
    /// name.
    /// </summary>
    class QEd : RSBOperation, Qvv
    {

        Quy connection; RSBContext currentContext; public void Exec(RSBContext context)
        {
            currentContext = context;

            connection = new Quy(this);
            Qun.F(context, connection);
            if(Wv.a())
            {Wv.Ix(context, null);
					connection.WD("UsePlatformHTTPClient=true");
				}    
            Qun.J("role", context);
            Qun.J("loginname", context);
            try
            {
                connection.z(context.GetInput("role"), context.GetInput("loginname"));
            }
            catch (Qud e)
            {
                Qun.SK(context, connection, e);
                Qun.D(context, (System.Exception)e);
            }
            catch (RSBException iEx)
            {
                Qun.SK(context, connection, iEx);
                throw;
            }

            context.SetOutput("loginname", context.GetInput("loginname"));
            context.SetOutput("Result", "True");
            context.PushItem();

            Qun.r(context, connection);
        }
        public string Info()
        {
            string docs = "";
            return docs;

        }
        public void wj(int index, string value){}
        public void Z(string name, string title, string email, string login, string notes){}
        public void f(string name, bool isDomainGroup, string email, string login, long id, string description){}
        public void n(string name, string title, bool isSiteAdmin, bool isDomainGroup, string email, string login, string notes, string sid){}
    }
    /// <summary>
    /// Deletes the view given by viewid from the list input through RD(). Qun.r, the result and the
    /// message are inside the try, so they are reached only if RD() returns. The list input is read
    /// without a Qun.J call.
    /// </summary>
    class QEH : RSBOperation, Qvu
    {

        RSBContext currentContext; public void Exec(RSBContext context)
        {
            currentContext = context;

            Qki conn = new Qki(this);
            Qun.F(context, conn);
            if(Wv.a())
            {Wv.Ix(context, null);
					conn.WD("UsePlatformHTTPClient=true");
				}    
            Qun.J("viewid", context);
            conn.b(context.GetInput("list"));
            conn.I(context.GetInput("viewid"));
            try
            {
                conn.RD();
                Qun.r(context, conn);
                context.SetOutput("result", "true");
                context.PushItem("Successfully deleted the view.", null);
            }
            catch (System.Exception ex)
            {
                Qun.SK(context, conn, ex);
                Qun.D(context, ex);
            }
        }

        public string Info()
        {
            string docs = "";
            return docs;

        }
        public void wT(Int32 index, string value){}
        public void lu(string viewId, string name, string url, string type, bool isDefault){}

    }
    /// <summary>
    /// Finds the list's default view and outputs its columns as ViewColumns. RF() lists the views,
    /// and the callback lu stores the id of a view flagged default. If an id was stored, that view
    /// is set with I, RJ() runs, and Q() supplies viewColumns.
    /// </summary>
    class QEb : RSBOperation, Qvu
    {

        RSBContext currentContext; public void Exec(RSBContext context)
        {
            currentContext = context;

            viewConnection = new Qki(this);
            Qun.F(context, viewConnection);
 
            Qun.J("list", context);
            try
            {
                viewConnection.b(context.GetInput("list"));

                viewConnection.RF();
                // defaultViewId stays null when lu saw no default view. In that case the view
                // query is skipped and the null check below throws.
                if (defaultViewId != null)
                {
                    viewConnection.I(defaultViewId);
                    viewConnection.RJ();
                    viewColumns = viewConnection.Q();
                }
            }
            catch (Qud e)
            {
                Qun.SK(context, viewConnection, e);
                Qun.D(context, (System.Exception)e);
            }
            catch (RSBException iEx)
            {
                Qun.SK(context, viewConnection, iEx);
                throw;
            }

            // If Qun.D returns after a Qud, execution also reaches this check, with viewColumns
            // possibly still null.
            if (viewColumns == null)
            {
                throw new RSBException("SPDescriveDefaultView", "Could not get the default view of the list " + context.GetInput("list"));
            }


            context.SetOutput("ViewColumns", viewColumns);

            context.PushItem();

        }
        private Qki viewConnection = null;
        string defaultViewId = null;
        string viewColumns = null;
        public string Info()
        {
            string docs = "";
            return docs;

        }
        public void wT(Int32 index, string value){}
        /// <summary>
        /// When several views are flagged default, the last one reported wins.
        /// </summary>
        public void lu(string viewId, string name, string url, string type, bool isDefault){
            bool DefaulView = isDefault;
            if (DefaulView)
                defaultViewId = viewId;
        }

    }
    /// <summary>
    /// Holds one column's description; instances sort by Name using String.Compare's
    /// culture-sensitive ordering. CompareTo casts its argument, so comparing with any object other
    /// than a ListColumn throws InvalidCastException.
    /// </summary>
    sealed class ListColumn : System.IComparable{ 
        public int CompareTo(object o) { 
          int r = String.Compare(this.Name, ((ListColumn)o).Name); 
          return r; 
        } 

        public string DisplayName = "";
        public string Name = "";
        public string ColName = "";
        public string Type = "";
        public string CalculatedType = "";
        public string TermStoreId = "";
        public string TermSetId = "";
        public string AnchorId = "";
        public bool FromBaseType = false;
        public bool IsRequired = false;
        public bool Hidden = false;
        public bool IsKey = false;
        public bool ReadOnly = false;
        public bool Filterable = true;
        /// <summary>
        /// -1 marks ColumnSize and Ordinal as not yet set. Among the flags, only Filterable
        /// defaults to true.
        /// </summary>
        public int ColumnSize = -1;
        public int Ordinal = -1;
    }
    /// <summary>
    /// Describes every column of a list. The connection gets this object through Ir before O(list),
    /// so ln receives each column row, copies list settings from the first row and collects one
    /// ListColumn per row. Exec then reorders the collection with on and outputs one item per
    /// column, with every flag rendered as text.
    /// </summary>
    class QEf : RSBOperation, Qf
    {
        RSBContext currentContext; public void Exec(RSBContext context)
        {
            currentContext = context;

            listConnection = new QkW(this);
            Qun.F(context, listConnection);
            if (Wv.a())
            {

                Wv.Ix(context, null);

                listConnection.WD("UsePlatformHTTPClient=true");

            }

            Qun.J("list", context);
            try
            {
                listConnection.Ir(this);

                listConnection.O(context.GetInput("list"));
            }
            catch (Qud e)
            {
                Qun.SK(context, listConnection, e);
                Qun.D(context, (System.Exception)e);
            }
            catch (RSBException iEx)
            {
                Qun.SK(context, listConnection, iEx);
                throw;
            }

            // The reordered collection replaces columns, so the output loop sees key columns
            // first.
            columns = on(columns);

            for (int i = 0; i < columns.Pj(); i++)
            {
                ListColumn CurrentField = columns.wj(i);

                context.SetOutput("name", CurrentField.Name);
                if (CurrentField.Type.Equals("Calculated") && !CurrentField.CalculatedType.Equals(""))
                    context.SetOutput("type", CurrentField.Type + "(" + CurrentField.CalculatedType + ")");
                else
                    context.SetOutput("type", CurrentField.Type);

                if (CurrentField.Type.Equals("TaxonomyFieldType"))
                {
                    context.SetOutput("termstoreid", CurrentField.TermStoreId);
                    context.SetOutput("termsetid", CurrentField.TermSetId);
                    context.SetOutput("anchorid", CurrentField.AnchorId);
                }

                // Concatenating with "" turns ints into digits and bools into "True" or "False":
                // IsRequired false outputs "False".
                context.SetOutput("columnsize", "" + CurrentField.ColumnSize);
                context.SetOutput("displayname", CurrentField.DisplayName);
                context.SetOutput("isrequired", "" + CurrentField.IsRequired);
                context.SetOutput("hidden", "" + CurrentField.Hidden);
                context.SetOutput("iskey", "" + CurrentField.IsKey);
                context.SetOutput("readonly", "" + CurrentField.ReadOnly);
                context.SetOutput("frombasetype", "" + CurrentField.FromBaseType);
                context.SetOutput("filterable", "" + CurrentField.Filterable);
                context.PushItem(CurrentField.Name, "");
            }

            Qun.r(context, listConnection);

        }
        /// <summary>
        /// Splits the columns into keys and the rest. Keys are those with IsKey set or whose Name
        /// matches "id" by Wv.wq, and a name-only match also gets IsKey set so it outputs iskey
        /// True. The rest are sorted by Name through ListColumn.CompareTo. Each key is then
        /// inserted at position 0, which reverses the keys' order. For example, [Title, ID, Author]
        /// with only ID a key gives [ID, Author, Title], while keys K1 then K2 end up as [K2, K1,
        /// ...].
        /// </summary>
        private gCx<ListColumn> on(gCx<ListColumn> sortedList)
        {
            gCx<ListColumn> k_Out = new gCx<ListColumn>();
            gCx<ListColumn> retVal = new gCx<ListColumn>();
            using (Pkx<ListColumn> items = sortedList.Q())
            {
                while (items.MoveNext())
                {
                    ListColumn CurrentItem = items.Current;
                    if (CurrentItem.IsKey || Wv.wq(CurrentItem.Name, "id"))
                    {
                        CurrentItem.IsKey = true;
                        k_Out.Add(CurrentItem);
                    }
                    else
                        retVal.Add(CurrentItem);
                }
            }
            List<ListColumn> aux = retVal.C();
            aux.Sort();
            retVal.wc(aux);
            using (Pkx<ListColumn> keys = k_Out.Q())
            {
                while (keys.MoveNext())
                    retVal.Insert(0, keys.Current);
            }
            return retVal;
        }
        private gCx<ListColumn> columns = new gCx<ListColumn>();

        private QkW listConnection = null;
        bool k_ListSpecifiedOK = false;
        public string Info()
        {
            string docs = "";
            return docs;

        }
        /// <summary>
        /// Called for each column row. The first call also copies language, locale, calendertype,
        /// timezone and sortorder from that row onto listConnection, each through Wv.wH with 0 as
        /// the second argument.
        /// </summary>
        public void ln(RSBContext context)
        {
            RSBItem CurrentItem = context.GetOutputItem();

            // k_ListSpecifiedOK makes the settings copy happen once, from the first row only, for
            // the life of this object.
            if (!k_ListSpecifiedOK)
            {
                k_ListSpecifiedOK = true;
                listConnection.dsr = Wv.wH(CurrentItem.GetAttr("language"), 0);
                listConnection.dss = Wv.wH(CurrentItem.GetAttr("locale"), 0);
                listConnection.Q = Wv.wH(CurrentItem.GetAttr("calendertype"), 0);
                listConnection.h = Wv.wH(CurrentItem.GetAttr("timezone"), 0);
                listConnection.n = Wv.wH(CurrentItem.GetAttr("sortorder"), 0);

            }

            string r = Qun.C(CurrentItem.GetAttr("ResultType"));

            ListColumn action = new ListColumn();
            action.Type = CurrentItem.GetAttr("Type");
            // For calculated columns, CalculatedType holds the result type and Exec wraps it
            // in Type's parentheses. Example: type "Calculated", result "Number" gives
            // "Calculated(Number)".
            if (Wv.wq("calculated", CurrentItem.GetAttr("type")) && !Wv.gm(r))
                action.CalculatedType = r;
            else if (Wv.wq("TaxonomyFieldType", CurrentItem.GetAttr("type"))) {
                // Taxonomy columns take their term store, term set and anchor ids from the row's
                // ListFields.0 attributes.
                action.TermStoreId = CurrentItem.GetAttr("ListFields.0.SspId");
                action.TermSetId = CurrentItem.GetAttr("ListFields.0.TermSetId");
                action.AnchorId = CurrentItem.GetAttr("ListFields.0.AnchorId");
            }
            action.Name = CurrentItem.GetAttr("name");
            action.DisplayName = CurrentItem.GetAttr("displayname");
            action.ColName = CurrentItem.GetAttr("colname");
            action.IsRequired = Wv.wv(CurrentItem.GetAttr("required"), false);
            action.Hidden = Wv.wv(CurrentItem.GetAttr("hidden"), false);
            action.IsKey = Wv.wv(CurrentItem.GetAttr("primarykey"), false);
            action.ReadOnly = Wv.wv(CurrentItem.GetAttr("readonly"), false);
            action.FromBaseType = Wv.wv(CurrentItem.GetAttr("frombasetype"), false);
            action.ColumnSize = Wv.wH(CurrentItem.GetAttr("maxlength"), 0);
            action.Filterable = Wv.wv(CurrentItem.GetAttr("frombasetype"), true);

            columns.Add(action);
        }


    }
    /// <summary>
    /// Discards the check-out of the remote file in the given library, resolving its location from
    /// the siteURL, library and remotefile inputs. Its catch passes any error straight to Qun.D,
    /// without Qun.SK.
    /// </summary>
    class QEl : RSBOperation, Qvi
    {


        RSBContext currentContext; public void Exec(RSBContext context)
        {
            currentContext = context;

            Qkg conn = new Qkg(this);
            Qun.F(context, conn);
            if(Wv.a())
            {Wv.Ix(context, null);
					conn.WD("UsePlatformHTTPClient=true");
				}    
            Qun.J("library", context);
            QuM Location =
                Qun.Sj(context.GetInput("siteURL"), context.GetInput("library"), context.GetInput("remotefile"));
            try
            {
                conn.t(Location.g);
                conn.KN(Location.a);
                conn.D(Location.f);

                context.SetOutput("result", "true");
                context.PushItem("Successfully discard check out the document in document library " + context.GetInput("library"), null);
            }
            catch (System.Exception ex)
            {
                Qun.D(context, ex);
            }
        }
        public string Info()
        {
            string docs = "";
            return docs;

        }

        public void d(string name, string path, string author, string editor, string created, string modified, string type, bool isFolder){}
        public void i(string name, string path, string url, long size, string modified, string type){}
    }
    class QEt : RSBOperation, Qvy
    {

        RSBContext currentContext; public void Exec(RSBContext context)
        {
            currentContext = context;

            Qkr conn = new Qkr(this);
            Qun.F(context, conn);
            if (Wv.a())
            {
                throw Qnk.r("SharePoint Exception", "This operation is not supported in the GAE platform.", new object[0]);
            }
            Qun.J("localfile", context);
            Qun.J("remotefile", context);

            string localFileName = context.GetInput("localfile");

            string remoteFileName = context.GetInput("remotefile");

            try
            {
                conn.I(localFileName);
                conn.V(remoteFileName);

                Qun.r(context, conn);
                context.SetOutput("result", "true");
                context.PushItem("Successfully download the document", null);
            }
            catch (System.Exception ex)
            {
                Qun.SK(context, conn, ex);
                Qun.D(context, ex);
            }
        }
        public string Info()
        {
            string docs = "";
            return docs;

        }
        public void od(string value){}
        public void wY(Int32 index, string value){}
        public void dB(Int32 index, string name, string value, string type){}
    }
    /// <summary>
    /// Downloads a file from a document library to the localfile path or to a stream. G receives
    /// the local name first in every case. A FileDownloadStream object that is a Plf then goes to
    /// IU; otherwise G gets the local name again. KK with the remote file part runs last.
    /// </summary>
    class QEv : RSBOperation, Qvi
    {


        RSBContext currentContext; public void Exec(RSBContext context)
        {
            currentContext = context;

            Qkg conn = new Qkg(this);
            Qun.F(context, conn);


            if (Wv.a())
            {

                throw Qnk.r("SharePoint Exception", "This operation is not supported in the GAE platform.", new object[0]);
            }
            Qun.J("library", context);
            String sLocalFileName = context.GetInput("localfile");
            Object oFileStream = context.GetObject("FileDownloadStream");

            QuM Location =
                Qun.Sj(context.GetInput("siteurl"), context.GetInput("library"), context.GetInput("remotefile"));
            // Throws when Wv.gm is true for the resolved remote file part, before any connection
            // settings are made.
            if (Wv.gm(Location.f))
            {
                throw Qnk.r("SharePoint Exception", "The remote file must be specified.", new object[0]);
            }

            try
            {
                conn.t(Location.g);

                conn.KN(Location.a);

                conn.G(sLocalFileName);
                if (oFileStream is Plf) // its a stream
                {
                    conn.IU((Plf)oFileStream);
                }
                else
                {
                    conn.G(sLocalFileName);
                }


                conn.KK(Location.f);

                Qun.r(context, conn);
                context.SetOutput("result", "true");
                context.PushItem("Successfully download the document from document library " + context.GetInput("library"), null);
            }
            catch (System.Exception ex)
            {
                Qun.SK(context, conn, ex);
                Qun.D(context, ex);
            }
        }
        public string Info()
        {
            string docs = "";
            return docs;

        }
        public void d(string name, string path, string author, string editor, string created, string modified, string type, bool isFolder){}
        public void i(string name, string path, string url, long size, string modified, string type){}
    }
}
