/*
 * Turns a parsed SQL statement into a request URL: x records the operation and, for Select, Update
 * and Delete, walks the WHERE tree and adds each usable equality comparison to filters; Select
 * also gets a login filter. Y maps column/value items to co objects and diverts path-parameter
 * columns into the same filter list. W builds the URL from the table name, the operation name and
 * every collected filter. table must be set through r before x or Y, since both read column
 * metadata from it; the table name, path column name and login id are read during x, so they must
 * be set before it.
 */
using System;
namespace fn220P {
    internal class Ifc : dM {
        public string a() {
            string value = pathValue;
            return value;
        }
        public void b(string name) {
            tableName = name;
        }
        public void n(string name) {
            pathColumnName = name;
        }
        public void m(string value) {
            loginId = value;
        }
        /// <summary>
        /// True once AddFilter has seen a filter whose column IsIdColumn accepts.
        /// </summary>
        public bool m() {
            bool value = hasIdFilter;
            return value;
        }
        /// <summary>
        /// The value of the id filter if one was found; otherwise the value of the last filter
        /// added through AddFilter.
        /// </summary>
        public string Q() {
            string value = idValue;
            return value;
        }
        /// <summary>
        /// Shared by the WHERE walk, Y and AddLoginFilter; W reads the whole list, so filters must
        /// be collected before the URL is built.
        /// </summary>
        private Nou<fM> filters = new Nou<fM>();
        private bN table = null;
        private Nee statementType = Nee.Unknown;
        private string tableName = "";
        private bool hasIdFilter = false;
        private string operationName = "";
        private string pathColumnName = "";
        private string pathValue = "";
        private string loginId = "";
        private string idValue = "";
        public void r(bN metadata) {
            table = metadata;
        }
        /// <summary>
        /// Insert collects no WHERE filters; any other type leaves operationName empty.
        /// </summary>
        public void x(Njq statement, Nee type) {
            statementType = type;
            if (type == Nee.Select) {
                operationName = "Select";
                CollectFilters(statement);
                AddLoginFilter();
            }
            else if (type == Nee.Insert) {
                operationName = "Insert";
            }
            else if (type == Nee.Update) {
                operationName = "Update";
                CollectFilters(statement);
            }
            else if (type == Nee.Delete) {
                operationName = "Delete";
                CollectFilters(statement);
            }
        }
        /// <summary>
        /// Runs only when fc.UY rejects loginId. The filter name comes from the other:filterName
        /// attribute of the table's "loginid" column; nothing is added when that column or
        /// attribute is missing or a filter with that name already exists, so a WHERE condition on
        /// it takes precedence. Any exception is swallowed, leaving filters unchanged.
        /// </summary>
        private void AddLoginFilter() {
            if (!fc.UY(loginId)) {
                try {
                    Nbu column = table.r("loginid");
                    if (column == null || fc.UY(column.uT("other:filterName"))) {
                        return;
                    }
                    string filterName = column.uT("other:filterName");
                    ktd<fM> enumerator = filters.H();
                    try {
                        while (enumerator.MoveNext()) {
                            fM filter = enumerator.Current;
                            if (fc.wO(filter.I, filterName)) {
                                return;
                            }
                        }
                    }
                    finally {
                        if (enumerator != null) {
                            ((System.IDisposable)enumerator).Dispose();
                        }
                    }
                    // The pair loginId "all" on table "Users" is the one case that adds no login
                    // filter.
                    if (!(fc.wO(loginId, "all") && fc.wO(tableName, "Users"))) {
                        filters.Add(new fM(filterName, loginId));
                    }
                }
                catch (System.Exception) {
                }
            }
        }
        private void CollectFilters(Njq statement) {
            if (statement.pS() != null) {
                VisitCriteria(statement.pS());
            }
        }
        public string W() {
            // The path is built from the lower-cased table name and the operation name and comes
            // before the query string from dl.cc; both read the same filter list.
            string path = dl.m(filters, Ifq.L.t(tableName.ToLower()).t(operationName), true, true, true);
            string query = dl.cc(filters, true);
            string url = path + query;
            return url;
        }
        /// <summary>
        /// Items whose column metadata has other:isPathParameter set are not returned as columns
        /// but added as filters, so they reach the URL only through W and must be processed before
        /// W is called.
        /// </summary>
        public Nou<co> Y(Nlf<Nlj> d) {
            Nou<co> columns = new Nou<co>();
            Nlu<Nlj> enumerator = d.W();
            try {
                while (enumerator.MoveNext()) {
                    Nlj item = enumerator.Current;
                    co column = new co();
                    column = (co)dl.n(item.VA(), column);
                    column.X = table.r(item.U());
                    bool isPathParameter = fc.wI(column.X.uT("other:isPathParameter"), false);
                    if (!isPathParameter) {
                        columns.Add(column);
                    }
                    else {
                        filters.Add(new fM(item.U(), column.f));
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            return columns;
        }
        /// <summary>
        /// Only AND nodes are descended, so for a = 1 AND (b = 2 OR c = 3) only a = 1 is seen; an
        /// OR subtree and any other node type are ignored.
        /// </summary>
        private void VisitCriteria(Nlg criteria) {
            if (criteria is Nlw) {
                Nlw logical = (Nlw)criteria;
                NAM op = logical.P();
                if (op == NAM.And) {
                    VisitCriteria(logical.x());
                    VisitCriteria(logical.I());
                }
            }
            else if (criteria is NlM) {
                VisitComparison((NlM)criteria);
            }
        }
        private void VisitComparison(NlM comparison) {
            Njx op = comparison.O();
            if (IsEquality(op)) {
                co column = new co();
                co value = new co();
                // A comparison is kept only when dl.s succeeds and fc.UY rejects the extracted
                // value.
                if (dl.s(comparison, column, value, table, op, "s") && !fc.UY(value.f)) {
                    AddFilter(column, value);
                }
            }
        }
        /// <summary>
        /// Until an id column is found, each call overwrites idValue, so the value stays fixed at
        /// the first id filter once hasIdFilter becomes true.
        /// </summary>
        private void AddFilter(co column, co value) {
            if (!hasIdFilter) {
                hasIdFilter = IsIdColumn(column.Dp());
                idValue = value.f;
            }
            // Path-parameter columns are keyed by column.DR(); other columns are keyed by their
            // other:filterName, and columns with neither are dropped.
            if (fc.wI(column.X.uT("other:isPathParameter"), false)) {
                CapturePathValue(column, value);
                filters.Add(new fM(column.DR(), value.f));
            }
            else if (!fc.UY(column.X.uT("other:filterName"))) {
                // A column whose name contains "utc" has its value converted through
                // ht.v(...).Bg() before it is stored; a type code of 6 gets ht.v(...) without Bg.
                if (column.Dp().n().ToLower().Contains("utc")) {
                    string utcValue = ht.v(value.f).Bg().ToString();
                    filters.Add(new fM(column.X.uT("other:filterName"), utcValue));
                }
                else if (column.Dp().F() == 6) {
                    filters.Add(new fM(column.X.uT("other:filterName"), ht.v(value.f).ToString()));
                }
                else {
                    filters.Add(new fM(column.X.uT("other:filterName"), value.f));
                }
            }
        }
        private void CapturePathValue(co column, co value) {
            // The column name is lower-cased but pathColumnName is compared as stored, so a
            // pathColumnName with uppercase letters never matches.
            if (column.Dp().n().ToLower().Equals(pathColumnName)) {
                pathValue = value.f;
            }
        }
        private bool IsIdColumn(Nbu column) {
            string name = column.n();
            bool isKey = column.yO();
            bool result;
            // For tables whose lower-cased name contains "expensegroupconfiguration", other than
            // "expensegroupconfigurations" itself, any column named "id" counts even when it is
            // not a key; everywhere else the column must be a key named "Id".
            if (tableName.ToLower().Contains("expensegroupconfiguration") && !fc.wO(tableName, "expensegroupconfigurations")) {
                result = fc.wO(name, "id");
            }
            else {
                result = isKey && fc.wO(name, "Id");
            }
            return result;
        }
        private bool IsEquality(Njx op) {
            return op == Njx.Equal;
        }
    }
}
