/*
 * Runs delete, insert and search operations for an entity set, each through Execute, which calls
 * the inherited r(a) first. DeleteRequest either deletes one entity directly or, like
 * InsertRequest, reads every row of a source table and writes one request per row into a
 * multipart/mixed batch body with a single changeset. In both batch paths the body, its boundary
 * and the ContinueOnError setting are passed to cvb, a.TB runs a BatchCommand, and Q receives the
 * returned values together with ad, L1 and cvd. SearchRequest passes a handler and cvb to a.CR and
 * registers itself as the callback.
 */
namespace App.Connector.Metadata {
    using System;

    internal class DeleteRequest : FeedBase, IOperation {
        public string GetDefaultValue() {
            string sw = "";
            return sw;
        }
        public void Execute(ConnectionContext a) { 
            r(a);
            DeleteEntity(a);
        }
        /// <summary>
        /// One branch deletes a single entity through a ResourceRequest; the other turns each row
        /// of the table named by PTVersion into a DELETE part of one batch.
        /// </summary>
        public void DeleteEntity(ConnectionContext a) { 
            cvb.aI("useidurl",cvd+"");
            TableSource query=((TableSource)a.oC("query"));
            EntitySetInfo inTbl=ConnectionValidator.X(a,query.X().g(),true);
            string id;
            // The single-entity branch is taken only when query.c() exists and its E() is null;
            // every other case goes to the batch branch.
            if (query.c()!=null && query.c().E()==null) {
                query.c().VP();
                id=r(query.c().VD(),inTbl,E()); 
                // The "id" entry is EntityId, unless StringHelper.Ov(EntityId) is true; then it is
                // the id computed from query.c().
                cvb.aI("id",StringHelper.Ov(this.EntityId)?id:this.EntityId);
                v(cvb);
                J(cvb,inTbl);
                try {
                    W(new ResourceRequest(),null);
                }
                catch(ConnectorException e) {
                    // Only these four server messages are rethrown as BatchException, keeping the
                    // same text; any other ConnectorException is rethrown unchanged.
                    if (StringHelper.MB(e).Contains("Resource not found for the segment") || StringHelper.MB(e).Contains("The specified entity does not exist.") || StringHelper.MB(e).Contains("Resource could not be discovered.") || StringHelper.MB(e).Contains("Id is malformed.")) throw new BatchException(StringHelper.MB(e));
                    else throw e;
                }
                // A successful single delete always reports exactly one affected row.
                a.TP("@affectedrows","1");
                a.Ga();
            }
            else { 
                bool isHTTPTest=!StringHelper.Ov(cve.CC("HTTPTestFile"));
                // When HTTPTestFile is given, both boundaries are the fixed text "guid", so
                // repeated runs produce identical bodies; otherwise each run uses fresh Guids.
                string bBoundary=isHTTPTest?"guid":System.Guid.NewGuid().ToString();
                BatchBodyWriter batchData=new BatchBodyWriter();
                batchData.Gq("--batch_"+bBoundary+"\r\n");
                string cBoundary=isHTTPTest?"guid":System.Guid.NewGuid().ToString();
                batchData.Gq("Content-Type: multipart/mixed; boundary=changeset_"+cBoundary+"\r\n\r\n");
                string verbTablePath=inTbl.y();
                string tableHref=inTbl.Va("other:TableHref");
                string PTVersion=query.c().E().Vf().J();
                // Takes the position just past "://" (for example 5 + 3 = 8) and, if the result
                // still contains "/", cuts at that slash; d becomes the Host header of every part.
                string d=UrlHelper.p(tableHref,tableHref.IndexOf("://")+3);
                if (d.IndexOf("/")>-1) d=UrlHelper.h(d,0,d.IndexOf("/"));
                LookupMap<string,EntityProperty> L0=new LookupMap<string,EntityProperty>();
                LookupMap<string,string> L1=new LookupMap<string,string>();
                ResultColumn[] crit0=ConnectionValidator.p(a,inTbl.A(),inTbl.s(),verbTablePath);
                for (int i=0; i<crit0.Length; ++i) {
                    EntityProperty metadata=new EntityProperty();
                    metadata.L=crit0[i].r();
                    metadata.w=crit0[i].Va("other:internalcolumnname");
                    // Columns whose internal name carries this prefix are left out of both maps.
                    if (metadata.w.StartsWith("EvdeFen.")) continue;
                    metadata.N=crit0[i].p();
                    metadata.E=crit0[i].Va("other:internaldatatype");
                    metadata.d=crit0[i].Va("other:schemanamespace");
                    metadata.cym=crit0[i].xA();
                    // Only columns whose xA() is true go into L1, keyed by internal name; L1 later
                    // decides which values go into each result row.
                    if (metadata.cym) L1.g(metadata.w,metadata.L);
                    L0.g(metadata.L.ToLower(),metadata);
                }
                DataSource ad=cve.HC();
                ResultSet e=null;
                EntityReader g=null;
                try {
                    e=ad.F(new TableName(PTVersion));
                    g=new EntityReader(e,query.c().E().VP(),query.c().E().VP(),query.c().Vf(),(ConnectionProperties)cve);
                }
                catch(Exception x) {
                    throw new DataException(ErrorFormatter.h(x));
                }
                BatchRequest hm0=new BatchRequest();
                int etagiOrdinal=-1;
                // Parts are written only when e.Sa() is positive, one per row while e.SS()
                // advances; i is zero-based, so Content-ID starts at 1.
                if (e.Sa()>0) for (int i=0; e.SS(); ++i) {
                    AuthParameters vals=FeedBase.i(cva,e,g);
                    id=r(L0,inTbl,E(),false,vals,"");
                    // The etag column is looked up once, on the first row, and that ordinal is
                    // reused for all later rows.
                    if (i==0 && e.Hn("etag")>-1) etagiOrdinal=e.Hn("etag");
                    string etag="";
                    if (etagiOrdinal>-1) etag=e.HY(etagiOrdinal);
                    etag=XX(etag);
                    batchData.Gq("--changeset_"+cBoundary+"\r\n");
                    batchData.Gq("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
                    batchData.Gq("DELETE "+id).Gq(nf()).Gq(" HTTP/1.1\r\nHost: ").Gq(d).Gq("\r\nAccept-Encoding: gzip, deflate\r\nContent-ID: ").Gq(i+1).Gq("\r\n");
                    if (cvl) { 
                        batchData.Gq("Cookie: "+cve.CC("_sapcookie")+"\r\n");
                        batchData.Gq("X-CSRF-Token: "+cve.CC("")+"\r\n");
                    }
                    // When M is set, each part gets If-Match with the row's etag after XX, or "*"
                    // when that etag is empty, so the delete is not conditional.
                    if (M) batchData.Gq(!StringHelper.Ov(etag)?("If-Match: "+etag+"\r\n"):"If-Match: *\r\n");
                    // With cvd set, each result row holds only the computed Id; otherwise it holds
                    // the L1 columns taken from the current row.
                    if (cvd) {
                        ResultRow oi=new ResultRow();
                        oi.A("Id",id);
                        hm0.Add(oi);
                    }
                    else {
                        ResultRow oi=new ResultRow();
                        ColumnIterator hk1=L1.N();
                        while (hk1.nx()) {
                            string ds=(string)hk1.nl();
                            string et=L1.c(ds);
                            // The column is matched in e by its lowercased name; a column missing
                            // from the row is added with a null value.
                            if (e.Hn(et.ToLower())>-1) oi.A(et,e.HY(e.Hn(et.ToLower())));
                            else oi.A(et,null);
                        }
                        hm0.Add(oi);
                    }
                    batchData.Gq("\r\n\r\n");
                }
                // The closing changeset and batch delimiters end with "--" and must come after the
                // last part.
                batchData.Gq("--changeset_"+cBoundary+"--\r\n\r\n");
                batchData.Gq("--batch_"+bBoundary+"--\r\n");
                cvb.aI("batchid",bBoundary);
                cvb.aI("postdata",batchData.ToString());
                cvb.aI("continueonerror",cve.CC("ContinueOnError"));
                v(cvb);
                cvb.aI("parentType","Singleton");
                AuthParameters[] valsFinal=a.TB(new BatchCommand(),cvb);
                // Q gets the values returned by the batch together with L1 and cvd, which decide
                // the result rows built in the loop.
                Q(a,ad,L1,valsFinal,cvd);
            }
        }


        protected internal string EntityId = "";
    }

    internal class InsertRequest : FeedBase, IOperation {
        public string GetDefaultValue() {
            string sw = "";
            return sw;
        }
        public void Execute(ConnectionContext a) { 
            r(a);
            InitQuery(a);
            RunInsert(a);

        }
        public void RunInsert(ConnectionContext a) { 
            cvb.aI("useidurl",cvd+"");
            // Lets RunInsert be called directly without Execute, by loading Query and Association
            // when neither is set yet.
            if (Query==null && Association==null) InitQuery(a);
            // When the association has no m(), a single insert goes through x using PropertyMap,
            // CollectionName and EntityPath; otherwise rows are inserted through a batch.
            if (Association!=null && Association.m()==null) x(a,PropertyMap,new InsertCommand(),CollectionName,EntityPath,"","insert",null);
            else ExecuteBatch(a);
        }
        /// <summary>
        /// Writes one POST part per row of the table named by Association.m(), with a body that n
        /// builds, and sends them all as one changeset.
        /// </summary>
        private void ExecuteBatch(ConnectionContext a) { 
            bool isHTTPTest=!StringHelper.Ov(cve.CC("HTTPTestFile"));
            string bBoundary=isHTTPTest?"guid":System.Guid.NewGuid().ToString();
            BatchBodyWriter batchData=new BatchBodyWriter();
            batchData.Gq("--batch_").Gq(bBoundary).Gq("\r\n");
            string cBoundary=isHTTPTest?"guid":System.Guid.NewGuid().ToString();
            batchData.Gq("Content-Type: multipart/mixed; boundary=changeset_").Gq(cBoundary).Gq("\r\n\r\n");
            EntitySetInfo etbl=ConnectionValidator.X(a,Query.X().g(),true);
            string PTVersion=Association.m().Vf().J();
            string verbTablePath=etbl.y();
            // StringHelper.YG gets cvb's "batch_tablehref" value and the entity set's TableHref,
            // and its result is used as the base URL.
            string tableHref=StringHelper.YG(cvb.oK("batch_tablehref"),etbl.Va("other:TableHref"));
            string d=UrlHelper.p(tableHref,tableHref.IndexOf("://")+3);
            if (d.Contains("/")) d=UrlHelper.h(d,0,d.IndexOf("/"));
            double ResourceValue=E();
            string contentType=this.d(etbl);
            LookupMap<string,EntityProperty> L0=new LookupMap<string,EntityProperty>();
            LookupMap<string,string> L1=new LookupMap<string,string>();
            ChangeSetState meta=new ChangeSetState();
            // r fills L0, L1 and meta from the entity set's columns; n reads them again for each
            // row body.
            r(verbTablePath,a,L0,L1,meta);
            DataSource ad=cve.HC();
            ResultSet e=null;
            EntityReader g=null;
            // hm0 is true when StringHelper.Ov is false for GenerateHTTPTestFile or for
            // HTTPTestFile, and it is passed on to n.
            bool hm0=!StringHelper.Ov(cve.CC("GenerateHTTPTestFile"))||!StringHelper.Ov(cve.CC("HTTPTestFile"));
            try {
                e=ad.F(new TableName(PTVersion));
                g=new EntityReader(e,Association.m().VP(),Association.VP(),Association.Vf(),(ConnectionProperties)cve);
            }
            catch(Exception x) {
                throw new DataException(ErrorFormatter.h(x));
            }
            if (e.Sa()>0) for (int i=0; e.SS(); ++i) {
                string id=s(e);
                batchData.Gq("--changeset_").Gq(cBoundary).Gq("\r\n");
                batchData.Gq("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
                // The target is BaseUrlOverride, or tableHref when that is null, followed by the
                // row id and, while TrailingSlash holds, a "/".
                string path=(BaseUrlOverride==null?tableHref:BaseUrlOverride)+id+(TrailingSlash?"/":"");
                batchData.Gq("POST ").Gq(path).Gq(" HTTP/1.1\r\nHost: ").Gq(d).Gq(id).Gq("\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: ").Gq(contentType).Gq("\r\nContent-ID: ").Gq(i+1).Gq("\r\n");
                if (cvl) { 
                    batchData.Gq("Cookie: ").Gq(cve.CC("_sapcookie")).Gq("\r\n");
                    batchData.Gq("X-CSRF-Token: ").Gq(cve.CC("")).Gq("\r\n");
                }
                // Only the exact type "application/atom+xml" gets the XML accept list; any other
                // content type gets JSON.
                if (contentType.Equals("application/atom+xml")) {
                    batchData.Gq("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
                }
                else {
                    batchData.Gq("accept: application/json\r\n");
                }
                string result=n(e,contentType,ResourceValue,meta,L0,L1,g,"","","insert",hm0);
                // A non-empty body is given an XML declaration when the content type contains
                // "xml": an atom+xml body gets the declaration, while a JSON body or an empty
                // result stays as it is.
                if (!(StringHelper.Ov(result) || !contentType.Contains("xml"))) result="<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n"+result;
                // Content-Length is taken from StringHelper.Mk(result) after the declaration has
                // been added, so the declaration counts toward it.
                batchData.Gq("Content-Length: ").Gq(StringHelper.Mk(result).Length).Gq("\r\n");
                batchData.Gq("\r\n").Gq(result).Gq("\r\n\r\n");
            }
            batchData.Gq("--changeset_").Gq(cBoundary).Gq("--\r\n\r\n");
            batchData.Gq("--batch_").Gq(bBoundary).Gq("--\r\n");
            cvb.aI("batchid",bBoundary);
            cvb.aI("postdata",batchData.ToString());
            cvb.aI("continueonerror",cve.CC("ContinueOnError"));
            v(cvb);
            cvb.aI("parentType","Singleton");
            AuthParameters[] valsFinal=a.TB(new BatchCommand(),cvb);
            Q(a,ad,L1,valsFinal,cvd);        }

        private void InitQuery(ConnectionContext a) { 
            this.Query=(TableSource)a.oC("query");
            this.Association=Query.s();
        }

        protected internal TableSource Query=null;

        protected internal string BaseUrlOverride;

        protected internal NavigationLink Association = null;

        /// <summary>
        /// Used only by the single-insert path, where it is passed to x.
        /// </summary>
        internal LookupMap<string,ResultColumn> PropertyMap=new LookupMap<string,ResultColumn>();
        protected internal string EntityPath = "";
        protected internal string CollectionName = "";
        /// <summary>
        /// Defaults to true, so batch POST paths end with "/" unless this is cleared.
        /// </summary>
        protected internal bool TrailingSlash = true;
    }

    internal class SearchRequest : FeedBase, IOperation, IFeedCallback {
        public string GetDefaultValue() {
            string sw = "";
            return sw;
        }
        public void Execute(ConnectionContext a) {
            r(a);
            ExecuteSearch(a);
        }
        /// <summary>
        /// An operation name other than "odataSearch" leaves searchType null, and it is still
        /// passed to a.CR.
        /// </summary>
        public void ExecuteSearch(ConnectionContext a) { 
            IOperation searchType=null;
            string operationName=cva.RM("operationname");
            if (operationName.Equals("odataSearch")) { 
                searchType=new SearchHandler();
            }
            string tabl=cva.RM("sourcetable");
            // Only when a source table is named is an id computed by P for it and passed to cvb.
            if (!StringHelper.Ov(tabl)) { 
                cvb.aI("id",P(null,tabl,E(),false,cvb,""));
            }
            a.CR(searchType,cvb,this);
        }
        public void OnResultReceived(AuthParameters parameters) {
            // Called by a.CR through IFeedCallback; it ignores the parameters it receives and only
            // calls cva.Ga().
            cva.Ga();
        }
    }
}
