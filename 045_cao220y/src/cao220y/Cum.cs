/*
 * Inserts rows: S loads the query when needed and, if e's J() is null, sends a single insert
 * through j with G, a CxO, J and A. Otherwise ExecuteBatchInsert writes one POST part per source
 * row into a multipart batch body. Each part has a payload built by i and a Content-Length for
 * that payload. The method then removes "#temp" tables named in the mapping and posts the body
 * through statement.sX with a Cxv. F is then called with the results and no key list.
 */
using System;
using System.Text;
using System.Xml.XPath;
using System.Net;
using System.CodeDom.Compiler;
using Microsoft.Win32;
namespace cao220y{
    //batch inserts 
    internal class Cum : CuD, tGa
    {
        internal sxa<string, DQi> G = new sxa<string , DQi>();
        /// <summary>
        /// When B is not null, it replaces tableHref as the base of every POST URL.
        /// </summary>
        protected internal string B;
        protected internal Dki e;
        protected internal DiB ffe;
        protected internal string A = "";
        protected internal string J = "";
        /// <summary>
        /// While ffd is true, a "/" is added after the URL suffix.
        /// </summary>
        protected internal bool ffd = true;

        public string bz(){
            string result = "";
            return result;
        }

        public void bG(sns statement){
            this.k(statement);
            LoadQuery(statement);
            S(statement);
            return;
        }
        public void S(sns statement){
            q.eG("useidurl","" + fem);
            // LoadQuery runs here only when both fields are null, so values already set on ffe or
            // e are kept.
            if(ffe == null && e == null){
                LoadQuery(statement);
            }
            // Only a non-null e whose J() is null goes to j. Every other case goes to the batch
            // path.
            if(e != null && e.J() == null){
                j(statement, G, new CxO(), J, A, "", "insert", null);
            }else{
                ExecuteBatchInsert(statement);
            }
        }
        private void ExecuteBatchInsert(sns statement){
            bool isTest = !tEv.Un(d.sn("HTTPTestFile"));
		    string batchId = isTest ? "guid" : tEv.D();
            Clx body = new Clx();
	        if(!c){
                body.mp("--batch_" + batchId + "\r\n");
    	    }
            string changesetId = isTest ? "guid" : tEv.D();
            if(!c){
                body.mp("Content-Type: multipart/mixed; boundary=changeset_"+changesetId + "\r\n\r\n");
    	    }
            DWQ table = y(d, statement, q, ffe.R().Kl().M(), ffe.R().N(), true);
            string sourceTable = e.J().Kl().J();
            string tableName = table.Y();
            // The TableHref comes from tEv.AD applied to q's "batch_tablehref" entry and the
            // table's "other:TableHref" attribute. The Host value is then cut from it past "://"
            // up to the first "/".
            string tableHref = tEv.AD(q.UK("batch_tablehref"),table.cl("other:TableHref"));
            string host = Clm.F(tableHref, tableHref.IndexOf("://") + 3);
            if(host.Contains("/")){
                host = Clm.R(host, 0, host.IndexOf("/"));
            }
    	    // version, contentType, metadata and both column maps are passed to i for every row's
    	    // payload.
    	    double version = this.D();
            string contentType = g(table);
            sxa<string, CjW> columns = new sxa<string, CjW>();
            sxa<string, string> keyColumns = new sxa<string, string>();
            Cxm metadata = new Cxm();
            // C fills columns, keyColumns and metadata for tableName before any row is read.
            C(tableName,statement,columns,keyColumns, metadata);
            tym connection = d.ez();
            tyC reader = null;
            tys mapping = null;
            // This flag is true when either GenerateHTTPTestFile or HTTPTestFile does not satisfy
            // tEv.Un. It reaches only i.
            bool isTestRun = !tEv.Un(d.sn("GenerateHTTPTestFile")) || !tEv.Un(d.sn("HTTPTestFile"));
            try{
                reader = connection.A(new DBp(sourceTable));
                mapping = new tys(reader, e.J().Kz(), e.Kz(), e.Kl(), d);
            }catch(System.Exception ex){
                throw new tEt(Cth.M(ex));
            }
    	    if(reader.bs() > 0){
                int rowIndex = 0;
                while(reader.bd()){
    	            string urlSuffix = nF(reader);
                    if(!c){
                        changesetId = isTest ? "guid_" + (rowIndex + 1) : tEv.D();
                        body.mp("--batch_" + batchId + "\r\n");
                        body.mp("Content-Type: multipart/mixed; boundary=changeset_"+changesetId + "\r\n\r\n");
        	        }
                    body.mp("--changeset_"+changesetId + "\r\n");
	                body.mp("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
                    // Take a base ending in "Orders" with an empty urlSuffix and ffd true: the
                    // request targets "Orders/".
                    string requestUrl = (B != null ? B : tableHref)  + urlSuffix + (ffd ? "/" : "");
                    body.mp("POST " + requestUrl + " HTTP/1.1\r\nHost: " + host + urlSuffix+ "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: " + contentType+ "\r\nContent-ID: " + (rowIndex+1) + "\r\n");
                    if(fev){
                        body.mp("Cookie: " + d.sn("_sapcookie") + "\r\n");
                        body.mp("X-CSRF-Token: " +d.sn("") + "\r\n");
                    }
                    // Only the exact type "application/atom+xml" gets the Atom/XML accept list.
                    // Every other content type gets JSON.
                    if(contentType.Equals("application/atom+xml")){
                        body.mp("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
        	        }else{
                        body.mp("accept: application/json\r\n");
        	        }
                    string payload = i(reader,contentType,version, metadata,columns,keyColumns,mapping, "", "","insert",isTestRun);
                    // The declaration is added before Content-Length is computed, so the declared
                    // length includes it.
                    if(!tEv.Un(payload) && contentType.Contains("xml")){
                        payload = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + payload;
                    }
                    // The length is taken from tEv.tw(payload), not from the payload string
                    // itself.
                    body.mp("Content-Length: " +  tEv.tw(payload).Length + "\r\n");
                    body.mp("\r\n" + payload + "\r\n\r\n");
                    if(!c){
                        body.mp("--changeset_" + changesetId + "--\r\n\r\n");
                    }
                    rowIndex++;
                }
                // After the rows, the reader value at each mapping.B position is checked. A value
                // containing "#temp" at index 1 or later is dropped through Dph.i on a new
                // connection. A value starting with "#temp" at index 0 is skipped. Any failure
                // here becomes a tEt.
                for(int j = 0; j < mapping.L.Length; j++){
                    string tempTable = reader.Qc(mapping.B[j]);
                    if(tempTable != null && tempTable.ToLower().IndexOf("#temp") > 0){
                        try{
                            Dph.i(d.ez() , tempTable);
                        }catch(System.Exception ex){
                            throw new tEt(ex);
                        }
                    }
                }
            }
            if(!c){
                body.mp("--changeset_" + changesetId + "--\r\n\r\n");
            }
            body.mp("--batch_" + batchId + "--\r\n");
            q.eG("batchid", ""+batchId);
            q.eG("postdata", body.ToString());
            q.eG("continueonerror", "" + (c ? d.sn("ContinueOnError") : "true"));
            o(q);
            q.eG("parentType","Singleton");
            // For XML content types, the results are read from the Atom properties element of each
            // entry.
            if(contentType.Contains("xml")){
                q.eG("RepeatPath","/entry/content/properties");
            }
            sQO[] results = statement.sX(new Cxv(),q);
            // Unlike the delete batch, F gets null in place of a list of keys.
            this.F(statement, connection, keyColumns, results, fem, null);
        }
        /// <summary>
        /// bG calls this every time, so ffe and e are reread from the statement's "query" on each
        /// bG.
        /// </summary>
        private void LoadQuery(sns statement){
            ffe = (DiB)statement.Us("query");
            e = ffe.o();
        }
    }
}
