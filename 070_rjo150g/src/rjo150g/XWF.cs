/*
 * Runs a directory search and configures every search parameter from the inputs before starting
 * it. xe goes through the shared XWX setup order (V, K, B, q, X) and sets the base DN and a
 * numeric scope. It builds two lookup tables keyed by lower-cased column name, one for push
 * formats and one for encodings, and stores them in H and cdj. It then passes time limit, page
 * size, sort order, the returned-values flag, the attribute list and the filter to K, and calls U
 * and b. Dc only describes the inputs; the constructor prepares the Xms held in d.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Web;
using EvdeFen.ODBC.MelmeTro;

namespace rjo150g
{
    ///<summary>
    ///Performs an LDAP search of the server at a specific location.
    ///</summary>
    internal class XWF : XWX, Bl {
        ///<summary>
        ///Provides the inputs and outputs for this stored procedure.
        ///</summary>
        public string Dc() {
            string info = "<rsb:info desc='Search the directory server using the base object specified in dn, using filter.'>" + 
                        T +
                        "<input name=authdn             desc='The Distinguished Name of a user with search permissions. Needed only if anonymous searching is not allowed.' source=ldap_authdn />" +
                        "<input name=password           desc='The password for the authdn user. Needed only if providing authdn.' source=ldap_password />" +
                        "<input name=dn                 desc='The path on the server to perform the search operation on.  Leaving this attribute empty will cause the operation to do a DSE Search (Directory Specific Entries).' default='' />" +  
                        "<input name=filter             desc='The filter to use for searching.'  required=true default='objectClass=*'/>"+
                        "<input name=sortAttributes     desc='The string of attribute names to sort on. Example: age -cn' />" +
                        "<input name=limitAttributes#   desc='Limits search results so only the specified attributes will be returned.' />" +
                        "<input name=returnValues       desc='Whether or not to return attribute values, or just the attribute name.' values='TRUE,FALSE' default='TRUE'/>" +   
                        "<input name=scope              desc='Controls the scope of LDAP search operations. Values can be BASEOBJECT, SINGLELEVEL, WHOLESUBTREE.' values='BASEOBJECT,SINGLELEVEL,WHOLESUBTREE' default='BASEOBJECT' required=true/>" +
                        "<input name=pageSize           desc='The maximum number of results per page. This is done internally, and simply determines how many records get returned by the server at a time.  A value of 0 will attempt to get all the records back in a single page.' default='250' />" +                   
                        "<input name=sizeLimit          desc='Maximum number of entries that can be returned by the next search operation.  A value of 0 means that no size limits are in effect for the search.' default='0'/>" +
                        "<input name=timeLimit          desc='A time limit for the next search operation (in seconds).  A value of 0 means that no time limits are in effect for the search.' default='0'/>" +                   
                        "<input name=pushDataFormat#    desc='The format to push the data in.' options='HASH,DELIMITED,BYCOLUMN'/>" +
                        "<input name=pushDataFormatCol# desc='The corresponding columnName for the pushDataFormat.' />" +
                        "<input name=encodingType#      desc='The encoding type of the corresponding encodingColumn' options='BASE64,UTF8' />" +
                        "<input name=encodingCol#       desc='The encoding column of the corresponding encodingType' />" +
                        "<input name=delimiter          desc='If pushing data as delimited, this sets the delimiter character' default=';' />" +
                        "<output name=*                 desc='Attribute values.  If there is more than one value, the attribute names are followed by an index that specifies their position in the value list.'/>" +
                        "<output name=dn                desc='The Distinguished Name of the entry.'/>" +
                        "</rsb:info>";
			return info;
        }

        ///<summary>
        ///Performs the operation based off the inputs of this stored procedure.
        ///</summary>
        public void xe(XHy item) {
            // Same setup order as the other XWX procedures; every K call below depends on K having
            // been created here.
            V = item;
            K = new BG(this);
            B = "search";
            q(B);
            X();
            K.q(item.iA("dn"));
            // Scope text is lower-cased before matching, so WholeSubtree and WHOLESUBTREE both
            // give 2; BASEOBJECT, an empty value and any unknown text all fall through to 0.
            string scope = Xor.AW(item.iA("scope").ToLower(), "");
            if (scope.Equals("singlelevel")) {
                K.y(1);
            } else if (scope.Equals("wholesubtree")) {
                K.y(2);
            } else {
                K.y(0);
            }

            // The pushDataFormat# and pushDataFormatCol# lists are paired by position, so a count
            // mismatch is rejected before any pair is stored.
            if (item.ir("pushDataFormat") > 0) {
                if (item.ir("pushDataFormat") != item.ir("pushDataFormatCol")) {
                    throw XWe.y("LDAP Search Entries Exception", "pushDataFormat and pushDataFormatCol must be the same length.");
                }
                // Entry i maps the lower-cased column to its format; for example
                // pushDataFormatCol#=Mail with pushDataFormat#=DELIMITED stores mail -> DELIMITED.
                H = new Xmn();
                for (int i = 0; i < item.ir("pushDataFormat"); i++) {
                    H.g(item.DS("pushDataFormatCol", i).ToLower(), item.DS("pushDataFormat", i));
                }
            }

            // The encodingType# and encodingCol# lists are paired the same way, and a count
            // mismatch is rejected in the same manner.
            if (item.ir("encodingType") > 0) {
                if (item.ir("encodingType") != item.ir("encodingCol")) {
                    throw XWe.y("LDAP Search Entries Exception", "encodingType and encodingCol must be the same length.");
                }
                // Keys are lower-cased here too, so column names given in any case map to the same
                // entry.
                cdj = new Xmn();
                for (int i = 0; i < item.ir("encodingType"); i++) {
                    cdj.g(item.DS("encodingCol", i).ToLower(), item.DS("encodingType", i));
                }
            }

            // The three numeric limits are all read through Xor.E with the same ldap:search
            // context string.
            int timeLimit = Xor.E(item, "timeLimit", "ldap:search");
            // The key is lower-case pagesize, the same key XWo writes when it copies the
            // connection's PageSize into the inputs.
            int pageSize = Xor.E(item, "pagesize", "ldap:search");
            // The size limit is kept on the field e rather than passed to K, and the log line
            // below reads it from there.
            this.e = Xor.E(item, "sizeLimit", "ldap:search");
            string sortAttributes = Xor.AW(item.iA("sortAttributes"), "");
            string filter = Xor.AW(item.iA("filter"), "");
            K.kk(sortAttributes);
            K.n(timeLimit);
            K.m(pageSize);
            K.s(Xor.Ak(item.iA("returnValues"), true));
            // The limit list is written to y as one line: a header, then each name followed by a
            // tab inside the loop, then an empty call after the loop.
            y("LDAP Search: LimitAttributes: ", 3, true, false, true);
            int attrIndex;
            // Each limitAttributes# entry is passed to K.I in input order; with no entries the
            // loop body never runs.
            for (attrIndex = 0; attrIndex < item.ir("limitAttributes"); attrIndex++) {
                K.I(item.DS("limitAttributes", attrIndex));
                y(item.DS("limitAttributes", attrIndex) + "\t", 3, false, false, false);
            }
            y("", 3, true, false, false);
            y("LDAP Search: Filter='" + filter + "' Sort='" + sortAttributes + "' PageSize='" + pageSize + "' SearchSize='" + this.e + "' TimeLimit='" + timeLimit + "'", 3, true, false, true);
            // The filter is the last value handed to K before U and b run, so any new search
            // parameter has to be set above this line.
            K.kF(filter);
            U();
            b();
            // l becomes true only when K.P() returns 0; unlike the other procedures, this method
            // writes no resultcode or success output itself.
            if (K.P() == 0) {
                l = true;
            }
            E();
        }

        /// <summary>
        /// Each XWF instance gets its own Xms in d.
        /// </summary>
        public XWF() {
            d = new Xms();
        }
        internal Xms d;
    }
}
