/*
 * Builds an UPDATE statement with USE KEYS for one document and sends it to the server's query
 * endpoint, then reports success on the request. Va requires an id, turns it into an escaped
 * double-quoted literal the same way as the insert path, and joins the columnname/columnvalue
 * pairs into a SET list through BuildAssignments. It then fills updateTemplate with the
 * backtick-escaped table name, the id and the list. The parser reads rows from the root path, and
 * ReadResult uses the first row's status to set success and echoes the input id.
 */
namespace taldeza {
    using System;
    
    
    /// <summary>
    /// UPDATE `default` USE KEYS document::1 SET name="Bob"
    /// </summary>
    internal class Mby : MbM, qW {
        private MLN input;
        
        /// <summary>
        /// For table b, id doc1 and one column name with value "Bob" in quotes, this gives UPDATE
        /// `b` USE KEYS "doc1" SET `name` = "Bob".
        /// </summary>
        private string updateTemplate = "UPDATE `{0}` USE KEYS {1} SET {2}";
        
        public virtual void Va(MLN a) {
            this.input = a;
            base.r(this);
            base.chf = new Mbq(this.input);
            MbM.c(this.input, base.l);
            if ((MGL.A() == true)) {
                MGL.sl(this.input, null);
                base.l.Ps("UsePlatformHTTPClient=true");
            }
            string server = this.input.OL("server");
            string tableName = this.input.OL("TableName");
            string id = this.input.OL("id");
            if ((MGL.Tg(id) == true)) {
                throw new MSt("CouchbaseException", "You must declare an id (primary key) when inserting a new document.");
            }
            // The id is forced into quotes and its inner text escaped, backslashes first: doc1
            // becomes "doc1" and a"b becomes "a\"b".
            if ((id[0] != '"')) {
                id = ("\"" + id);
            }
            if ((id[(id.Length - 1)] != '"')) {
                id = (id + "\"");
            }
            id = ("\"" + (id.Substring(1, (id.Length - 2)).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""));
            string assignments = this.BuildAssignments(this.input);
            string query = MGL.sU(this.updateTemplate, tableName.Replace("`", "``"), id, assignments);
            base.l.PP(query);
            base.l.Pv(MbM.x(server, MbM.u));
            base.l.M("application/xml");
            base.chf.e(true);
            base.chf.ge('.');
            // The parser reads from the root with no column mappings, so ReadResult can look up
            // status by its raw name.
            base.chf.e(null, "/", true);
            try {
                Myo<MIt> results = new Myo<MIt>();
                base.l.Pc(base.l.z());
                MbM.y(this.input, base.l);
                results = base.chf.F();
                this.ReadResult(this.input, results);
            }
            catch (Exception ex) {
                MbM.I(this.input, base.l, ex);
                throw new MGM(ex);
            }
        }
        
        /// <summary>
        /// Each name is backtick-quoted with inner backticks doubled, while each value is inserted
        /// exactly as given. Pairs are joined with ", ", so a=1 and b=2 give `a` = 1, `b` = 2, and
        /// with no columns the result is an empty string.
        /// </summary>
        private string BuildAssignments(MLN request) {
            string assignments = "";
            int index = 0;
            for (
            ; (index < request.Ou("columnname")); 
            ) {
                if ((assignments.Equals("") != true)) {
                    assignments = (assignments + ", ");
                }
                assignments = (((((assignments + "`" + request.kQ("columnname", index).Replace("`", "``")) 
                                + "` = ") 
                                + request.kQ("columnvalue", index))));
                index = (index + 1);
            }
            string result = assignments;
            return result;
        }
        
        /// <summary>
        /// Reads only the first parsed row: success is True or False depending on whether status
        /// equals "success", and id is echoed from the input as given.
        /// </summary>
        private void ReadResult(MLN request, Myo<MIt> results) {
            MIt first = results.l(0);
            request.kV("success", (first.YN("status").Equals("success") + ""));
            request.kV("id", request.OL("id"));
            request.OY();
        }
        
        public virtual string QS() {
            string info = this.W();
            return info;
        }
        
        protected internal virtual string W() {
            string info = ((("<rsb:info desc=\'Updates the specified document in a bucket.\'>" + MbM.R) 
                        + "<input name=\'timeout\'           desc=\'Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.\' default=\'60\' /><input name=sslcert             desc=\'The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.\' def=\'TRUSTED\'/><input name=tablename             desc=\'The table where the document will be inserted.\'/><input name=server                desc=\'The address of the Couchbase server.\'/><input name=id                    desc=\'The unique id for the document.\'/><input name=columnname#           desc=\'The name of the column to be inserted.\'/><input name=columnvalue#          desc=\'The value of the column to be inserted.\'/><output name=rows@next            desc=\'The next page token of current result page.\' /><output name=*                    desc=\'Entities may be returned with many values.\'/></rsb:info>"));
            return info;
        }
    }
}
