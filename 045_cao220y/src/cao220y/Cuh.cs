/*
 * Deletes rows through B, which takes one of two paths. When the query's F() exists and its J() is
 * null, one id is resolved, sent with HB and a Cxk, and one affected row is reported. Every other
 * case goes to ExecuteBatchDelete. That method reads the source rows and writes one DELETE part
 * per row into a multipart batch body. It also records each row's key values. It then posts the
 * body through statement.sX with a Cxv and hands the results and recorded keys to F.
 */
using System;
using System.Text;
using System.Xml.XPath;
using System.Net;
using System.CodeDom.Compiler;
using Microsoft.Win32;
namespace cao220y{
    //deletes rows by id, singly or as a batch
    internal class Cuh : CuD, tGa
    {
        /// <summary>
        /// When tEv.Un(G) does not hold, G is used as the "id" in place of the id computed by A on
        /// the single-row path.
        /// </summary>
        protected internal string G = "";
        public string bz()
        {
            string result = "";
            return result;
        }
        public void bG(sns statement)
        {
            this.k(statement);
            B(statement);
            return;
        }
        public void B(sns statement)
        {
            // Concatenating the bool gives "True" or "False". This value is written before either
            // path, so both see it in q.
            q.eG("useidurl", "" + fem);
            DiB query = (DiB)statement.Us("query");
            DWQ table = y(d, statement, q, query.R().Kl().M(), query.R().N(), true);
            if(query.F() != null && query.F().J() == null){
                query.F().Kz();
                string id = A(query.F().yG(), table, D());
                q.eG("id", tEv.Un(G) ? id : G);
                o(q);
                i(q,table);
                try{
                    HB(new Cxk(),null);
                }catch(tmi ex){
                    // Only these four message texts become a DCO carrying the same message. Any
                    // other tmi is rethrown as it is.
                    if(tEv.tM(ex).Contains("Resource not found for the segment") || tEv.tM(ex).Contains("The specified entity does not exist.") || tEv.tM(ex).Contains("Resource could not be discovered.") || tEv.tM(ex).Contains("Id is malformed.")){
                        throw new DCO(tEv.tM(ex));
                    }else{
                        throw ex;
                    }
                }
                // This is reached only when HB returned without throwing, so the count is fixed at
                // "1".
                statement.sV("@affectedrows", "1");
                statement.af();
            }else{
                ExecuteBatchDelete(statement,query,table);
            }
        }
        private void ExecuteBatchDelete(sns statement, DiB query, DWQ table)
        {
            // In test mode the fixed ids "guid", "guid_1", "guid_2" and so on replace tEv.D()
            // values, so the same rows give the same body text.
            bool isTest = !tEv.Un(d.sn("HTTPTestFile"));
            string batchId = isTest ? "guid" : tEv.D();
            Clx body = new Clx();
            // When c is false, each row later gets its own changeset id and its own batch part.
            // Two test rows use changeset_guid_1 and changeset_guid_2. When c is true, these
            // header lines are never written and every row shares this first changeset id.
            if(!c){
                body.mp("--batch_" + batchId + "\r\n");
            }
            string changesetId = isTest ? "guid" : tEv.D();
            if(!c){
                body.mp("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");
            }
            string tableName = table.Y();
            string tableHref = table.cl("other:TableHref");
            string sourceTable = query.F().J().Kl().J();
            // The Host value starts just past "://" in TableHref and is cut at the first remaining
            // "/". If "://" is missing, IndexOf gives -1, so the start offset becomes 2.
            string host = Clm.F(tableHref, tableHref.IndexOf("://") + 3);
            if(host.Contains("/")){
                host = Clm.R(host, 0, host.IndexOf("/"));
            }
            sxa<string, CjW> columns = new sxa<string, CjW>();
            sxa<string, string> keyColumns = new sxa<string, string>();
            DQi[] columnInfos = tvk.A(statement, table.P(), table.h(), tableName);
            for(int i = 0; i < columnInfos.Length; i++){
                CjW column = new CjW();
                column.fih = columnInfos[i].P();
                column.j = columnInfos[i].cl("other:internalcolumnname");
                // Columns whose internal name starts with "EvdeFen." are dropped before they reach
                // either map, so they can never be keys.
                if(column.j.StartsWith("EvdeFen.")){
                    continue;
                }
                column.v = columnInfos[i].q();
                column.n = columnInfos[i].cl("other:internaldatatype");
                column.h = columnInfos[i].cl("other:schemanamespace");
                column.s = columnInfos[i].nc();
                // Key columns map the internal name j to fih. The columns map is keyed by fih in
                // lower case.
                if(column.s){
                    keyColumns.W(column.j, column.fih);
                }
                columns.W(column.fih.ToLower(), column);
            }
            tym connection = d.ez();
            tyC reader = null;
            tys mapping;
            try{
                reader = connection.A(new DBp(sourceTable));
                mapping = new tys(reader, query.F().J().Kz(), query.F().J().Kz(), query.F().Kl(), d);
            }catch(System.Exception ex){
                throw new tEt(Cth.M(ex));
            }
            szk deletedKeys = new szk();
            int etagIndex = -1;
            if(reader.bs() > 0){
                int rowIndex = 0;
                while(reader.bd()){
                    sQO row = D(fej,reader, mapping);
                    string url = u(columns,table,D(),false, row,"");
                    // The etag position is looked up only on the first row and reused for all
                    // later rows. At -1 the etag stays "" before nW.
                    if(rowIndex == 0 && reader.Qr("etag") > -1){
                        etagIndex = reader.Qr("etag");
                    }
                    string etag = "";
                    if(etagIndex > -1){
                        etag = reader.Qc(etagIndex);
                    }
                    etag = nW(etag);
                    if(!c){
                        changesetId = isTest ? "guid_" + (rowIndex + 1) : tEv.D();
                        body.mp("--batch_" + batchId + "\r\n");
                        body.mp("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");
                    }
                    body.mp("--changeset_" + changesetId + "\r\n");
                    body.mp("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
                    // Content-ID counts rows from 1, so it matches the "guid_" numbering in test
                    // mode.
                    body.mp("DELETE " + url + x()+ " HTTP/1.1\r\nHost: " + host+ "\r\nAccept-Encoding: gzip, deflate\r\nContent-ID: " + (rowIndex + 1) + "\r\n");
                    if(fev){
                        body.mp("Cookie: " + d.sn("_sapcookie") + "\r\n");
                        body.mp("X-CSRF-Token: " +d.sn("") + "\r\n");
                    }
                    // When n is set and tEv.Un(etag) holds, the header becomes "If-Match: *".
                    if (n) body.mp(!tEv.Un(etag) ? "If-Match: " + etag + "\r\n" : "If-Match: *\r\n");
                    // With fem, the key recorded for each row is the row's URL under "Id".
                    // Otherwise every key column found in the reader by its lower-case name with a
                    // non-null value is recorded. deletedKeys gets one entry per row, in row
                    // order.
                    if(fem){
                        szW keyValues = new szW();
                        keyValues.S("Id",url);
                        deletedKeys.Add(keyValues);
                    }else{
                        szW keyValues = new szW();
                        szy keyEnumerator = keyColumns.Y();
                        while(keyEnumerator.aU()){
                            string key = (string)keyEnumerator.at();
                            string columnName = keyColumns.v(key);
                            if(reader.Qr(columnName.ToLower())  > -1){
                                string value = reader.Qc(reader.Qr(columnName.ToLower()));
                                if(value != null){
                                    keyValues.S(columnName , value);
                                }
                            }
                        }
                        deletedKeys.Add(keyValues);
                    }
                    body.mp("\r\n\r\n");
                    if(!c){
                        body.mp("--changeset_" + changesetId + "--\r\n\r\n");
                    }
                    rowIndex++;
                }
            }
            if(!c){
                body.mp("--changeset_" + changesetId + "--\r\n\r\n");
            }
            body.mp("--batch_" + batchId + "--\r\n");
            q.eG("batchid", ""+batchId);
            q.eG("postdata", body.ToString());
            // When c is false the value is always "true". When c is true it comes from the
            // ContinueOnError setting.
            q.eG("continueonerror", "" + (c ? d.sn("ContinueOnError") : "true"));
            o(q);
            q.eG("parentType","Singleton");
            sQO[] results = statement.sX(new Cxv(), q);
            this.F(statement, connection, keyColumns, results, fem,deletedKeys);
        }
    }
}
