/*
 * Runs a query described by a request and streams its result back. oz builds the SQL and
 * parameters, opens a handle and reader through the supplied provider, and passes the reader to
 * WriteColumnMetadata. That method writes schema rows and then one message per data row. The query
 * comes either from the request's own query text through ParseQuery or, when there is none, from a
 * query and parameters already stored in the request context. Paging state lives in fields: a
 * nonempty rows@next from the request turns on isPaging, which suppresses schema rows, and Apply
 * stores the token written into the rows@next column.
 */
using System;

namespace QueryEngine
{
    internal sealed class QueryExecutor : ICommand, IStateSink
    {
        /// <summary>
        /// Set only by Apply. It is written into the rows@next column of the first data row built
        /// after it is set.
        /// </summary>
        private string nextPageToken;
        private bool isPaging = false;
        /// <summary>
        /// Keeps the default unless the request context carries a DataConnection, whose KT
        /// converter then replaces it.
        /// </summary>
        private DataValueConverter valueConverter = DataValueConverter.Default;

        public string ms()
        {
            string result = "";
            return result;
        }

        public void oz(RequestContext2 b)
        {
            #region Prepare

            ColumnSpec2 request = b.Nm();
            DataValueCollection parameters = new DataValueCollection();

            // ParseQuery returns null when the request has no usable query text; the query then
            // has to come from the context.
            SqlText query = ParseQuery(request, parameters);

            SessionContext context;
            string nextToken = b.Qz("rows@next");

            if (b.eG("connection") is DataConnection)
                this.valueConverter = ((DataConnection)b.eG("connection")).KT();

            if (query == null)
            {
                query = (SqlText)b.eG("query");
                // With no query from either source, the method returns without running anything or
                // writing output.
                if (query == null)
                    return;
                parameters = (DataValueCollection)b.eG("parameters");

                string queryId = (string)b.eG("queryid");
                // The SessionContext argument is 4 when query.B() is null and 1 otherwise, and the
                // context's queryid is passed with it.
                context = new SessionContext(query, query.B() == null ? 4 : 1, queryId);

                SynchronizedTable<string, object> values = new SynchronizedTable<string, object>();
                context.SetValues(values);

                // Copies every request value into the session's table. A name with more than one
                // value becomes a string[] of all of them; for example, two values for x are
                // stored as a two-element array. A single value is stored as its string.
                string[] pnames = request.Ne();
                foreach (string pname2 in pnames)
                {
                    int cn = request.em(pname2);

                    object v;
                    if (cn > 1)
                    {
                        string[] vs = new string[cn];

                        for (int j = 0; j < cn; ++j)
                            vs[j] = request.HN(pname2, j);
                        v = vs;
                    }
                    else
                    {
                        v = request.eo(pname2);
                    }

                    values.Swap(pname2, v);
                }

                // A nonempty token from the request is passed on wrapped in a ValueWrapper and
                // marks this call as a later page.
                if (nextToken != null && nextToken.Length > 0)
                {
                    values.Swap("rows@next", new ValueWrapper(nextToken));
                    this.isPaging = true;
                }
            }
            else
            {
                context = new SessionContext(query, query.B() == null ? 4 : 1);
            }

            if (query == null)
                return;

            BaseProvider dataaccess = (BaseProvider)b.eG("dataaccess");

            ConnectionHandle handle = null;
            DbConnection2 reader = null;
            try
            {
                // When ry() returns an inner provider, that provider supplies both the handle and
                // the reader instead of dataaccess.
                BaseProvider innerAccess = dataaccess.ry();

                if (innerAccess != null)
                {
                    handle = innerAccess.Pj(context);
                    reader = innerAccess.yj(handle, parameters, 0);
                }
                else
                {
                    handle = dataaccess.Pj(context);
                    reader = dataaccess.yj(handle, parameters, 0);
                }

                reader.HH(this);
                this.WriteColumnMetadata(b, reader);
            }
            catch (Exception exc)
            {
                // Any failure, including one inside WriteColumnMetadata, is rethrown as a
                // SinkException with the original as its inner exception.
                throw new SinkException("ExecOperation", StringUtil.vb(exc), exc);
            }
            finally
            {
                // reader.HH() and handle.KU() run in that order. Exceptions from either are
                // discarded, so the first cannot stop the second and neither replaces an exception
                // already in flight.
                if (reader != null)
                {
                    try
                    {
                        reader.HH();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (handle != null)
                {
                    try
                    {
                        handle.KU();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Builds a header map first. Each column is keyed by GetTableName, or GetDisplayName when
        /// that is null, lower-cased and paired with its index, and rows@next takes the next index.
        /// Example: three columns get 0 to 2 and rows@next gets 3.
        /// </summary>
        public void WriteColumnMetadata(RequestContext2 b, DbConnection2 qhdr)
        {
            #region Prepare

            HeaderCollection headers = new HeaderCollection();

            ColumnMetadata[] columns = qhdr.HK();

            // When HK returns null, nothing is written at all.
            if (columns == null)
                return;

            for (int i = 0; i < columns.Length; i++)
            {
                ColumnMetadata fi = columns[i];

                String fe = fi.GetTableName() != null ? fi.GetTableName() : fi.GetDisplayName();

                headers.C(fe.ToLower(), i);
            }

            headers.C("rows@next", columns.Length);

            #endregion

            #region Schema

            // Schema rows are written only when this call is not a later page, one per column,
            // each followed by b.Nb().
            if (!this.isPaging)
            {
                for (int i2 = 0; i2 < columns.Length; i2++)
                {
                    ColumnMetadata fs = columns[i2];

                    b.HA("Ordinal", i2 + "");
                    b.HA("@isschema", "true");

                    b.HA("IsKey", fs.IsHidden() ? "true" : "false");
                    b.HA("NumericScale", fs.GetStoreIndex() + "");
                    b.HA("NumericPrecision", fs.GetFieldSize() + "");
                    b.HA("ColumnSize", fs.GetMaxLength() + "");
                    b.HA("DataTypeName", SchemaHelper.GetTypeName(fs.GetPrecision()));
                    b.HA("Description", fs.GetStoreTypeName());
                    b.HA("IsAutoIncrement", fs.IsComputed() ? "true" : "false");
                    b.HA("BaseCatalogName", fs.GetName());
                    b.HA("BaseSchemaName", fs.GetQualifier());
                    b.HA("BaseTableName", fs.GetSchemaName());
                    b.HA("TableName", fs.GetCatalogName());
                    b.HA("BaseColumnName", fs.GetDisplayName());
                    b.HA("ColumnName", fs.GetTableName());
                    b.Nb();
                }
            }

            #endregion

            #region Data

            RequestContext3 dataReader = ((FeedQueryContext)b).q();

            CellBatch row = null;
            bool tokenWritten = false;

            while (qhdr.HP())
            {
                row = new CellBatch(headers.M());
                row.u(headers.M());

                for (int j = 0; j < columns.Length; j++)
                {
                    // Each cell is read with 16 as the second argument. Strings are kept as they
                    // are; any other value goes through valueConverter.FormatValue.
                    object v = qhdr.VD(j, 16);

                    if (v is String == false)
                        row.p(j, valueConverter.FormatValue(v));
                    else
                        row.p(j, (string)v);
                }

                // tokenWritten limits the token to a single row.
                if (!tokenWritten && this.nextPageToken != null)
                {
                    row.p((int)headers.M("rows@next"), this.nextPageToken);
                    tokenWritten = true;
                }

                ItemFilter filter = new ItemFilter(false, headers, row, null);
                ResponseMessage message = new ResponseMessage(null, filter);

                dataReader.bt(message);
            }

            // When no row in the loop received the token, it is set on the last row built.
            if (!tokenWritten && this.nextPageToken != null && row != null)
                row.p((int)headers.M("rows@next"), this.nextPageToken);

            #endregion
        }

        /// <summary>
        /// Returns null when StringUtil.yv accepts the query text. Every parameter in the parsed
        /// statement is looked up in the request by name, and a name starting with @ is looked up
        /// as StringUtil2.S(name, 1). When StringUtil.yv accepts that value, the i-th "param" value
        /// is used instead, and the DataValue keeps the original name.
        /// </summary>
        private static SqlText ParseQuery(ColumnSpec2 con, DataValueCollection fe)
        {
            string query = con.eo("query");

            if (StringUtil.yv(query))
                return null;

            SqlText g = SqlText.g(query);

            // When parsing gives no statement but reports an error, a SinkException is thrown with
            // an empty operation name.
            if (g.B() == null && g.d() != null)
                throw new SinkException("", StringUtil.vb(g.d()));

            ColumnList<ColumnRef> params0 = g.B().f();

            for (int i = 0; i < params0.C(); ++i)
            {
                ColumnRef parameter = params0.t(i);
                string name1 = parameter.X();
                string lookupName = name1;
                if (name1.StartsWith("@"))
                    lookupName = StringUtil2.S(name1, 1);

                string value1 = con.eo(lookupName);

                if (StringUtil.yv(value1))
                    value1 = con.HN("param", i);

                DataValue dataValue = new DataValue(name1, value1);

                fe.Add(dataValue);
            }

            try
            {
                // Binding failures are rethrown as SinkException, in the same form oz uses.
                ColumnBinder.E(g, fe, ColumnMeta.fgo);
            }
            catch (Exception ex)
            {
                throw new SinkException("ExecOperation", StringUtil.vb(ex), ex);
            }

            return g;
        }

        public void Receive(object o)
        {
        }

        /// <summary>
        /// Keeps the value from qid for WriteColumnMetadata to put into the rows@next column.
        /// </summary>
        public void Apply(ValueWrapper qid)
        {
            this.nextPageToken = qid.GetValue();
        }
    }
}
