/*
 * Lists workbooks, shared documents, worksheets or drives, depending on the lowercased object name
 * from W.c().q(). SAPath maps that name to a request path. For worksheets, QQ fills the path with
 * a workbook id, then starts a paged GET, and uA turns each returned row into an output row. Later
 * pages are reached by handing the first nextLink to the page provider, and a rows@next value
 * replaces the built URL. The row header and the mirror-column map are set up once and reused for
 * every row.
 */
using System;

namespace fx200S
{
    /// <summary>
    /// Executes getting workbooks.
    /// </summary>
    internal class CSK : CSb, EF, FS
    {
        /// <summary>
        /// Filled in QQ by bS.T from each output column's OTHER:REALNAME. It is then applied to the
        /// header through bS.UD on every row.
        /// </summary>
        private dXE<string, string> Mirco = new dXE<string, string>();
        private dKb section = new dKb();
        /// <summary>
        /// Stays null until the first row arrives. That row's header is kept and used for all later
        /// rows.
        /// </summary>
        private dKb rowhead = null;
        private bool has_nextlink = true;
        private bool Files = false;
        private bool IsShareDocument = false;
        private bool UseWorkbookName = false;
        private QX pageProvider;
        private string Baseurl;
        private string workbook;

        public void QQ(dmn connection)
        {
            c(connection);
            string nextlink = e.KJ("rows@next");
            pageProvider = (QX)connection.Km("PageProvider");
            if (pageProvider is QQ)
            {
                ((QQ)pageProvider).P(true);
            }
            Baseurl = W.c().q().ToLower();
            // True only for the workbooks listing, which is the only listing where uA filters rows
            // through D.
            Files = lQ.xj(Baseurl, "workbooks");
            IsShareDocument = lQ.e(e.KJ("ListingSharedDocuments"), false);
            workbook = e.KJ("workbook");
            dKb ToutputColumn = p.L();
            string req = SAPath(Baseurl, ToutputColumn);
            //Support Mirror Rows.
            foreach (XKo col in u.j())
            {
                bS.T(col, Mirco, "OTHER:REALNAME");
            }
            // A worksheets request needs a workbook id. A workbookid column value wins over the
            // "workbook" setting. When only the setting is present, UseWorkbookName makes uA write
            // it into WorkbookId on every row. With neither, the request fails with a 500 error.
            if (Baseurl.Equals("worksheets"))
            {
                //If workbookid is in the ToutputColumn, workbook always ignore Workbook name.
                if (ToutputColumn.ContainsKey("workbookid"))
                {
                    req = lQ.Hl(req, new string[] { lQ.mi(ToutputColumn.I("workbookid")) });
                }
                else
                {
                    if (!lQ.my(workbook))
                    {
                        req = lQ.Hl(req, new string[] { workbook });
                        this.UseWorkbookName = true;
                    }
                    else
                    {
                        throw CSn.q("500", "[{0}] column is required in the WHERE clause in order to perform this operation", new object[] { "WorkbookId" });
                    }

                }
            }
            // A rows@next value from an earlier page replaces the built URL, so later calls
            // continue the listing instead of restarting it.
            string url = lQ.my(nextlink) ? CSX.O + req : nextlink;
            e.dy("usevectoritem", "true");
            e.dy("requesttype", "GET");
            e.dy("url", url);
            e.dy("repeatElementXPath", "/json/value");
            csx.mN(new CSZ(), e, this);
        }

        public void uA(djC datareader)
        {
            if (has_nextlink && !lQ.my(datareader.KJ("nextLink")))
            {
                pageProvider.uZ(datareader.KJ("nextLink"));
                has_nextlink = false;
            }
            // The nextLink has already been forwarded before this check, so paging continues even
            // when D drops a row from a page.
            if (Files && D(datareader, IsShareDocument))
            {
                return;
            }
            if (rowhead == null)
            {
                rowhead = (dKb)datareader.ww();
                bS.X(rowhead, u, W.c(), section, "OTHER:MIRRORTOOUTPUT");
            }
            if (UseWorkbookName)
            {
                csx.uS("WorkbookId", workbook);
            }

            //set value form every row

            var tmp = (dKv)datareader.wH();
            bS.UD(rowhead, Mirco);

            bS.n(rowhead, tmp, section);
            csx.wp();

        }


        /// <summary>
        /// Getting a path that is the base of an information schema request.
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="ToutputColumn"></param>
        /// <returns></returns>
        private string SAPath(string objectName, dKb ToutputColumn)
        {
            // Returns null for names missing from CSd.q() and for names not handled below. For
            // drives with a siteid value of S1, the path is "sites/S1/drives".
            dKb baseon = CSd.q();
            if (baseon.ContainsKey(objectName))
            {
                if (objectName.Equals("workbooks"))
                {
                    if (IsShareDocument)
                    {
                        return "me/drive/sharedWithMe";
                    }
                    else
                    {
                        return ctc + "/root/search(q='.xlsx')";
                    }
                }
                if (objectName.Equals("shareddocuments"))
                {
                    return "me/drive/sharedWithMe";
                }
                if (objectName.Equals("worksheets"))
                {
                    return ctc + "/items/{0}/workbook/worksheets/";
                }
                if (objectName.Equals("drives"))
                {
                    if (ToutputColumn.ContainsKey("siteid"))
                    {
                        return "sites/" + ToutputColumn.I("siteid") + "/drives";
                    }
                    return "drives";
                }
            }
            return null;
        }


        public string Ql()
        {
            string link = null;
            return link;
        }

    }
}
