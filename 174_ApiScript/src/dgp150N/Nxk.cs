/*
 * Builds and runs document-database commands for inserting rows, selecting rows, listing a
 * collection's columns and listing collections. Each command class calls F on the request, writes
 * its settings onto R, and passes R to request.wM together with an Lm object whose Yz turns each
 * returned item into an output row. Nxk and Nxa keep per-request state in fields that Yb fills and
 * Yz reads, so Yb must run on an instance before its Yz calls. Nxa has three query routes: a
 * distinct-group pipeline, an aggregate pipeline with optional per-column distinct counts, and a
 * plain find with a combined selector. Nxm holds the count from one distinct-count call, and NxY
 * hands all of its work to an NxE.
 */
using dgp150N;
using NYm = dgp148N.NYm;
using Ndr = dgp148N.NYm.Ndr;
using NLv = dgp151N.NLv;
using NIQ = dgp151N.NIQ;
using NaF = dgp151N.NaF;
using NBU = dgp151N.NBU;
using NBT = dgp151N.NBT;
using NkN = dgp151N.NkN;
using NSQ = dgp151N.NSQ;
using CW = dgp151N.CW;
using Lm = dgp151N.Lm;
using NaH = dgp151N.NaH;
namespace dgp150N {
    using System;
    using System.IO;
    using System.Collections;
    using System.Data;
    using System.Resources;
    using Microsoft.VisualBasic;
    using CultureInfo = System.Globalization.CultureInfo;
    using DictionaryEntry = System.Collections.DictionaryEntry;
    using Path = System.IO.Path;
    using Regex = System.Text.RegularExpressions.Regex;
    using StringComparison = System.StringComparison;
    using DataTable = System.Data.DataTable;

    internal class Nxk : NLv, CW, Lm {
        /// <summary>
        /// Set by every Yb call and read by every Yz call. It is null when insert-id generation is
        /// off, which makes Yz leave _id untouched.
        /// </summary>
        private string lastInsertId;

        /// <summary>
        /// Returns an empty string whatever the object's state; each command class here does the
        /// same.
        /// </summary>
        public string cq() {
            string result = "";

            return result;
        }
        public void Yb(NaF request) {
            F(request);

            // The "_query" object from the language service describes the parsed statement, and
            // its table attribute is the default target collection.
            NkN language = (NkN)request.gT("language.service");
            NIQ query = language.gw("_query");
            string table = query.GetAttr("table");
            string collection = request.gK("collection");
            bool checkTableName;
            bool skip;

            // A collection argument on the request overrides the query's table unless NSQ.Pa holds
            // for it.
            if (!NSQ.Pa(collection)) {
                table = collection;
            }

            // The name goes through W only when checktablename is set, which defaults to false,
            // and W's result becomes the collection name.
            checkTableName = NSQ.A(request.gK("checktablename"), false);
            skip = !checkTableName;
            if (!skip) {
                table = W(table);
            }

            // Yz adds one document to i per returned item, so i is cleared first to keep an
            // earlier run's documents out of this request's list.
            i.Clear();
            bool generateId;
            string documents;

            // The flag is read from R after F has run, not from the request. When it is true the
            // query's id-generating document set and its LAST_INSERT_ID are used; otherwise the
            // plain document set is used and lastInsertId becomes null.
            generateId = NSQ.A(R.GetAttr("generateinsertid"), false);
            skip = !generateId;
            if (!skip) {
                documents = query.GetAttr("MONGODB_INSERT_GENERATE_ID");
                lastInsertId = query.GetAttr("LAST_INSERT_ID");
            } else {
                documents = query.GetAttr("MONGODB_INSERT");
                lastInsertId = null;
            }

            R.SetAttr("collection", table);
            R.SetAttr("documents#", documents);

            // This object is passed as the Lm, so its Yz handles the items the NBU command
            // produces.
            request.wM(new NBU(), R, this);
        }

        public void Yz(NIQ item) {
            NaH document = ((NIS)(object)item).y();
            // The generated id is written into the output row as _id, converted with the
            // "bson:ObjectId" type, before the row is closed with gY.
            if (!NSQ.Pa(lastInsertId)) {
                base.t.cP("_id", NLv.k(lastInsertId, "bson:ObjectId"));
            }
            // The document is kept in i whether or not an id was written.
            i.Add(document);
            base.t.gY();
        }
    }
}
namespace dgp150N {
    using System;
    using System.IO;
    using System.Collections;
    using System.Data;
    using System.Resources;
    using Microsoft.VisualBasic;
    using CultureInfo = System.Globalization.CultureInfo;
    using DictionaryEntry = System.Collections.DictionaryEntry;
    using Path = System.IO.Path;
    using Regex = System.Text.RegularExpressions.Regex;
    using StringComparison = System.StringComparison;
    using DataTable = System.Data.DataTable;

    internal class Nxa : NLv, CW, Lm {
        /// <summary>
        /// Comma-separated "column=alias" pairs from MONGODB_SELECT_ALIAS; ResolveAlias reads them
        /// while Yb builds columnAliases.
        /// </summary>
        private string selectAlias;

        /// <summary>
        /// The same key is read as a request argument in Yb and as a row field in Yz, where it
        /// carries the next-page token.
        /// </summary>
        private static string rowsNextKey = "rows@next";
        private int rowIndex = -1;
        /// <summary>
        /// Maps a lower-case column name to the dot-split segments of its bson path. Yb fills it
        /// and Yz uses it to pull nested values.
        /// </summary>
        private NYC bsonPaths = new NYC();
        /// <summary>
        /// A per-row cache of parsed root values keyed by the first path segment, so columns that
        /// share a root are parsed once per row.
        /// </summary>
        private NYC parsedDocuments = new NYC();
        /// <summary>
        /// Maps a lower-case column name to the name it has in the query's alias list, or to the
        /// column name itself.
        /// </summary>
        private NYC columnAliases = new NYC();
        /// <summary>
        /// Copied from MONGODB_USE_AGGREGATE in Yb; it makes Yz map group keys and distinct counts
        /// back into columns.
        /// </summary>
        private bool useAggregate = false;
        /// <summary>
        /// Maps each distinct-count key to the count gathered for it in Yb. Yz writes these counts
        /// over the matching row values.
        /// </summary>
        private NYC distinctCounts = new NYC();
        /// <summary>
        /// Lower-case column name to its DataSourceDataType, used in Yz to convert group-key
        /// values.
        /// </summary>
        private NYC dataSourceTypes = new NYC();

        public string cq() {
            string result = "";

            return result;
        }

        /// <summary>
        /// Picks one of three routes: a distinct pipeline when MONGODB_DISTINCT_QUERY is present,
        /// an aggregate pipeline when MONGODB_USE_AGGREGATE is set, and a find otherwise. All three
        /// first load the column metadata that Yz depends on.
        /// </summary>
        public void Yb(NaF request) {
            F(request);

            NkN language = (NkN)request.gT("language.service");
            NIQ query = language.gw("_query");
            NIQ connection = language.gw("_connection");
            string table = query.GetAttr("table");
            string collectionName = table;
            string collection = request.gK("collection");
            bool checkTableName;
            string nextPage;
            bool skip;

            if (!NSQ.Pa(collection)) {
                collectionName = collection;
            }

            checkTableName = NSQ.A(request.gK("checktablename"), false);
            nextPage = request.gK("rows@next");
            // Continuation pages, which carry a rows@next value, skip the W check. Here W's result
            // is not kept, so collectionName is unchanged.
            skip = !checkTableName || nextPage != null;
            if (!skip) {
                W(table);
            }

            // A join is refused before any metadata or command request is made.
            skip = !NSQ.A(query.GetAttr("isJoin"), false);
            if (!skip) {
                throw new NSF("JOIN queries are not supported in this version.");
            }

            selectAlias = query.GetAttr("MONGODB_SELECT_ALIAS");
            NIQ meta;
            NIQ[] columns;
            int index;

            // Column metadata for the table comes from a separate Ct request that is given the
            // query table and the live connection object.
            meta = request.gc();
            meta.SetAttr("query:table", table);
            meta.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
            columns = request.cI(new Ct(), meta);
            index = 0;
            while (index < columns.Length) {
                NIQ column = columns[index];
                string columnName;
                string dataType;
                string bsonPath;

                // Keys are lower-cased, but the alias lookup uses the name as returned, because
                // ResolveAlias compares names case-sensitively.
                columnName = column.GetAttr("columnname").ToLower();
                columnAliases.Q(columnName, ResolveAlias(column.GetAttr("columnname"), selectAlias));
                dataType = column.GetAttr("DataSourceDataType");
                skip = dataType == null;
                if (!skip) {
                    dataSourceTypes.Q(columnName, dataType);
                }

                // Only columns whose bson path yields at least one segment get an entry in
                // bsonPaths.
                bsonPath = column.GetAttr("other:bsonpath");
                skip = NSQ.Pa(bsonPath);
                if (!skip) {
                    string[] pathParts;

                    bsonPath = NLv.x(bsonPath);
                    pathParts = NSQ.cs(bsonPath, ".");
                    skip = pathParts == null || !(pathParts.Length > 0);
                    if (!skip) {
                        bsonPaths.Q(columnName, pathParts);
                    }
                }

                index++;
            }

            // When any column is read through a path, the result is asked not to flatten objects,
            // so Yz can parse the nested value itself.
            skip = bsonPaths.W() <= 0;
            if (!skip) {
                R.SetAttr("flattenobjects", "false");
            }

            R.SetAttr("collection", collectionName);

            string rowScanDepth;

            // The connection's rowScanDepth becomes the sampling setting unless NSQ.Pa holds for
            // it.
            rowScanDepth = connection.GetAttr("rowScanDepth");
            skip = NSQ.Pa(rowScanDepth);
            if (!skip) {
                R.SetAttr("sampling", rowScanDepth);
            }

            useAggregate = NSQ.A(query.GetAttr("MONGODB_USE_AGGREGATE"), false);

            string distinctQuery;

            distinctQuery = query.GetAttr("MONGODB_DISTINCT_QUERY");
            string select;
            string having;
            string orderBy;
            string offset;
            string limit;
            int maxResults;

            skip = NSQ.Pa(distinctQuery);
            if (!skip) {
                // The distinct route sets its pipeline stages in this order: $match for the
                // select, $group, $match for having, $sort, $skip and $limit.
                R.SetAttr("collection", collectionName);
                select = query.GetAttr("MONGODB_SELECT");
                skip = NSQ.Pa(select);
                if (!skip) {
                    R.SetAttr("pipeline#", "{$match: " + select + "}");
                }

                R.SetAttr("pipeline#", "{$group: " + distinctQuery + "}");
                having = query.GetAttr("MONGODB_HAVING");
                skip = NSQ.Pa(having);
                if (!skip) {
                    R.SetAttr("pipeline#", "{$match: " + having + "}");
                }

                orderBy = query.GetAttr("MONGODB_ORDERBY");
                skip = NSQ.Pa(orderBy);
                if (!skip) {
                    R.SetAttr("pipeline#", "{$sort: " + orderBy + "}");
                }

                offset = query.GetAttr("offset");
                skip = NSQ.Pa(offset);
                if (!skip) {
                    R.SetAttr("pipeline#", "{$skip: " + offset + "}");
                }

                limit = query.GetAttr("limit");
                // A limit from the query is used as it stands. When NSQ.Pa holds for it, a
                // positive maxresults takes its place: with maxresults 500 the last stage is
                // "{$limit: 500}", while maxresults 0 or below adds no $limit.
                skip = !NSQ.Pa(limit);
                if (!skip) {
                    maxResults = NSQ.l(connection.GetAttr("maxresults"), -1);
                    skip = maxResults <= 0;
                    if (!skip) {
                        limit = maxResults.ToString();
                    }
                }

                skip = NSQ.Pa(limit);
                if (!skip) {
                    R.SetAttr("pipeline#", "{$limit: " + limit + "}");
                }

                request.wM(new Nxt(), R, this);
            } else {
                // The aggregate route may first run one count request per distinct column before
                // it builds its pipeline.
                skip = !useAggregate;
                if (!skip) {
                    string distinctKeys = query.GetAttr("MONGODB_COUNT_DISTINCT_KEYS");

                    // Parse the distinct column names and their keys
                    string[] columnNames;
                    string[] keys;

                    string distinctColumns = query.GetAttr("MONGODB_COUNT_DISTINCT_COLUMN_NAMES");
                    string aggregate;

                    select = query.GetAttr("MONGODB_SELECT");
                    having = query.GetAttr("MONGODB_HAVING");

                    skip = distinctColumns == null || !(distinctColumns.Length > 0);
                    if (!skip) {
                        // Column names and keys are split from two comma lists and are paired by
                        // position.
                        columnNames = NEm.e(distinctColumns, ",");

                        keys = NEm.e(distinctKeys, ",");

                        // Select and having are applied to each distinct query
                        skip = NSQ.Pa(having);
                        if (!skip) {
                            // When only having is set it replaces the empty select, and when both
                            // are set they are combined with $and into a single selector string
                            // used by every distinct-count request.
                            skip = !NSQ.Pa(select);
                            if (!skip) {
                                select = having;
                            } else {
                                select = "{$and: [" + select + ", " + having + "]}";
                            }
                        }

                        index = 0;
                        // Each key runs its own NBm request with a fresh Nxm. The count is read
                        // from counter.b once wM returns and is stored under the key. The loop is
                        // bounded by the number of keys.
                        while (index < keys.Length) {

                            R.SetAttr("distinctkey", columnNames[index]);
                            R.SetAttr("selector", select);

                            Nxm counter;

                            counter = new Nxm();
                            request.wM(new NBm(), R, counter);

                            distinctCounts.Q(keys[index], counter.b);
                            index++;
                        }
                    }

                    // The select, which may already include having through $and, becomes the first
                    // $match stage of the main pipeline.
                    skip = NSQ.Pa(select);
                    if (!skip) {
                        select = "{$match: " + select + "}";
                        R.SetAttr("pipeline#", select);
                    }

                    aggregate = query.GetAttr("MONGODB_AGGREGATE");

                    int aggregateCount;

                    aggregateCount = NSQ.l(query.GetAttr("MONGODB_AGGREGATE_COUNT"), -1);

                    // Return the distinct counts as a single row
                    skip = !(distinctCounts.W() > 0 && distinctCounts.W() >= aggregateCount && aggregateCount > 0);
                    if (!skip) {
                        NIQ row;

                        // A vector row is filled directly: keyIndex maps each count key to its
                        // position, and values holds the count text at that position, in the map's
                        // enumeration order.
                        row = request.gw();
                        row.UseVectorItem(true);

                        NYC keyIndex;
                        NYU values;

                        keyIndex = new NYC();
                        values = new NYU();

                        int columnIndex;
                        NYJ enumerator;

                        columnIndex = 0;
                        enumerator = distinctCounts.t();
                        while (enumerator.gK()) {
                            string key;

                            key = (string)enumerator.gj();
                            keyIndex.Add(key, columnIndex++);
                            values.Add(((int)distinctCounts.Q(key)).ToString());
                        }

                        row.SetKeyIndex(keyIndex);
                        row.SetValues(values);
                        // No pipeline is sent on this path; request.gY completes the single row.
                        request.gY();
                    } else {
                        // The remaining stages are added in order: the aggregate text, $match for
                        // having, then $sort.
                        skip = NSQ.Pa(aggregate);
                        if (!skip) {
                            R.SetAttr("pipeline#", aggregate);
                        }

                        skip = NSQ.Pa(having);
                        if (!skip) {
                            having = "{$match: " + having + "}";
                            R.SetAttr("pipeline#", having);
                        }

                        orderBy = query.GetAttr("MONGODB_ORDERBY");
                        skip = NSQ.Pa(orderBy);
                        if (!skip) {
                            orderBy = "{$sort: " + orderBy + "}";
                            R.SetAttr("pipeline#", orderBy);
                        }

                        request.wM(new Nxt(), R, this);
                    }
                } else {
                    // The find route passes its paging as numbertoreturn and numbertoskip instead
                    // of pipeline stages.
                    string maxResultsText;
                    int maxRows;

                    maxResultsText = connection.GetAttr("maxresults");

                    limit = query.GetAttr("limit");
                    // Without a query limit, any maxresults value except -1 from NSQ.l is sent,
                    // zero included. The distinct route instead requires a positive value.
                    skip = !NSQ.Pa(limit);
                    if (!skip) {
                        maxRows = NSQ.l(maxResultsText, -1);
                        skip = maxRows == -1;
                        if (!skip) {
                            R.SetAttr("numbertoreturn", maxRows.ToString());
                        }
                    } else {
                        R.SetAttr("numbertoreturn", query.GetAttr("limit"));
                        R.SetAttr("numbertoskip", query.GetAttr("offset"));
                    }

                    select = query.GetAttr("MONGODB_SELECT");
                    having = query.GetAttr("MONGODB_HAVING");
                    // A missing select or having becomes "{}" so the $and array always has two
                    // entries.
                    skip = !NSQ.Pa(select);
                    if (!skip) {
                        select = "{}";
                    }

                    skip = !NSQ.Pa(having);
                    if (!skip) {
                        having = "{}";
                    }

                    // With select "{a: 1}" and no having or order, the selector is "{$query:
                    // {$and: [{a: 1}, {}]}, $orderby: {}}".
                    string[] cg = new string[5];

                    cg[0] = "$query: {$and: [";
                    cg[1] = select;
                    cg[2] = ", ";
                    cg[3] = having;
                    cg[4] = "]}";

                    distinctQuery = string.Concat(cg);
                    orderBy = query.GetAttr("MONGODB_ORDERBY");
                    skip = !NSQ.Pa(orderBy);
                    if (!skip) {
                        orderBy = "$orderby: {}";
                    } else {
                        orderBy = "$orderby: " + orderBy;
                    }

                    string selector;

                    cg = new string[5];

                    cg[0] = "{";
                    cg[1] = distinctQuery;
                    cg[2] = ", ";
                    cg[3] = orderBy;
                    cg[4] = "}";

                    selector = string.Concat(cg);

                    R.SetAttr("selector", selector);
                    // The field list and the JSON-extract flag are passed through from the query
                    // without change.
                    R.SetAttr("fields", query.GetAttr("MONGODB_SELECT_FIELDS"));
                    R.SetAttr("usejsonextract", query.GetAttr("MONGODB_SELECT_JSON_EXTRACT"));

                    request.wM(new Ndr(), R, this);
                }
            }
        }
        public void Yz(NIQ item) {
            // The output row exposes parallel storage: keyIndex maps a field name to its position
            // in values.
            NIQ row = base.t.gw();

            System.Collections.ArrayList values = row.GetValues();
            System.Collections.Hashtable keyIndex = row.GetKeyIndex();
            string nextPage = null;

            int valueIndex;
            NYJ enumerator;
            bool skip;

            // The paging token is taken out of the row before the column work and put back at the
            // end through SetAttr.
            skip = !keyIndex.ContainsKey(rowsNextKey);
            if (!skip) {
                valueIndex = (int)keyIndex[rowsNextKey];
                nextPage = (string)values[valueIndex];
                keyIndex.Remove(rowsNextKey);
                values.RemoveAt(valueIndex);
            }

            // Resolve the nested document paths for the selected columns
            skip = bsonPaths.W() <= 0;
            if (!skip) {
                enumerator = bsonPaths.t();
                while (enumerator.gK()) {
                    object column;
                    string[] path;
                    string value;

                    column = enumerator.gj();
                    path = (string[])bsonPaths.Q(column);
                    // The item value is looked up by the path's first segment, lower-cased.
                    value = item.GetAttr(path[0].ToLower());
                    skip = value == null;
                    if (!skip) {
                        string attrName;

                        attrName = column.ToString().ToLower();
                        // A one-segment path copies the value straight into the column.
                        skip = path.Length <= 1;
                        if (!skip) {
                            NxC document;
                            char first;
                            object found;

                            document = null;
                            skip = !parsedDocuments.ContainsKey(path[0]);
                            if (!skip) {
                                document = (NxC)parsedDocuments.Q(path[0]);
                            } else {
                                string[] parts = new string[5];

                                // First token is key
                                first = value.Length > 0 ? value[0] : '\0';
                                // A value that does not start with '[' or '{' is quoted as a
                                // string. With path ["address","city"], the raw text {"city":"x"}
                                // is wrapped as "{address : {"city":"x"}}". That puts path[0] at
                                // the top level, so the whole path can be passed to NLv.s.
                                skip = first == '[' || first == '{';
                                if (!skip) {
                                    value = "\"" + value + "\"";
                                }

                                parts[0] = "{";
                                parts[1] = path[0];
                                parts[2] = " : ";
                                parts[3] = value;
                                parts[4] = "}";

                                string json;

                                json = string.Concat(parts);
                                document = NxC.Q(json, 1);
                                parsedDocuments.Q(path[0], document);
                            }

                            // When NLv.s finds nothing at the path, the column gets an empty
                            // string instead of being skipped.
                            found = NLv.s(document, path);
                            skip = !(found == null);
                            if (!skip) {
                                found = "";
                            }

                            row.SetAttr(attrName, found.ToString());
                        } else {
                            row.SetAttr(attrName, value.ToString());
                        }
                    }
                }

                // The cache is cleared once the paths are done, so the next row never reuses this
                // row's parsed values.
                parsedDocuments.Clear();
            }

            int idIndex;
            string idValue;

            skip = !useAggregate;
            if (!skip) {
                // The aggregate route expects an _id field that holds the group key document.
                idIndex = (int)keyIndex["_id"];
                idValue = (string)values[idIndex];
                skip = NSQ.Pa(idValue);
                if (!skip) {
                    NxC groupId;
                    int fieldIndex;

                    groupId = NxC.p(idValue);
                    fieldIndex = 0;
                    // Each field of the group key is matched against the alias of every column. A
                    // match converts the value to that column's source type and sets it under the
                    // lower-cased field name.
                    while (fieldIndex < groupId.i()) {
                        string fieldValue;
                        string fieldName;
                        NYJ aliasEnumerator;

                        fieldValue = groupId.N(fieldIndex).ToString();

                        fieldValue = NLv.p(fieldValue, "\"", "\"");
                        fieldName = groupId.Q(fieldIndex);
                        aliasEnumerator = columnAliases.t();
                        while (aliasEnumerator.gK()) {
                            object column;
                            string alias, dataType;

                            column = aliasEnumerator.gj();
                            alias = columnAliases.Q(column).ToString();
                            skip = !alias.Equals(fieldName);
                            if (!skip) {
                                dataType = (string)dataSourceTypes.Q(column);
                                fieldValue = NLv.k(fieldValue, dataType);

                                string attrName;

                                attrName = fieldName.ToLower();
                                // A field that the row already carries is not overwritten by the
                                // group-key value.
                                skip = keyIndex.ContainsKey(attrName);
                                if (!skip) {
                                    row.SetAttr(attrName, fieldValue);
                                }
                            }
                        }

                        fieldIndex++;
                    }
                }

                // A distinct count replaces the row value at the position of its key, and only for
                // keys that the row contains.
                skip = distinctCounts.W() <= 0;
                if (!skip) {
                    enumerator = distinctCounts.t();
                    while (enumerator.gK()) {
                        string key;

                        key = (string)enumerator.gj();
                        skip = !keyIndex.ContainsKey(key);
                        if (!skip) {
                            valueIndex = (int)keyIndex[key];
                            skip = valueIndex <= -1;
                            if (!skip) {
                                int count;

                                count = (int)distinctCounts.Q(key);
                                values[valueIndex] = count.ToString();
                            }
                        }
                    }
                }
            }

            // The token is added last so that the position-based steps above never saw it.
            skip = NSQ.Pa(nextPage);
            if (!skip) {
                row.SetAttr(rowsNextKey, nextPage);
            }

            base.t.gY();
        }

        /// <summary>
        /// Splits the list on commas, then each pair on "=", and returns the alias of the first
        /// exact match. With "a=x,b=y" and "b" it returns "y"; for "c" it returns "c".
        /// </summary>
        private string ResolveAlias(string columnName, string aliases) {
            string[] pairs;

            pairs = NSQ.cs(aliases, ",");

            int index;

            index = 0;
            while (index < pairs.Length) {
                string[] pair;
                bool skip;

                pair = NSQ.cs(pairs[index], "=");
                skip = !pair[0].Equals(columnName);
                if (!skip) {
                    return pair[1];
                }

                index++;
            }

            return columnName;
        }
    }
}
namespace dgp150N {
    using System;
    using System.IO;
    using System.Collections;
    using System.Data;
    using System.Resources;
    using Microsoft.VisualBasic;
    using CultureInfo = System.Globalization.CultureInfo;
    using DictionaryEntry = System.Collections.DictionaryEntry;
    using Path = System.IO.Path;
    using Regex = System.Text.RegularExpressions.Regex;
    using StringComparison = System.StringComparison;
    using DataTable = System.Data.DataTable;

    /// <summary>
    /// Receives the result of one distinct-count request; Nxa reads b after wM returns.
    /// </summary>
    internal sealed class Nxm : Lm {

        public void Yz(NIQ item) {
            // Each call overwrites b, so the last item wins, and a count that NSQ.l cannot give
            // falls back to 0.
            b = NSQ.l(item.GetAttr("count"), 0);
        }
        public int b = 0;
    }
}
namespace dgp150N {
    /// <summary>
    /// Lists the fields of one collection as column rows, with optional sampling depth.
    /// </summary>
    internal class NxI : NLv, CW, Lm {
        private string tableName = "";

        public string cq() {
            string result = "";

            return result;
        }
        public void Yb(NaF request) {

            F(request);

            tableName = request.gK("table");

            R.SetAttr("collection", tableName);

            // The sampling setting is added only when rowScanDepth is present on the request.
            string rowScanDepth = request.gK("rowScanDepth");
            bool skip = rowScanDepth == null;
            if (!skip) {
                R.SetAttr("sampling", rowScanDepth);
            }

            request.wM(new NBS(), R, this);
        }

        /// <summary>
        /// Every item becomes one column row. Columns start as not read-only and not keys.
        /// </summary>
        public void Yz(NIQ item) {
            string keyName = item.GetAttr("keyname");
            base.t.cP("columnname", keyName);

            base.t.cP("isreadonly", "false");

            string dataType;
            // The _id field, as matched by NEm.m, is marked as the key, read-only and not
            // auto-increment.
            bool skip = !NEm.m(keyName, "_id");
            if (!skip) {
                // _id
                base.t.cP("iskey", "true");
                base.t.cP("isreadonly", "true");
                base.t.cP("isautoincrement", "false");
            } else {
                base.t.cP("iskey", "false");
            }

            dataType = item.GetAttr("datatype");
            base.t.cP("DataSourceDataType", dataType);

            // A "bson:" type such as "bson:ObjectId" is exposed as system type "string", while
            // other types such as "int" pass through unchanged. The raw type is always kept in
            // DataSourceDataType.
            bool notBson = !dataType.StartsWith("bson:", System.StringComparison.Ordinal);
            if (!notBson) {
                base.t.cP("systemdatatype", "string");
            } else {
                base.t.cP("systemdatatype", dataType);
            }

            base.t.gY();
        }
    }
}
namespace dgp150N {
    using System;
    using System.IO;
    using System.Collections;
    using System.Data;
    using System.Resources;
    using Microsoft.VisualBasic;
    using CultureInfo = System.Globalization.CultureInfo;
    using DictionaryEntry = System.Collections.DictionaryEntry;
    using Path = System.IO.Path;
    using Regex = System.Text.RegularExpressions.Regex;
    using StringComparison = System.StringComparison;
    using DataTable = System.Data.DataTable;

    /// <summary>
    /// Lists collections: NBQ is run with R, and each returned item's name becomes a tablename row.
    /// </summary>
    internal class NxF : NLv, CW, Lm {
        public string cq() {
            string result = "";

            return result;
        }
        public void Yb(NaF request) {

            this.F(request);

            request.wM(new NBQ(), R, this);
        }

        public void Yz(NIQ item) {
            t.cP("tablename", item.GetAttr("name"));

            t.gY();
        }
    }
}
namespace dgp150N {
    using System;
    using System.IO;
    using System.Collections;
    using System.Data;
    using System.Resources;
    using Microsoft.VisualBasic;
    using CultureInfo = System.Globalization.CultureInfo;
    using DictionaryEntry = System.Collections.DictionaryEntry;
    using Path = System.IO.Path;
    using Regex = System.Text.RegularExpressions.Regex;
    using DataTable = System.Data.DataTable;

    using HC = dgp151N.HC;

    /// <summary>
    /// Both overrides return whatever the held NxE returns for the same arguments.
    /// </summary>
    internal class NxY : xU {

        private NxE provider = new NxE();
        public override NYd<string> Yn() {
            NYd<string> result;

            result = provider.Yn();
            return result;
        }
        public override string aX(string value, HC context) {
            string result;

            result = provider.aX(value, context);
            return result;
        }
    }
}
