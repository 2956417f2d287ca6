/*
 * Runs a query described by a QueryTree against a data-access connection and writes the column
 * schema and rows back into the tree. Execute either parses query text from the tree's input item
 * with ParseQuery, or falls back to a prepared query, parameters and per-input values stored in
 * the tree. It then prepares and runs a request, hands itself to the result, and calls ReadRows.
 * SetNextRows records a token that ReadRows writes into the rows@next column. hasNextRows is set
 * when the tree already carries a rows@next token, and it suppresses the schema output.
 */
using System;
using System.Runtime.Serialization.Json;
using ApiScript.Translation;
using EvdeFen.Sql;
using System.Web;

namespace ApiScript.Translation {
    internal sealed class QueryExecutor : EG, Mq {
        /// <summary>
        /// Holds the token received through SetNextRows and stays null until one arrives.
        /// </summary>
        private string nextRows;
        private bool hasNextRows = false;
        /// <summary>
        /// Converts non-string cell values to strings. It is replaced by the connection's options
        /// when the tree's connection is a DataSession.
        /// </summary>
        private SerializerOptions serializerOptions = SerializerOptions.W;

        public string GetQueryText()
        {
            string text = "";
            return text;
        }

        public void Execute(QueryTree tree)
        {
            // Parsed text wins: the stored query, parameters and inputs are read only when
            // ParseQuery returns null.
            BatchItem input = tree.uI();
            string queryText = input.NZ("query");
            CacheEntry query = QueryExecutor.ParseQuery(tree, queryText);

            QueryDescriptor descriptor;
            string rowsNext = tree.NR("rows@next");
            if (tree.NM("connection") is DataSession)
                this.serializerOptions = ((DataSession) tree.NM("connection")).IF();
            // Stays empty on the parsed path, because ParseQuery has already applied the tree's
            // parameters to the parsed query.
            ParameterList parameters = new ParameterList();

            if (query == null)
            {
                query = (CacheEntry)tree.NM("query");
                if (query == null)
                    return;
                parameters = (ParameterList)tree.NM("parameters");
                string queryId = (string)tree.NM("queryid");
                descriptor = new QueryDescriptor(query, query.n() == null ? 4 : 1, queryId);
                ColumnMap<string, object> inputs = new ColumnMap<string, object>();
                descriptor.K(inputs);
                string[] names;
                int index;
                // Every input name becomes an entry in inputs. A name with more than one value is
                // stored as a string[] of all values in position order, so 3 values give a
                // string[3]; any other name is stored as its single value.
                for (names = input.uB(), index = 0; index < names.Length; index++)
                {
                    string name = names[index];
                    object value;
                    int count;
                    if ((count = input.Me(name)) > 1)
                    {
                        string[] values = new string[count];
                        for (int position = 0; position < count; position++)
                            values[position] = input.xV(name, position);
                        value = values;
                    }
                    else
                        value = input.NZ(name);
                    inputs.j(name, value);
                }
                // A non-empty rows@next token is passed on as an awL. It also marks this run as a
                // continuation, which stops ReadRows from writing the schema again.
                if (rowsNext != null && rowsNext.Length > 0)
                {
                    inputs.j("rows@next", new awL(rowsNext));
                    this.hasNextRows = true;
                }
            }
            else
                descriptor = new QueryDescriptor(query, query.n() == null ? 4 : 1);

            if (query == null)
                return;
            ConnectionWrapper dataAccess = (ConnectionWrapper)tree.NM("dataaccess");
            ExecutionRequest request = null;
            CommandResult result = (CommandResult)null;

            try
            {
                // Uses the wrapper returned by dataAccess.Sg() when it is non-null, and dataAccess
                // itself otherwise. Preparation and execution both go to the same object.
                ConnectionWrapper inner = dataAccess.Sg();

                if (inner != null)
                {
                    request = inner.SZ(descriptor);
                    result = inner.Hg(request, parameters, 0);
                }
                else
                {
                    request = dataAccess.SZ(descriptor);
                    result = dataAccess.Hg(request, parameters, 0);
                }
                // The executor is handed to the result as its Mq before any row is read.
                result.Ie((Mq) this);
                this.ReadRows(tree, result);
            }
            catch (Exception ex)
            {
                // Any failure, including one from ReadRows, is rethrown as a
                // ServerVersionException tagged ExecOperation, with the original as the inner
                // exception.
                throw new ServerVersionException("ExecOperation", StringHelper.sY(ex), ex);
            }
            finally
            {
                // Cleanup errors are swallowed so they cannot replace an exception already leaving
                // the try block. The result is closed before the request.
                if (result != null)
                {
                    try
                    {
                        result.CD();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (request != null)
                {
                    try
                    {
                        request.Og();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Builds a map from lower-cased column name to index, using pg() when it is non-null and
        /// U() otherwise, and puts rows@next one past the last column. For example, columns Id,
        /// Name and Price give id 0, name 1, price 2 and rows@next 3.
        /// </summary>
        public void ReadRows(QueryTree tree, CommandResult result)
        {
            DocumentBuilder columns = new DocumentBuilder();
            ColumnDefinition[] definitions = result.CT();
            // With no column definitions nothing is written, not even schema rows.
            if (definitions == null)
                return;

            for (int index = 0; index < definitions.Length; index++) 
            {
                ColumnDefinition column = definitions[index];
                string name = column.pg() != null ? column.pg() : column.U();
                columns.c(name.ToLower(), (object) index);
            }
            columns.c("rows@next", (object) definitions.Length);
            if (!this.hasNextRows)
            {
                // Each column's schema values are written with gY calls followed by one tree.ux().
                // This happens only when the run did not start from a rows@next token.
                for (int index = 0; index < definitions.Length; index++)
                {
                    ColumnDefinition column = definitions[index];
                    tree.gY("Ordinal", index.ToString());
                    tree.gY("@isschema", "true");
                    tree.gY("IsKey", column.gt() ? "true" : "false");
                    tree.gY("NumericScale", column.s().ToString());
                    tree.gY("NumericPrecision", column.A().ToString());
                    tree.gY("ColumnSize", column.v().ToString());
                    tree.gY("DataTypeName", SchemaLoader.j(column.Q()));
                    tree.gY("Description", column.gQ());
                    tree.gY("IsAutoIncrement", column.gU() ? "true" : "false");
                    tree.gY("BaseCatalogName", column.K());
                    tree.gY("BaseSchemaName", column.y());
                    tree.gY("BaseTableName", column.t());
                    tree.gY("TableName", column.pl());
                    tree.gY("BaseColumnName", column.U());
                    tree.gY("ColumnName", column.pg());
                    tree.ux();
                }
            }
            
            TableStatement rows = ((QueryTreeNode) (object) tree).K();
            wkw row = null;
            bool nextWritten = false;
            while (result.CV())
            {
                row = new wkw(columns.A());
                row.y(columns.A());
                for (int index = 0; index < definitions.Length; index++)
                {
                    // String values are kept as they are; any other value is converted through
                    // serializerOptions.lS.
                    object value = result.SV(index, 16);
                    if (!(value is string))
                        row.o(index, (object) serializerOptions.lS(value));
                    else
                        row.o(index, (object) (string) value);
                }
                // The token goes into the first row read after nextRows becomes non-null, and only
                // into that row.
                if (!nextWritten && this.nextRows != null)
                {
                    row.o((int) columns.y("rows@next"), (object) this.nextRows);
                    nextWritten = true;
                }
                wfz record = new wfz(false, columns, row, (wkw) null);
                wcI entry = new wcI((string) null, record);
                rows.OX(entry);
            }
            // If the token became known only after the last row was read, it is written into that
            // last row, which has already been added. With no rows, or no token, nothing more is
            // written.
            if (nextWritten || this.nextRows == null || row == null)
                return;
            row.o((int) columns.y("rows@next"), (object) this.nextRows);
        }

        /// <summary>
        /// Returns null when StringHelper.JJ is true for the text. A parse that yields no n() but
        /// an error from j() is thrown before the try, so it is not rewrapped as ExecOperation.
        /// </summary>
        private static CacheEntry ParseQuery(QueryTree tree, string queryText)
        {
            if (StringHelper.JJ(queryText))
                return (CacheEntry) null;
            CacheEntry query = CacheEntry.WI(queryText);
            if (query.n() == null && query.j() != null)
                throw new ServerVersionException("", StringHelper.sY(query.j()));
            try
            {
                ParameterList parameters = (ParameterList)tree.NM("parameters");
                // When the tree's parameter list has a j() of 0, it is filled from the base
                // query's attributes whose RM() is non-null and RJ() is true. Each entry is named
                // by K(), with its value from RM().Rq().X(). A null parameters or base query
                // throws inside the try and surfaces as a ServerVersionException.
                if (parameters.j() == 0)
                {
                    CacheEntry baseQuery = (CacheEntry)tree.NM("query");
                    if (baseQuery.n() != null)
                    {
                        DocumentList<Document> attributes = baseQuery.n().RW();
                        using (ElementEnumerator<Document> enumerator = attributes.P())
                        {
                            while (enumerator.MoveNext())
                            {
                                Document attribute = enumerator.get_Current();
                                if (attribute.RM() != null && attribute.RM().RJ())
                                    parameters.Add(new ParameterEntry(attribute.K(), attribute.RM().Rq().X()));
                            }
                        }
                    }
                }
                // Applies the parameters to the parsed query before the query is returned to
                // Execute.
                CursorFactory2.SN(query, parameters, TypedValue.J);
            }
            catch (Exception ex)
            {
                throw new ServerVersionException("ExecOperation", StringHelper.sY(ex), ex);
            }
            return query;
        }

        public void OnRowsRead(object state)
        {
        }

        /// <summary>
        /// Keeps only the string from rows.K(), so rows must not be null.
        /// </summary>
        public void SetNextRows(awL rows)
        {
            this.nextRows = rows.K();
        }
    }
}
