/*
 * Builds the SOAP-XML record bodies that remove, add or change Dynamics GP records, and passes
 * each one to a context call with this object as the receiver of result rows. ySn and ySr each
 * have two paths. The lines path edits the XML of a document fetched from the service, either
 * marking one line DeleteOnUpdate or splicing a new line into a:Lines. The plain path builds the
 * body from request attributes. Rows come back through Ya into m_records, and Yb clears that list
 * before its final call. ySr also parses lines_inputxml through its X, O and YU callbacks and
 * turns each Row into line XML kept in m_buffer.
 */
using System.Data.Common;

using EvdeFen.UOJ.JSTFramework;
using EvdeFen.UOJ.Service.JSTBase;
using EvdeFen.UOJ.Messages;
using System;

namespace dpp150E
{
    internal sealed class ySx : EU
    {
        /// <summary>
        /// Returns a new ySf on every call; nothing is kept between calls.
        /// </summary>
        override public SJ en() { return new ySf(); }
    }

    /// <summary>
    /// Inherits from the <code>ySg</code> and implements the <code>Yb</code> method.  The
    /// <code>Yb</code> method sends the SOAP-XML to the Dynamics GP service to delete a record.
    /// </summary>
    internal class ySn : ySg, JS, PU
    {
        /// <summary>
        /// Holds rows handed to Ya: first the column rows used to find the key column, then
        /// whatever the final call reports. Yb clears it before that final call.
        /// </summary>
        private ytg m_records = new ytg();

        /// <summary>
        /// Yb either removes one line of a lines document or a whole record. The lines path needs
        /// delete_lineskey and delete_lineid. The plain path needs a value for the key column and,
        /// when the context has a subkey, delete_subid.
        /// </summary>
        public void Yb(yvc context)
        {
            F(context);

            string strObject = context.UY("createobject");
            string strGPObject = context.UY("gpobject");
            // When issaleslines is set, the line is deleted by rewriting the fetched document
            // rather than by sending an id.
            bool blnLines = yUq.h(this.v.GetAttr("issaleslines"), false);
            if( blnLines )
            {
                // The tag of one line is K without its last character; for example, K "SalesLines"
                // gives the tag <a:SalesLine>.
                string strLinesKey = this.K.Substring(0, this.K.Length - 1);
                string strDelKeyName = e.GetAttr("delete_lineskey");
                string strDelIDName = e.GetAttr("delete_lineid");
           
                string strSrchResult = w(strDelKeyName, strGPObject);
                                
                ygt sb = new ygt();
             
                bool blnNotFound = true;
                string strLine = "";
                int iStart = 0;
                // Scans the <a:line> elements in order. iStart moves to the previous closing tag,
                // so the next IndexOf finds the following line. The loop ends at the first line
                // whose LineSequenceNumber equals delete_lineid, or when no further opening tag is
                // found.
                do
                {
                    int iIndex = strSrchResult.IndexOf("<a:" + strLinesKey + ">", iStart);
                    if( iIndex != -1 )
                    {
                        int iLastIndex = strSrchResult.IndexOf("</a:" + strLinesKey + ">", iIndex);
                        iStart = iLastIndex;
                        // iCurr is the first character inside the opening tag, and strLine is the
                        // text between there and the closing tag.
                        int iCurr = iIndex + ("<a:" + strLinesKey + ">").Length;
                        strLine = strSrchResult.Substring(iCurr, iLastIndex-iCurr);
                        if( strLine.IndexOf("<a:LineSequenceNumber>" + strDelIDName + "</a:LineSequenceNumber>") != -1 )
                        {                            
                            // Rebuilds the whole document with only the matching line changed: the
                            // text up to iCurr, then the line with its nil DeleteOnUpdate turned
                            // into true, then everything from its closing tag on. A line whose
                            // DeleteOnUpdate is not written in exactly that nil form keeps its
                            // text.
                            sb.IT(strSrchResult.Substring(0, iCurr));
                            sb.IT(strLine.Replace("<a:DeleteOnUpdate i:nil=\"true\"/>" , "<a:DeleteOnUpdate>true</a:DeleteOnUpdate>"));
                            sb.IT(strSrchResult.Substring(iLastIndex));
                            break;
                        }
                    }
                    else
                        blnNotFound = false;
                } while (blnNotFound);

                // sb receives content only when a line matched, so this check runs on the rebuilt
                // text and the message names the line id that was sought.
                if( yUq.gq(sb.ToString()) )
                    throw new yUc("Id " + strDelIDName + " does not exist for the table " + this.K + ".");

                // When there is no createobject value, gpobject names the root element of the
                // record.
                if( yUq.gq(strObject) )
                    strObject = strGPObject;

                this.m_records.Clear();
 
                this.v.SetAttr("record", String.Format(ySg.a, strObject, sb.ToString()));
                ((yvi)context).vI(new ySi(), this.v, this);
            }
            else
            {
                // Plain path: the JE call is given this table's connection object and K as
                // query:table, and each column row comes back through Ya into m_records.
                ycq table = context.Wg();
                table.SetAttr("connectionobject", ySt.L(context));
                table.SetAttr("query:table", this.K);
                ((yvi)context).vI(new JE(), table, this);

                // Every column with IsKey true and other:issubkey not true must have a value in v
                // under its column name, and that value becomes id. If several such columns exist,
                // the last one in m_records sets id.
                for(int i = 0; i < this.m_records.q(); i++ )
                {
                    yvJ col = (yvJ)this.m_records.C(i);
                    bool keyCol = yUq.h(col.G("IsKey"), false);
                    bool sk = yUq.h(col.G("other:issubkey"), false);

                    if(keyCol && !sk)
                    {
                        if( !yUq.gq(this.v.GetAttr(col.G("columnname"))) )
                            this.v.SetAttr("id", this.v.GetAttr(col.G("columnname")));
                        else
                            throw new yUc("The Id must be specified to delete a record in Dynamics GP.");
                    }
                }

                // When the context defines a subkey, delete_subid is required and is copied into
                // subid.
                if( !yUq.gq(context.UY("subkey")) )
                {
                    string strSubId = e.GetAttr("delete_subid");
                    if( yUq.gq( strSubId ) )
                        throw new yUc("The column " + context.UY("subkey") + " must be specified.");
                    this.v.SetAttr("subid", strSubId);
                }

                // Cleared so that only rows from the yPL call follow the column rows.
                this.m_records.Clear();
                ((yvi)context).vI(new yPL(), this.v, this);
            }
        }

        /// <summary>
        /// The column information is added into a list.  This information
        /// is used to find the key column of the record.
        /// </summary>
        public void Ya(ycq record)
        {
            yvJ col = ((ycf)record).B();
            
            this.m_records.Add(col);            
        }

        /// <summary>
        /// Returns an empty string in every case.
        /// </summary>
        public string eR()
        {
            string strXPath = "";

            return strXPath;
        }

    }//ySn

    /// <summary>
    /// Inherits from the <code>ySg</code> and implements the <code>Yb</code> method.  The
    /// <code>Yb</code> method sends the SOAP-XML to the Dynamics GP service to insert a record.
    /// </summary>
    internal class ySr : ySg, JS, PU, JU
    {
        /// <summary>
        /// Collects messages from failures inside the parser callbacks, so one bad Row does not
        /// stop the rest from being read. Yb throws the collected text after parsing.
        /// </summary>
        private string err = "";
        /// <summary>
        /// Holds, in document order, the line attribute of the first row returned for each Row of
        /// lines_inputxml. Its text replaces the &lt;LinesRecord/&gt; placeholder.
        /// </summary>
        private ygt m_buffer = new ygt();
        private string m_strCurr = "";
        /// <summary>
        /// True between the start and end of a Row element; YU stores values only while it is set.
        /// </summary>
        private bool m_blnSummary = false;
        private Jx m_rdr;
        /// <summary>
        /// The record for the current Row: created in X, then tagged and sent in O.
        /// </summary>
        private ycq m_recRow;
        private ytg m_records = new ytg();

        public void Yb(yvc context)
        {
            F(context);

            // {0} is the root element name and {1} the record body. The a and i prefixes used by
            // the GP element names are declared on this root.
            const string XML = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";
            const string STR = "<a:{0}>{1}</a:{0}>";

            bool blnLines = yUq.h(v.GetAttr("issaleslines"), false);

            string strObject = context.UY("createobject");
            string strGPObject = context.UY("gpobject");

            if( blnLines )
            {
                string strLinesKey = this.K.Substring(0, this.K.Length - 1);
                string strInsertLinesKey = e.GetAttr("insert_lineskey");
                string strInsertLinesRecord = e.GetAttr("insert_linerecord");

                // The existing document is requested by insert_lineskey through yPZ. Its response
                // arrives in m_records through Ya, and only the first row is read.
                v.SetAttr("id", strInsertLinesKey);
                ((yvi)context).vI(new yPZ(), v, this);

                yvJ row = (yvJ)this.m_records.C(0);
                string serverResponse = row.G("gp:response");

                // Cuts out the inner content of Get<object>ByKeyResult: intEnd is just past the
                // '>' of the opening tag and intClose is the start of the closing tag. For
                // "<GetOrderByKeyResult x>BODY</GetOrderByKeyResult>" the result is BODY.
                int intStart = serverResponse.IndexOf("Get" + strGPObject + "ByKeyResult");
                int intEnd = serverResponse.IndexOf(">", intStart)+1;
                int intClose = serverResponse.IndexOf("</Get" + strGPObject + "ByKeyResult>");

                serverResponse = serverResponse.Substring(intEnd, intClose - intEnd);
                
                // Wraps the new line's content in its line element, for example
                // <a:SalesLine>…</a:SalesLine> when K is SalesLines.
                strInsertLinesRecord = String.Format(STR, strLinesKey, strInsertLinesRecord);

                // Adds the new line after the existing lines, or fills an empty <a:Lines/>. If
                // neither form appears, the response goes on unchanged.
                if( serverResponse.IndexOf("</a:Lines>") != -1)
                    serverResponse = serverResponse.Replace("</a:Lines>", strInsertLinesRecord + "</a:Lines>");
                else
                    serverResponse = serverResponse.Replace("<a:Lines/>", "<a:Lines>" + strInsertLinesRecord + "</a:Lines>");

                if( yUq.gq(strObject) )
                    strObject = strGPObject;
                v.SetAttr("record", String.Format(XML, strObject, serverResponse));
                ((yvi)context).vI(new ySi(), v, this);
            }
            else
            {
                if( yUq.gq(strObject) )
                    strObject = strGPObject;

                string strInsert_Record = e.GetAttr("insert_record");
                // insert_record may carry a <LinesRecord/> placeholder, which is replaced by line
                // XML built from lines_inputxml.
                if( strInsert_Record.IndexOf("<LinesRecord/>") != -1)
                {
                    string strInputXML = e.GetAttr("lines_inputxml");
                    // The reader is given this object, whose X, O and YU callbacks fill m_buffer
                    // and err.
                    m_rdr = new Jx(this);    
                    m_rdr.N(false);
                    m_rdr.E(strInputXML);
                    if( !yUq.gq(err) )
                        throw new yUc(err);

                    strInsert_Record = strInsert_Record.Replace("<LinesRecord/>", m_buffer.ToString());
                }

                // Cleared so that only rows from the yPo call remain.
                this.m_records.Clear();
                v.SetAttr("record", String.Format(XML, strObject, strInsert_Record));
                ((yvi)context).vI(new yPo(), v, this);
            }
        }

        public string eR()
        {
            string strXPath = "";

            return strXPath;
        }

        public void Ya(ycq record)
        {
            yvJ col = ((ycf)record).B();
            
            this.m_records.Add(col);            
        }

        public void YU(byte[] value)
        {
            // Stores the text under the attribute named by the last element seen inside a Row, and
            // ignores values outside a Row. The bytes become text through yUq.JB with utf-8 and
            // then yUq.gD.
            if( m_blnSummary )
            {
                string strValue;
                try
                {
                    strValue = yUq.gD((string)yUq.JB(value, "utf-8"));
                    m_recRow.SetAttr(m_strCurr, strValue);
                }
                catch(System.Exception x)
                {
                    err += yUq.Sq(x);
                }
            }
        }

        public void X(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            // The start of a Row opens a fresh record from E.Wg(). Any other element inside a Row
            // becomes the attribute name for the next value.
            if(localName.Equals("Row"))
            {
                m_blnSummary = true;
                m_recRow = this.E.Wg();
            }
            else if(m_blnSummary)
                m_strCurr = localName;
        }

        public void O(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            // At the end of a Row, the record is tagged with table K plus "Lines" and sent through
            // ySq. The line attribute of the first returned row goes to m_buffer, and failures are
            // added to err instead of being thrown.
            if(localName.Equals("Row"))
            {
                m_blnSummary = false;
                try
                {
                    m_recRow.SetAttr("table", this.K + "Lines");
                    ycq[] rs = ((yvi)this.E).fg(new ySq(), m_recRow);
                    m_buffer.IT(rs[0].GetAttr("line").ToString());
                }
                catch(System.Exception x)
                {
                    err += yUq.Sq(x);
                }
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
    }//ySr


    /// <summary>
    /// Inherits from the <code>ySg</code> and implements the <code>Yb</code> method.  The
    /// <code>Yb</code> method sends the SOAP-XML to the Dynamics GP service to update a record.
    /// </summary>
    internal class ySB : ySg, JS, PU
    {
        private ytg m_records = new ytg();

        public void Yb(yvc context)
        {
            // update_record is sent unchanged inside a root named by the lowercased gpobject. Here
            // createobject is not consulted, and companykeyid is set to -1 before the ySi call.
            const string XML = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";

            F(context);

            string strRecord = e.GetAttr("update_record");
            string strSoapObj = context.UY("gpobject").ToLower();

            this.m_records.Clear();
            this.v.SetAttr("companykeyid", "-1");
            this.v.SetAttr("record", String.Format(XML, strSoapObj, strRecord));
            ((yvi)context).vI(new ySi(), v, this);
        }

        public string eR()
        {
            string strXPath = "";

            return strXPath;
        }

        public void Ya(ycq record)
        {
            yvJ col = ((ycf)record).B();
            this.m_records.Add(col);            
        }


    }//ySB
}//namespace
