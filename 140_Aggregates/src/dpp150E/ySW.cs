/*
 * Updates one Dynamics GP record, or one line of a document, by fetching the current XML and
 * replacing only the elements that the update map names. Yb loads the column list for K through Ya
 * into m_columns, fetches the record by id, and stores the text of each top-level element as a
 * separate entry. CheckExistance turns each mapped element into a numbered placeholder, placed
 * either where the element already is or where its column falls in m_columns, and collects the new
 * element texts from the update record. The placeholder text and values then go to yUq.Js. For a
 * line, GetNextLineRecord picks the target line and CheckParents places the edited line back into
 * the document's a:Lines list before the ySi call.
 */
using System;
using System.Data.Common;

using EvdeFen.UOJ.JSTFramework;
using EvdeFen.UOJ.JSTCore;
using EvdeFen.UOJ.Messages;
using EvdeFen.UOJ.Service.JSTBase;

namespace dpp150E
{
    /// <summary>
    /// Inherits from the <code>ySg</code> and implements the <code>Yb</code> method.  The
    /// <code>Yb</code> method sends the SOAP-XML to the Dynamics GP service to update a record.
    /// </summary>
    internal class ySW : ySg, JS, PU
    {
        /// <summary>
        /// Column metadata rows in the order they arrive through Ya; their positions are the schema
        /// order that ItemNoInXMLSchema reports.
        /// </summary>
        private ytg m_columns = new ytg();

        public string eR()
        {
            string strXPath = "";

            return strXPath;
        }

        public void Yb(yvc context)
        {
            F(context);
            LoadColumns();

            bool blnLines = yUq.h(this.v.GetAttr("issaleslines"), false);

            string strPath = e.GetAttr("update_map");
            string strLineId = "";
            string strSettingRecord;
            string strSubId = "";

            string strSoapObj = context.UY("gpobject");
            // A line takes its document id from update_lineskey and the line to change from
            // update_lineid. A record takes update_id, plus update_subid when the context has a
            // subkey.
            if( blnLines )
            {
                strLineId = e.GetAttr("update_lineid");
                strSettingRecord = e.GetAttr("update_linerecord");
                v.SetAttr("id", e.GetAttr("update_lineskey"));
            }
            else
            {
                strSettingRecord = e.GetAttr("update_record");
                v.SetAttr("id", e.GetAttr("update_id"));

                if( !yUq.gq(context.UY("subkey")) )
                {
                    strSubId = e.GetAttr("update_subid");
                    if( yUq.gq( strSubId ) )
                        throw new yUc("The column " + context.UY("subkey") + " must be specified.");
                    v.SetAttr("subid", strSubId);
                }
            }

            // responseonly is set before the yPZ call, and the first returned row's gp:response
            // holds the current record XML.
            v.SetAttr("responseonly", "true");
            ycq[] rsResponse = ((yvi)context).fg(new yPZ(), v);
            string strResult = rsResponse[0].GetAttr("gp:response");            

            ytq<string> aRecords = new ytq<string>();
            ytq<string> aLineRecords = new ytq<string>();

            Jx rdr = new Jx();
            rdr.N(true);
            rdr.E(strResult);
            // Path to the children of the result element; for example, gpobject Customer gives
            // /GetCustomerByKeyResponse/GetCustomerByKeyResult/. The loop stores each child's text
            // in aRecords in document order and returns the reader to strRoot after each one.
            string strRoot = "/Get" + strSoapObj + "ByKeyResponse/Get" + strSoapObj + "ByKeyResult/";
            rdr.F(strRoot);
            for(int i = 0; i < rdr.u(); i++)
            {
                rdr.F(strRoot + rdr.A(i));
                aRecords.Add(rdr.A());
                rdr.F(strRoot);
            }

            // A one-element array, so GetNextLineRecord can hand back the 1-based position of the
            // matched line; -1 means no line matched.
            int[] iarrItemNo = new int[]{-1};
            if( blnLines )
            {
                GetNextLineRecord(rdr, strRoot, strLineId, iarrItemNo, aLineRecords);
                if( aLineRecords.h() == 0 || iarrItemNo[0] == -1)
                    throw new yUc("The line item to update, " + strLineId + ", could not be found.");
            }

            yEc mapper = new yEc(context);
            mapper.A(null, new ytE<string>(), true);
            mapper.o(strPath);
            ytE<ycq> rsMap = mapper.S();

            ytq<string> aKeys = new ytq<string>();
            // The first row the mapper yields from update_map lists the updated columns. Each
            // attribute name contributes the first piece of ygv.S(name, "_"), added once, giving
            // the element names to replace.
            if( rsMap.q() > 0 )
            {                               
                string[] attrs = rsMap.t(0).ListAttrs();
                foreach(string thisOne in attrs)
                {
                    string key = ygv.S(thisOne, "_")[0];
                    if(!aKeys.Contains(key))
                        aKeys.Add(key);
                }
            }
                        
            ytq<string> aValues = new ytq<string>();
            string line;
            if( blnLines )
            {                
                // The line is filled with its own values first, then put into the {0} that
                // CheckParents leaves in the parent document.
                line = CheckExistance(aLineRecords, aKeys, strSettingRecord, aValues);                
                line = yUq.Js(line, (string[])aValues.ToArray(typeof(string)));

                string parents = CheckParents(rdr, strRoot, aRecords, iarrItemNo[0]);
                line = yUq.Js(parents, new string[]{ line });
            }
            else
            {
                line = CheckExistance(aRecords, aKeys, strSettingRecord, aValues);                
                line = yUq.Js(line, (string[])aValues.ToArray(typeof(string)));
            }

            // When createobject is set, it names the root element instead of gpobject.
            if( yUq.gq( context.UY("createobject") ) )
                v.SetAttr("record", String.Format(ySg.a, strSoapObj, line));
            else
                v.SetAttr("record", String.Format(ySg.a, context.UY("createobject"), line));
            ((yvi)context).vI(new ySi(), v, this);
        }

        private void GetNextLineRecord(Jx rdr, string strRootFirst, string strLookup, int[] iItemNo, ytq<string> aRC)
        {
            // The line element is "a:" plus K, with the final s of Lines dropped; for example,
            // SalesLines gives a:SalesLine. Lines are walked with 1-based indexes, and the search
            // stops at the first whose Key/LineSequenceNumber matches strLookup under ygv.P. That
            // line's position goes to iItemNo[0] and each of its children's text goes to aRC.
            string strRoot = "a:" + this.K;
            if( strRoot.EndsWith("Lines"))
                strRoot = strRoot.Substring(0, strRoot.Length - 1);

            rdr.F(strRootFirst + "a:Lines/");
            for(int i = 0; i < rdr.u(); i++)
            {
                rdr.F(strRootFirst + "a:Lines/" + strRoot + "[" + (i+1) + "]/a:Key/a:LineSequenceNumber/");
                string strPeak = rdr.i();
                rdr.F(strRootFirst + "a:Lines/");

                if( !yUq.gq(strPeak) && ygv.P(strPeak, strLookup) )
                {
                    rdr.F(strRootFirst + "a:Lines/" + strRoot + "[" + (i+1) + "]/");
                    iItemNo[0] = (i+1);
                    for(int x = 0; x < rdr.u(); x++)
                    {
                        rdr.F(strRootFirst + "a:Lines/" + strRoot + "[" + (i+1) + "]/" + rdr.A(x) + "/");
                        aRC.q(rdr.A());
                        rdr.F(strRootFirst + "a:Lines/" + strRoot + "[" + (i+1) + "]/");
                    }
                    return;
                }
            }
        }

        private string CheckParents(Jx rdr, string strRootFirst, ytq<string> aRecords, int iItemNo)
        {
            // Rebuilds the lines list with the target line replaced by <line element>{0}</line
            // element> and the other lines kept as read. Among the top-level entries, the one
            // starting with <a:Lines in any case is replaced by the rebuilt list, and entries for
            // which yUq.gq holds are dropped.
            string strRoot = "a:" + this.K;
            if( strRoot.EndsWith("Lines"))
                strRoot = strRoot.Substring(0, strRoot.Length - 1);

            ygt buffer = new ygt();
            rdr.F(strRootFirst + "a:Lines/");

            for(int i = 0; i < rdr.u(); i++)
            {             
                rdr.F(strRootFirst + "a:Lines/" + rdr.A(i) + "[" + (i+1) + "]/");

                if(i+1 == iItemNo)
                    buffer.IT("<" + strRoot + ">{0}</" + strRoot + ">");
                else
                    buffer.IT(rdr.A());

                rdr.F(strRootFirst + "a:Lines/");
            }

            ygt s = new ygt();
            foreach(string thisOne in aRecords)
            {
                if( !yUq.gq(thisOne) )
                {
                    if( thisOne.ToLower().StartsWith("<a:Lines".ToLower()))
                        s.IT("<a:Lines>" + buffer.ToString() + "</a:Lines>");
                    else
                        s.IT(thisOne);
                }
            }

            string strResult = s.ToString();
            return strResult;
        }

        private void LoadColumns()
        {
            // Asks JE for K's columns with this as the receiver, so they arrive through Ya into
            // m_columns. It must run before ItemNoInXMLSchema is used.
            ycq table = this.E.Wg();
            table.SetAttr("connectionobject", ySt.L(this.E));
            table.SetAttr("query:table", this.K);
            ((yvi)this.E).vI(new JE(), table, this);
        }

        private string CheckExistance(ytq<string> aRecords, ytq<string> aKeys, string strUpdRec, ytq<string> aValues)
        {
            ygt sb = new ygt();
            ytJ<string, string> mapKeys = new ytJ<string, string>();
            int iInc = (-1);

            // For each mapped element name, an existing element of that name is swapped for a
            // placeholder {n}, with n counting from 0. mapKeys records which name each placeholder
            // stands for, and aValues receives the new element text in the same order, so the nth
            // value matches {n}.
            foreach(string thisOne in aKeys)
            {
                bool blnFound = false;
                foreach(string thisRecord in aRecords)
                {
                    // The match is a case-insensitive prefix test against <a:name, and the first
                    // entry that starts that way is taken.
                    if( thisRecord.ToLower().StartsWith("<a:"+thisOne.ToLower()) )
                    {
                        blnFound = true;
                        string strRecord = this.ExtractElement("a:" + thisOne.ToLower(), strUpdRec);
                        // When the update record lacks the element, the existing element stays as
                        // it is.
                        if(!yUq.gq(strRecord))
                        {
                            int replaceIndex = aRecords.IndexOf(thisRecord);
                            string strRuleKey = "{" + (++iInc) + "}";
                            mapKeys.k(strRuleKey, thisOne);
                            aRecords.u(strRuleKey, replaceIndex);
                            aValues.q(strRecord);
                        }
                        break;
                    }
                }

                // An absent element is added only when its column exists and is not read-only. The
                // placeholder goes after the last entry whose column comes earlier in m_columns.
                // For example, with columns Name(0), Phone(1), Address(2) and entries Name,
                // Address, a new Phone goes right after Name. With no such entry, it goes to the
                // end.
                if(!blnFound)
                {
                    int itemNoInXMLSchema = ItemNoInXMLSchema(thisOne);
                    string after = null;

                    if( itemNoInXMLSchema >= 0)
                    {
                        foreach(string thisRecord in aRecords)
                        {
                            string element = null;
                            // A placeholder is resolved to its element name through mapKeys; a
                            // plain entry uses the tag text from position 1 up to its first '>'.
                            if( thisRecord.StartsWith("{") )
                                element = mapKeys.t(thisRecord.Substring(0, thisRecord.IndexOf("}")+1));
                            else
                                element = ygv.h(thisRecord, 1, thisRecord.IndexOf(">"));

                            int index = ItemNoInXMLSchema(element);
                            if(index != -1)
                            {
                                if( itemNoInXMLSchema > index )
                                    after = thisRecord;
                            }
                            
                        }
                   
                        string strRecord = this.ExtractElement("a:" + thisOne.ToLower(), strUpdRec);
                        if(!yUq.gq(strRecord))
                        {
                            string strRuleKey = "{" + (++iInc) + "}";
                            mapKeys.k(strRuleKey, thisOne);
                            if( yUq.gq(after) )
                            {
                                aRecords.q(strRuleKey);
                                aValues.q(strRecord);
                            }
                            else
                            {
                                aRecords.N(strRuleKey, aRecords.IndexOf(after) + 1);
                                aValues.q(strRecord);
                            }
                        }
                    }//if(itemNoInXMLSchema >= 0)
                }
            }

            foreach(string thisOne in aRecords)
            {
                sb.IT(thisOne);
            }

            string strPath = sb.ToString();
            return strPath;
        }

        private int ItemNoInXMLSchema(string key)
        {
            // Returns the position in m_columns of the first column whose other:gpitem (or
            // columnname) matches the key after removing its a: prefix, or begins with the key
            // plus an underscore, so a:Address matches Address_City. Read-only columns and misses
            // give -1.
            if(yUq.gq(key))
                return -1;
            if(key.StartsWith("a:"))
                key = key.Replace("a:", "");
            key = key.ToLower();
            for(int i = 0; i < m_columns.q(); i++)
            {
                ycq col = (ycq)m_columns.C(i);
                string strColName = col.GetAttr("other:gpitem");
                if( yUq.gq(strColName))
                    strColName = col.GetAttr("columnname");
                strColName = strColName.ToLower();
                if(ygv.P(strColName, key) || strColName.StartsWith(key + "_"))
                {
                     if(yUq.h(col.GetAttr("isreadonly"), false))
                         return -1;
                     else
                        return i;
                }
            }
            return -1;
        }

        private string ExtractElement(string key, string replace)
        {
            // Finds <a:key and </a:key> case-insensitively but returns a slice of the original
            // text, so the element's own case is kept. iEnd + key.Length + 3 reaches past the
            // closing tag: for a:name (6 characters), the tag </a:name> is 9 characters. An empty
            // string is returned when either tag is missing.
            if(!key.StartsWith("a:"))
                key = "a:" + key;
            key = key.ToLower();
            string strSource = replace.ToLower();

            if(strSource.IndexOf(key) != -1)
            {
                int iStart = strSource.IndexOf("<" + key);
                int iEnd = strSource.IndexOf("</" + key + ">");                
                if( iStart == -1 || iEnd == -1)
                    return "";
                else
                    return ygv.h(replace, iStart, iEnd + key.Length + 3);
            }
            else
                return "";
        }

        public void Ya(ycq record)
        {
            // Unlike the other receivers in this namespace, the metadata row itself is kept, not
            // its B() result.
            m_columns.Add(record);     
        }
    }//ySW
}//namespace
