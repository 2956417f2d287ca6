/*
 * Reads Dynamics GP records and writes them as result rows through E. Yb first loads a column map
 * for K: each key, "gp:" plus a lowercased GP item name, leads to an output column name and a GP
 * type. It then takes one of three routes: a summary query by criteria, the lines of one document,
 * or one record by id. Rows returned to Ya collect in m_records, and WriteRecords maps their gp:
 * attributes to columns. The lines route and any Lines-typed column are parsed with Jx, whose X, O
 * and YU callbacks track the current element path in m_strTarget. Callback failures are held in
 * err and thrown once parsing ends.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Web.UI;

using EvdeFen.UOJ.JSTCore;
using EvdeFen.UOJ.JSTFramework;
using EvdeFen.UOJ.Messages;
using EvdeFen.UOJ.Service.JSTBase;

namespace dpp150E
{
    internal class ySJ : ySg, JS, PU, JU
    {
        /// <summary>
        /// The reader being parsed; X reads m_rdr.k(), C(i) and i(i) from it, so it must be the
        /// reader currently running.
        /// </summary>
        private Jx m_rdr;
        /// <summary>
        /// Element name that marks one record or line in the parsed XML: K minus its last character
        /// on the lines route, or K plus "Line" inside MatchLines.
        /// </summary>
        private string _strArguments = "";
        private ytg m_records = new ytg();
        /// <summary>
        /// Both maps use the key "gp:" plus the lowercased GP item name. m_colNames gives the
        /// output column and m_colTypes the other:gptype value, which is empty when none is set.
        /// </summary>
        private ytB m_colNames = new ytB();
        private ytB m_colTypes = new ytB();
        /// <summary>
        /// Same kind of maps for the line table, filled by MatchLines.
        /// </summary>
        private ytB m_lineColNames = new ytB();
        private ytB m_lineColTypes = new ytB();
        /// <summary>
        /// Line XML being built while a Lines column is parsed; MatchLines replaces it for each
        /// value.
        /// </summary>
        private ygt sb = new ygt();
        /// <summary>
        /// Read by the callbacks and set only by MatchLines. The local blnLines in Yb is a separate
        /// variable and does not change this field.
        /// </summary>
        private bool blnLines = false;
        private string err  = "";
        /// <summary>
        /// Underscore-joined names of the elements open below the current record element, for
        /// example Key_Id.
        /// </summary>
        private string m_strTarget = "";
        private bool blnInDetails  = false;
        /// <summary>
        /// When set, only the record whose sequencenumber value equals this is written.
        /// </summary>
        private string m_strSubId = "";
        /// <summary>
        /// Last value read for a column key ending in sequencenumber; O compares it with m_strSubId
        /// at the record's end.
        /// </summary>
        private string strKey = "";

        public void Yb(yvc context)
        {
            F(context);

            bool blnSummaryOnly = yUq.h(v.GetAttr("summaryOnly"), false);
            bool blnGetSrcDoc = yUq.h(v.GetAttr("issummaries"), false);
            
            // If a summary selection value is present (select_summary, or select_summary_subid
            // when the context has a subkey), issummaries is overridden and the request goes by id
            // instead.
            if( yUq.gq(context.UY("subkey")) )
            {            
                if( blnGetSrcDoc && !yUq.gq(e.GetAttr("select_summary")) )
                    blnGetSrcDoc = false;
            }
            else
            {
                if( blnGetSrcDoc && !yUq.gq(e.GetAttr("select_summary_subid")) )
                    blnGetSrcDoc = false;
            }

            bool blnLines = yUq.h(v.GetAttr("issaleslines"), false);
            bool blnJoin = yUq.h(e.GetAttr("isJoin"), false);
            bool blnGroupBy = !yUq.gq(e.GetAttr("GroupBy"));
            bool blnOrderBy = !yUq.gq(e.GetAttr("OrderBy"));

            // Joins, grouping and ordering are rejected before any call is made.
            if( blnJoin || blnGroupBy || blnOrderBy )
                throw new yUc("GROUP BY, ORDER BY, and JOIN are not supported for Dynamics GP.");
            
            // m_records is cleared on both sides of the column lookup so that the following call
            // starts with no rows in it.
            m_records.Clear();
            ycq[] rs = GetColumns(this.K);
            AppendColumns(rs, this.m_colNames, this.m_colTypes);
            this.m_records.Clear();

            if( blnGetSrcDoc || blnSummaryOnly )
            {
                // The criteria come from "criteria_" followed by criteriaorder; for example,
                // criteriaorder 2 reads criteria_2.
                string strcriteriaorder = v.GetAttr("criteriaorder");
                v.SetAttr("criteria", e.GetAttr("criteria_" + strcriteriaorder));

                ((yvi)context).vI(new ySH(), v, this);

                WriteRecords();
            }
            else if( blnLines )
            {
                // Lines route: the record element is K minus its last letter, and select_id is the
                // required document id.
                _strArguments = this.K.Substring(0, this.K.Length - 1);
                string strLinesKey = e.GetAttr("select_id");

                if( yUq.gq(strLinesKey) )
                    throw new yUc("The document Id must be supplied when querying line tables.");

                // With a subkey, m_strSubId limits the lines written to the one whose
                // sequencenumber matches. Unlike the record route, an unset select_subid does not
                // throw here.
                if( !yUq.gq(context.UY("subkey")) )
                    m_strSubId = e.GetAttr("select_subid");

                v.SetAttr("id", strLinesKey);
                ((yvi)context).vI(new yPZ(), v, this);
                
                processTheResult();                
            }
            else
            {
                // Record route: select_id becomes id, and with a subkey select_subid is required
                // and becomes subid.
                v.SetAttr("id", e.GetAttr("select_id"));

                if( !yUq.gq(context.UY("subkey")) )
                {
                    m_strSubId = e.GetAttr("select_subid");
                    if( yUq.gq(m_strSubId) )
                        throw new yUc("The column " + context.UY("subkey") + " must be specified.");
                    v.SetAttr("subid", m_strSubId);
                }

                ((yvi)context).vI(new yPZ(), v, this);
                
                WriteRecords();
            }
        }

        /// <summary>
        /// Parses gp:response from the first collected row, and each record element named
        /// _strArguments becomes one output row through the callbacks. An empty response throws
        /// before parsing, and any error captured during parsing is thrown afterwards.
        /// </summary>
        private void processTheResult() 
        {
            yvJ row = (yvJ)this.m_records.C(0);
            string serverResponse = row.G("gp:response");

            if( yUq.gq(serverResponse) )
                throw new yUc("The response of the table " + this.K + " is empty or null.");

            m_rdr = new Jx(this);
            m_rdr.N(false);
            m_rdr.E(serverResponse);

            if( !yUq.gq(err) )
                throw new yUc(err);
        }

        /// <summary>
        /// Each row in m_records becomes one output row. Every gp: attribute that has an entry in
        /// m_colNames is written to its column, and E.Wa() ends the row.
        /// </summary>
        private void WriteRecords()
        {                 
            for(int i = 0; i < this.m_records.q(); i++)
            {
                yvJ row = (yvJ)this.m_records.C(i);
                ytg cols = row.z("gp:*");
                for(int iii = 0; iii < cols.q(); iii++ )
                {
                    string key = cols.C(iii).ToString();
                    if(m_colNames.ContainsKey(key) )
                    {
                        string value = row.G(key);
                        string strColName = m_colNames.q(key).ToString();
                        string strGPName = m_colTypes.q(key).ToString();

                        // A column typed Lines holds nested line XML and is converted by
                        // MatchLines. For CreditLimitType and MaximumWriteoffType, a
                        // special-amount choice is written as the amount from gp:creditlimit_item
                        // or gp:maximumwriteoff_item instead of as the choice name.
                        if( strGPName.Equals("Lines") )
                            MatchLines(strColName, value);
                        else if( ygv.P(strColName, "CreditLimitType") && value.Equals("CreditLimitSpecialAmount") )
                        {
                            value = row.G("gp:creditlimit_item");
                            this.E.fJ(strColName, value);
                        }
                        else if( ygv.P(strColName, "MaximumWriteoffType") && value.Equals("MaximumWriteoffSpecialAmount") )
                        {
                            value = row.G("gp:maximumwriteoff_item");
                            this.E.fJ(strColName, value);                        
                        }
                        else
                            this.E.fJ(strColName, value);                        
                    }
                }
                this.E.Wa();
            }
        }

        /// <summary>
        /// This method handles any lines tables that are inside another table.
        /// </summary>
        /// <param name="value">The XML of the line table.</param>
        private void MatchLines(string column, string value)
        {
            // The line table is K plus "Lines" and each line element is K plus "Line"; for
            // example, K SalesOrder gives SalesOrderLines and SalesOrderLine. Each line becomes
            // <Row>…</Row> with one element per mapped column, and the whole list, wrapped in the
            // table name, is written to column.
            string tblName = this.K + "Lines";
            _strArguments = this.K + "Line";
            blnLines = true;
            ycq[] rs = GetColumns(tblName);
            AppendColumns(rs, m_lineColNames, m_lineColTypes);

            // sb is replaced so each Lines value starts empty. The callbacks add rows to it
            // between the opening and closing table tags written here.
            sb = new ygt();
            sb.IT("<").IT(tblName).IT(">");
            m_rdr = new Jx(this);    
            m_rdr.N(false);
            m_rdr.E(value);
            sb.IT("</").IT(tblName).IT(">");
            this.E.fJ(column, sb.ToString());
        }

        private ycq[] GetColumns(string tbl)
        {
            // Requests the column metadata of tbl through JE, using the connection object from
            // ySt.L, and returns the rows as given.
            ycq oRec = this.E.Wg();
            oRec.SetAttr("connectionobject", ySt.L(this.E));
            oRec.SetAttr("query:table", tbl);
            
            ycq[] rs = ((yvi)this.E).fg(new JE(), oRec);
            
            return rs;
        }

        public void Ya(ycq record)
        {
            yvJ col = ((ycf)record).B();            
            this.m_records.Add(col);            
        }

        public string eR()
        {
            string strXPath = "";
           
            return strXPath;
        }

        /// <summary>
        /// The key is "gp:" plus the lowercased other:gpitem, falling back to columnname; for
        /// example, a column CustomerName with no gpitem gives gp:customername. Both maps are
        /// filled under the same key.
        /// </summary>
        private void AppendColumns(ycq[] records, ytB names, ytB types)
        {
            for(int i = 0; i < records.Length; i++)
            {
                yvJ rs = ((ycf)records[i]).B();
                string gpname = rs.G("columnname");
                string ggname = rs.G("other:gpitem");
                string i_gpname = rs.G("other:gptype");
            
                if( yUq.gq(ggname) )
                    ggname = gpname;
                if( yUq.gq(i_gpname) )
                    i_gpname = "";

                ggname = ggname.ToLower();

                names.F("gp:" + ggname, gpname);
                types.F("gp:" + ggname, i_gpname);
            }
        }

        public void YU(byte[] value)
        {
            // Acts only inside a record element, and the column key comes from the current path;
            // for example, the path Key_Id gives gp:key_id. In line mode a mapped value is written
            // into sb as <Column>value</Column>; otherwise it goes to E.fJ.
            try
            {
                if(blnInDetails)
                {
                    string strValue = yUq.gD((string)yUq.JB(value, "utf-8"));
                    string strColKey = "gp:" + m_strTarget.ToLower();

                    if(blnLines)
                    {
                        if( m_lineColNames.ContainsKey(strColKey) )
                        {
                            string strColName = m_lineColNames.q(strColKey).ToString();
                            this.sb.IT("<").IT(strColName).IT(">");
                            this.sb.IT(strValue);
                            this.sb.IT("</").IT(strColName).IT(">");
                        }
                    }
                    else
                    {
                        if ( m_colNames.ContainsKey(strColKey) )
                        {
                            // Keeps the sequence number for the m_strSubId check in O.
                            if( strColKey.EndsWith("sequencenumber") )
                                strKey = strValue;
                            
                            string strColName = m_colNames.q(strColKey).ToString();
                            this.E.fJ(strColName, strValue);
                        }
                    }
                }
            }
            catch(System.Exception x)
            {
                // err is assigned rather than added to, so only the most recent failure is kept.
                this.err = yUq.Sq(x);
            }
        }

        public void X(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            try
            {
                // An element flagged isEmpty neither starts a record nor changes the path.
                if( isEmpty )
                    return;
                if( localName.Equals(_strArguments) )
                {
                    blnInDetails = true;
                    if(blnLines)
                        sb.IT("<Row>");
                }
                else if(blnInDetails)
                {
                    // Nested element names are joined with underscores; for example, Key followed
                    // by Id gives Key_Id.
                    if(m_strTarget.Equals(""))
                        m_strTarget = localName;
                    else
                        m_strTarget = m_strTarget + "_" + localName;

                    // Each name/value pair from m_rdr is keyed by the path plus the name. A value
                    // containing a colon keeps only the text after the first colon, so a:Amount
                    // becomes Amount.
                    int size = m_rdr.k();
                    for(int i = 0; i < size; i++ )
                    {
                        string thisName = m_rdr.C(i);
                        string thisValue = m_rdr.i(i);
                        int colonIndex = thisValue.IndexOf(":");
                        if(colonIndex != -1)
                        {
                            thisValue = thisValue.Substring(colonIndex + 1);              
                        }

                        string key = "gp:" + (m_strTarget + "_" + thisName).ToLower();
                        if( blnLines )
                        {
                            if( m_lineColNames.ContainsKey(key) )
                            {
                                string colName = m_lineColNames.q(key).ToString();
                                sb.IT("<").IT(colName).IT(">");
                                sb.IT(thisValue); 
                                sb.IT("</").IT(colName).IT(">");
                            }
                        }
                        else
                        {
                            if(m_colNames.ContainsKey(key) )
                            {
                                string colName = m_colNames.q(key).ToString();                            
                                this.E.fJ(colName, thisValue);
                            }
                        }
                    }//for
                }
            }
            catch(System.Exception x)
            {
                this.err = yUq.Sq(x);
            }
        }

        public void O(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            if( isEmpty )
                return;
            try
            {
                if(blnInDetails)
                {
                    if(localName.Equals(_strArguments))
                    {
                        // With no subid set, every record is written with E.Wa(). Otherwise only
                        // the record whose remembered sequence number equals m_strSubId is
                        // written; any other has all attributes of E.WH() cleared, which drops its
                        // values.
                        blnInDetails = false;
                        if(blnLines)
                            sb.IT("</Row>");
                        else
                        {
                            if( yUq.gq(this.m_strSubId) )
                                this.E.Wa();
                            else if(this.m_strSubId.Equals(strKey))
                                this.E.Wa();
                            else
                                this.E.WH().ClearAttrs("*");
                        }

                    }
                    else
                    {
                        // Removes the closing name from the end of the path; for example, Key_Id
                        // closed by Id leaves Key, and a path of a single name resets to empty.
                        // The comparison is ordinal, so the match is exact.
                        if( m_strTarget.Equals(localName) )
                            m_strTarget = "";
                        else if( m_strTarget.EndsWith("_" + localName, StringComparison.Ordinal) )
                            m_strTarget = m_strTarget.Substring(0, m_strTarget.Length - localName.Length - 1); 
                    }
                }
            }
            catch(System.Exception x)
            {
                this.err = yUq.Sq(x);
            }

        }

        /// <summary>
        /// These remaining callbacks are required by the implemented interfaces and do nothing
        /// here.
        /// </summary>
        public void YI(string valueGroup) { }

        public void vZ(string valueGroup, string text) { }

        public void YR(string condition) { }
        
        public void YJ(string errorString) { }
        public void YH(string errorString) { }
        public void vn(string condition, string[] arguments) { }

        public void vl(int errorCode, string teradataErrorString) { }

        public void Ys(string query) { }

        public void vp(string message, string detail) { }

    }//ySJ
}//namespace
