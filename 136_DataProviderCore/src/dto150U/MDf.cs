/*
 * Runs a row query against one entity set and writes each returned entity as an output row. xT
 * checks the table and URL, copies the query's select, order, offset, count, limit and filter
 * settings onto B as request options, and runs Mtw with this object as the row sink, so xP
 * receives each entity. WriteRows then maps the collected rows onto the table's column list from
 * J. Paging state travels in rows@next, which xP writes as "next-page link|rows so far" and xT
 * reads back on the following call; a limit of 0 or less means no cap.
 */
using System;
using System.IO.Compression;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    internal class MDf : MDE, Sz, rc
    {
#region Fields
        /// <summary>
        /// Entities gathered by xP during one Mtw run and written out afterwards by WriteRows.
        /// </summary>
        MxU rows = new MxU();
        /// <summary>
        /// Rows counted so far across all pages. It is restored from rows@next, so the limit
        /// applies to the whole result rather than to one page.
        /// </summary>
        int rowCount = 0;
        int limit = 0;
#endregion

#region Public Methods
        public String ED()
        {
            string result = null;
            return result;
        }

        public void xT(Mfw context)
        {
            this.r(context);
            String tableName = base.D.GetAttr("table");
            if (MUP.Ak(tableName))
            {
                throw nEQ.p("adoQuery", "The table name is required");
            }
            String url = this.B.GetAttr("url");
            if (MUP.Ak(url))
            {
                throw nEQ.p("adoQuery", "The URL is required");
            }
            this.limit = MUP.a(base.D.GetAttr("limit"), 0);
            // The entity set name from O is joined with the connection URL through MUP.y; O's
            // value is also stored as entityset below.
            String entityurl = MUP.y(url, this.O(context));
            this.B.SetAttr("select", base.D.GetAttr("ODataSelect"));
            this.B.SetAttr("orderby", base.D.GetAttr("ODataOrderBy"));
            this.B.SetAttr("skip", base.D.GetAttr("offset"));
            this.B.SetAttr("count", base.D.GetAttr("ODataCount"));
            if ((this.limit > 0))
            {
                this.B.SetAttr("top", base.D.GetAttr("limit"));
            }
            this.B.SetAttr("tablehref", entityurl);
            this.B.SetAttr("entityset", this.O(context));
            this.B.SetAttr("urltype", "search");
            this.B.SetAttr("filter", base.D.GetAttr("ODataFilter"));
            // Resuming a paged read: for an input of "…$skiptoken=40|25", parts[0] supplies the
            // skiptoken option and parts[1] restores rowCount to 25.
            if ((MUP.Ak(this.Q.oL("rows@next")) == false))
            {
                string[] parts = MUP.a(this.Q.oL("rows@next"), true, "|");
                this.B.SetAttr("skiptoken", this.SkipToken(parts[0]));
                this.rowCount = MUP.a(parts[1], 0);
            }
            // With a limit of 25 and 25 rows already returned, the request is not sent at all.
            if (((this.limit > 0) && (this.rowCount >= this.limit)))
            {
                return;
            }
            context.Km(new Mtw(), this.B, this);
            this.WriteRows(context);
        }
#endregion

#region Protected Methods
        /// <summary>
        /// Builds the column index on the first row, mapping each metadata column's lowercased name
        /// to its position; row values for position j are read from "properties:&lt;name&gt;". A
        /// count column follows when the first row has odata:count, and the last row also gets
        /// rows@next when it carries one. For columns Id and Name the index is id 0, name 1, count
        /// 2, and rows@next 3 on the last row.
        /// </summary>
        void WriteRows(Mfw context)
        {
            MxU metadata = new MxU();
            MIP clb = this.Q.GG();
            Mxr keys = new Mxr();
            Mxr keysByName = new Mxr();
            string ColumnName;
            clb.UseVectorItem(true);
            // When the table is not in the map, metadata stays empty, so rows are written with no
            // data columns and Count is never read.
            Mxt<String, MxU> new_metadata = this.J(context);
            string q = this.D.GetAttr("table").ToUpper();
            if (new_metadata.ContainsKey(q))
            {
                metadata = ((MxU)(new_metadata.g(q)));
            }
            string Count = null;
            for (int i = 0; (i < this.rows.I()); i++)
            {
                MxU values = new MxU();
                Mft clb1 = ((Mft)(this.rows.e(i)));
                for (int j = 0; (j < metadata.I()); j++)
                {
                    if ((i == 0))
                    {
                        MIP clb2 = ((MIP)(metadata.e(j)));
                        ColumnName = clb2.GetAttr("ColumnName");
                        keys.N(ColumnName.ToLower(), j);
                        keysByName.N(j, ColumnName.ToLower());
                        Count = clb1.b("odata:count");
                    }
                    MwH clb3 = new MwH();
                    clb3.Co("properties:");
                    clb3.Co(keysByName.H(j));
                    values.Add(clb1.M(clb3.ToString(), 1));
                }
                if ((!MUP.Ak(Count)))
                {
                    if ((i == 0))
                    {
                        keys.N("count", keys.c());
                    }
                    values.Add(Count);
                }
                if (i == this.rows.I() - 1 && clb1.b("rows@next") != null)
                {
                    int ki = keys.c();
                    keys.N("rows@next", ki);
                    values.Add(clb1.b("rows@next"));
                }
                clb.SetKeyIndex(keys);
                clb.SetValues(values);
                this.Q.GR();
            }
        }

        /// <summary>
        /// Called once per entity during Mtw. Entities past the limit are dropped rather than
        /// stored. Each kept entity with a meta:nextpage link is tagged, so the last stored row
        /// carries both where to resume and how many rows came before.
        /// </summary>
        public void xP(MIP entry)
        {
            if ((((this.limit <= 0) || (this.rowCount < this.limit))))
            {
                this.rowCount++;
                string nextPage = entry.GetAttr("meta:nextpage");
                if ((MUP.Ak(nextPage) == false))
                {
                    entry.SetAttr("rows@next", (nextPage + ("|" + this.rowCount)));
                }
                Mft p = ((MIY)(entry)).Q();
                this.rows.Add(p);
            }
        }

        /// <summary>
        /// Passes the index of "$skiptoken=" in the next-page link to MwB.M and returns its result.
        /// </summary>
        String SkipToken(String nextPage)
        {
            String result = "";
            Int32 start = nextPage.IndexOf("$skiptoken=");
            result = MwB.M(nextPage, start);
            return result;
        }
#endregion
    }
}
