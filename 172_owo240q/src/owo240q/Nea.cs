/*
 * Serves the results of earlier queries, given as comma-separated ids and type ids, and reads one
 * query's result at a time. The constructor pairs ids with types and opens the first query through
 * dZ, which removes it from the list and fetches its result. FetchResult loads the reply into the
 * shared response object q and wraps it in NeJ for json or Nep for arrow. That object becomes
 * current, and the read members below delegate to it.
 */
namespace owo240q
{
    using System;

    /// <summary>
    /// Result set over the stored results of earlier queries, read one query at a time.
    /// </summary>
    internal sealed class Nea : Neu, Xf, iz
    {
        private Neu current;
        private epX<QueryIdInfo> queries = new epX<QueryIdInfo>();

        public Nea(string queryIds, string queryTypes, string requestId, mp response, bool treatDecimalAsInt, string queryId, int maxThreads, vc connection) : base(requestId, response, treatDecimalAsInt, queryId, maxThreads, connection)
        {
            /// queryIds separated with ','
            string[] ids = JQ.Iy(queryIds, ',');
            // A type list shorter than the id list gives the remaining ids type 0, and extra types
            // are ignored: ids "a,b" with types "x" give b the type "0".
            string[] types = JQ.Iy(queryTypes, ',');
            int index = 0;
            while (index < ids.Length)
            {
                bool noType = index >= types.Length;
                if (!noType)
                {
                    this.queries.Add(new QueryIdInfo(ids[index], types[index]));
                }
                else
                {
                    this.queries.Add(new QueryIdInfo(ids[index], "0"));
                }
                index++;
            }
            this.dZ();
        }

        /// <summary>
        /// Opens the result of the next query in the list.
        /// </summary>
        public bool dZ()
        {
            // The list shrinks by one per call, because the query is removed before its result is
            // opened.
            QueryIdInfo query = this.queries.tC(0);
            this.queries.v(0);
            this.current = this.FetchResult(query, this.eob);
            bool opened = !(this.current == null);
            return opened;
        }

        public bool lM()
        {
            bool result = false;
            return result;
        }

        public override bool We()
        {
            bool result = this.current.We();
            return result;
        }

        public override bool WO()
        {
            bool result;
            // No current result, or a current result with no more rows, ends the reading; the next
            // query in the list is not opened here.
            bool end = this.current == null || !this.current.WO();
            if (!end)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        public override bool dQ(int row)
        {
            bool result = this.current.dQ(row);
            return result;
        }

        public override void Wy()
        {
            // The list is cleared first, so no further query can be opened after closing.
            this.queries.Clear();
            bool skip = this.current == null;
            if (!skip)
            {
                this.current.Wy();
            }
            skip = base.q == null;
            if (!skip)
            {
                base.q.Dispose();
            }
        }

        public override mmk[] WU()
        {
            mmk[] result = this.current.WU();
            return result;
        }

        public override object dA(int column)
        {
            object value = this.current.dA(column);
            return value;
        }

        public override object Ay(int column, int type)
        {
            object value = this.current.Ay(column, type);
            return value;
        }

        public override int Ws()
        {
            int count = this.current.Ws();
            return count;
        }

        public override int Wp()
        {
            int count = this.current.Wp();
            return count;
        }

        public override void dI(Lz value)
        {
        }

        public override void QH(eRv context)
        {
        }

        public override void Qn(eRv context)
        {
        }

        public override void Qk(eRv context)
        {
        }

        public override void Qn(eRv context, NR task)
        {
        }

        public override void Qk(eRv context, NR task)
        {
        }

        private Neu FetchResult(QueryIdInfo query, vc connection)
        {
            // A fresh request id for each fetch; it is sent in the query string and handed on to
            // the result object.
            string requestId = System.Guid.NewGuid().ToString();
            Ruv address = new Ruv();
            string baseUrl = connection.dd("url");
            // A base URL without a trailing slash gets one, so exactly one slash joins it to
            // queries/.
            bool skip = baseUrl[baseUrl.Length - 1] == '/';
            if (!skip)
            {
                baseUrl += "/";
            }
            address.xe(baseUrl).xe("queries/").xe(query.v()).xe("/result?");
            address.xe("requestId=").xe(requestId);
            string response = NBJ.E(address.ToString(), connection);
            // An error reply becomes an exception and is thrown before q is touched, leaving q as
            // it was.
            System.Exception error = NBJ.P(response);
            skip = error == null;
            if (!skip)
            {
                throw error;
            }
            // q is reset and reloaded with the reply, and the same object is passed to the new
            // result, so both share it.
            base.q.i();
            base.q.S("StringProcessingOptions=3");
            base.q.D(response);
            base.q.R(true);
            base.q.x();
            // Settings are read with these defaults: decimal as int false, number downcast true
            // and five threads.
            bool treatDecimalAsInt = connection.IM("_persist_jdbc_treat_decimal_as_int", false);
            bool downcastNumbers = connection.IM("DowncastNumbers", true);
            int maxThreads = connection.IQ("MaxThreads", 5);
            mmk[] columns = NBJ.T(base.q, treatDecimalAsInt, downcastNumbers);
            base.q.e("$.data.queryResultFormat");
            string format = base.q.J();
            base.q.e("$.data.queryId");
            string queryId = base.q.J();
            skip = !JQ.IM(format, "json");
            if (!skip)
            {
                return new NeJ(requestId, base.q, columns, treatDecimalAsInt, queryId, maxThreads, connection);
            }
            skip = !JQ.IM(format, "arrow");
            if (!skip)
            {
                base.q.e("$.data.rowsetBase64");
                // An arrow reply carries its first chunk in rowsetBase64; JQ.PQ turns that text
                // into bytes for Nep.
                byte[] firstChunk = JQ.PQ(base.q.J());
                NBJ.b(connection, queryId);
                return new Nep(queryId, requestId, maxThreads, firstChunk, columns, base.q, connection, treatDecimalAsInt);
            }
            throw new fL("CoreException", JQ.WC("Unknown result format: {0}", format));
        }
    }
}
