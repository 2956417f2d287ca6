/*
 * Updates worksheet rows in Excel Online with PATCH requests. When W.HB() or its G() is null, a
 * single update is handled. Either a CvH built around this command goes to the connection, or a
 * range URL is built and the input values are posted. Otherwise Batch_request reads the batch rows
 * from a stored result set, merges them into one request, sends it, and writes a LastResultInfo
 * row for each returned row. uA gives each response row its sheet Id, counting up from the
 * rowIndex of the first response.
 */
using System;

namespace fx200S
{
    /// <summary>
    /// Update rows to Excel Online.
    /// </summary>
    internal class CSo : CSd, EF, FS
    {
        public string Ql()
        {
            string link = null;
            return link;
        }

        /// <summary>
        /// -1 means no response has been seen yet. The first response sets it from rss:rowIndex,
        /// and each later one adds one.
        /// </summary>
        private int rowIndex = -1;
        private bool BatchRequest = false;
        private dKw<djC> resultRows = new dKw<djC>();
        /// <summary>
        /// Keys are the Id values read from the batch rows. uA reports a response row only when its
        /// computed rowIndex is one of these keys.
        /// </summary>
        private dKb BGR = new dKb();

        public void QQ(dmn connection)
        {
            c(connection);
            e.dy("repeatelementxpath", "/json/values[i]");
            e.dy("pushprefix", "excel");
            e.dy("requesttype", "PATCH");
            // Maps json/rowIndex in the response to rss:rowIndex, which uA reads for the first
            // row.
            e.dy("elementpath#", "json/rowIndex");
            e.dy("elementname#", "rss:rowIndex");
            if (W.HB() == null || W.HB().G() == null)
            {
                // When CvH.s(connection.wV()) is false, a new CvH around this command is passed to
                // connection.KA and no request is sent from here.
                if (!CvH.s(connection.wV()))
                {
                    connection.KA(new CvH(this));
                }
                else
                {
                    cta = p.L();
                    int PageSize = P();
                    this.j(PageSize);
                    string get_range = D(PageSize);
                    // The URL joins the b(null) drive base, the item ctb, the sheet i and the
                    // suffix Q.
                    string[] objs = { this.b((string)null), "/items/", ctb, "/workbook/worksheets/", i, "/", this.Q };
                    string url = string.Concat(objs);
                    e.dy("url", url);
                    e.dy("postdata", get_range);
                    csx.mN(new CSZ(), e, this);
                }
            }
            else
            {
                BatchRequest = true;
                try
                {
                    Batch_request();
                }
                catch (Exception ex)
                {
                    // Any batch failure is rethrown as wG with code 500. The message is built from
                    // the "Batch {0} failed." template with "Update", followed by lQ.WO of the
                    // exception.
                    throw new wG("500", lQ.Hn("Batch {0} failed.", "Update") + " " + lQ.WO(ex));
                }
            }
        }
        /**
* Retrieve the one object when this request works well.
*/
        public void uA(djC datareader)
        {
            // If lQ.W yields 4 for the first response, that row's Id is 5 and the next row's Id is
            // 6. A missing value falls back to 0, giving Id 1.
            if (rowIndex >= 0)
            {
                this.rowIndex = rowIndex + 1;
            }
            else
            {
                //start from 0.
                rowIndex = lQ.W(datareader.KJ("rss:rowIndex"), 0) + 1;
            }
            //Set current 'id' column value.
            csx.uS("Id", rowIndex + "");
            //Support Batch request of Excel Online.
            if (BatchRequest)
            {
                // In batch mode rows are not closed with wp. A copy of the current row, for a
                // requested Id only, is kept for the LastResultInfo report.
                if (BGR.ContainsKey(rowIndex))
                {
                    djC COL = csx.wd();
                    COL.Kw(true);
                    lQ.Fz(csx.wQ(), COL, false);
                    resultRows.Add(COL);
                }
            }
            else
            {
                //Finish a Response.
                csx.wp();
            }
        }

        /// <summary>
        /// Exeute a Batch request.
        /// </summary>
        private void Batch_request()
        {
            // The stored table named by this id holds the batch rows. A null or empty result set
            // returns without sending anything.
            string id = W.HB().G().Ct().r();
            bU service = csz.Vm();
            bp resultSet = service.Y(new XmY(id));
            dEI url = new dEI();
            if (resultSet == null || resultSet.Qd() == 0)
            {
                return;
            }
            dXU<int, CSd.Xv> Rows = new dXY<int, CSd.Xv>();
            bt _service = new bt(resultSet, W.HB().G().CS(), W.HB().CS(), W.HB().Ct(), (mr)csz);
            while (resultSet.QQ())
            {
                // Rows without an id column are skipped. For each remaining row, j receives its Id
                // before r builds it, and the row is keyed by its o() value.
                if (resultSet.Vy("id") > -1)
                {
                    int id2 = lQ.mL(resultSet.Vt(resultSet.Vy("id")));
                    this.j(id2);
                    CSd.Xv row = r(_service, resultSet, -1);
                    Rows.QJ(row.o(), row);
                    BGR.o(id2, row.o());
                }
            }
            // The batch needs at least one row with an Id, otherwise it fails with a 500 error.
            if (Rows.c() == 0)
            {
                throw new wG("500", "Column 'Id' is required when updating rows in Excel Online.");
            }
            CSd.Xt pieces = new CSd.Xt(Rows);
            // Q is taken from the merged pieces and becomes the URL suffix of the single PATCH.
            this.Q = pieces.T().q();
            string subresult = r(pieces);
            // The body is braces around lQ.xQ("values", true), a colon and the rows serialized by
            // r(pieces).
            url.wF("{");
            url.wF(lQ.xQ("values", true)).wF(":");
            url.wF(subresult);
            url.wF("}");
            string[] objs = { this.b((string)null), "/items/", ctb, "/workbook/worksheets/", i, "/", this.Q };
            string end_point_with_id = string.Concat(objs);
            e.dy("url", end_point_with_id);
            e.dy("postdata", url.ToString());
            csx.mN(new CSZ(), e, this);
            // LastResultInfo is given a single id column before any result rows are written to it.
            XKo[] returns = new XKo[1];
            string[] names = { "id" };
            returns[0] = new XKo("id", 11, 7);
            try
            {
                //LastResultInfo is a pseudo-table for getting response informations.
                service.q("LastResultInfo");
                //Set the metadata to output buffer.
                service.P(returns);
            }
            catch (Exception ex)
            {
                throw new lG(dUd.s(ex));
            }
            for (int n = 0; n < resultRows.n(); n++)
            {
                djC row = csx.wd();
                djC col = resultRows.k(n);
                string msg = col.KJ("message");
                row.dy("ErrorMessage", msg);
                // Success is "True" when the message passes lQ.my and "False" otherwise.
                // ErrorMessage carries the message, and id is copied from the response row.
                row.dy("Success", lQ.my(msg) ? "True" : "False");
                for (int m = 0; m < names.Length; m++)
                {
                    if (!lQ.my(names[m]))
                    {
                        row.dy(names[m], col.KJ(names[m]));
                    }
                }
                try
                {
                    service.h("LastResultInfo", row);
                }
                catch (Exception ex)
                {
                    throw new wG("", dUd.s(ex));
                }
            }
            try
            {
                service.q(id);
            }
            catch (Exception ex)
            {
                throw new wG("", dUd.s(ex));
            }
        }


    }

}
