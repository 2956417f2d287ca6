/*
 * Finds the distinct values of a configured document-type field by running a N1QL SELECT of that
 * one field over the bucket, or over bucket.scope.collection when those parts are given. A LIMIT
 * is added when RowScanDepth is positive. Execute builds the query and starts ExecuteN1qlCommand
 * in "schema,data" mode, passing itself as the row handler. HandleRow then gets the rows: a schema
 * row for the field records its data type code, which decides how later values are quoted. Each
 * value not seen before is emitted as one output row holding a filter expression and the raw
 * value.
 */
using System;
using System.Globalization;

namespace App.Counters {
    internal class DocTypeDiscovery : CouchbaseContext, IRowHandler, IProcedure {
        private string docTypeField;
        /// <summary>
        /// Starts at 16, one of the type codes that makes HandleRow quote values, so values are
        /// quoted until a schema row sets another code.
        /// </summary>
        private int docTypeDataType = 16;
        /// <summary>
        /// Holds every value already emitted, so each distinct value produces one output row;
        /// Execute builds a new one on every run.
        /// </summary>
        private KeyIndex<string, string> seenDocTypes;

        public string GetPreamble() {
            string preamble = "";
            return preamble;
        }

        public void Execute(ProcedureSession session) {
            this.Initialize(session);
            this.RequireSetting("DiscoverDocTypes", "bucket");
            this.seenDocTypes = new KeyIndex<string, string>();
            string bucket = session.YG("bucket");
            string scope = this.Host.YG("scope");
            string collection = this.Host.YG("collection");
            this.docTypeField = this.Settings.fR("DocTypeField");
            // Reset on each run so a type code recorded by an earlier run cannot change quoting in
            // this one.
            this.docTypeDataType = 16;
            QueryBuilder query = new QueryBuilder();
            query.Ti("SELECT ");
            query.Ti(CouchbaseContext.QuoteIdentifier(this.docTypeField));
            query.Ti(" FROM ");
            query.Ti(CouchbaseContext.QuoteIdentifier(bucket));
            if (!KeywordValidator.ji(scope)) {
                query.Ti(".").Ti(CouchbaseContext.QuoteIdentifier(scope));
            }
            if (!KeywordValidator.ji(collection)) {
                query.Ti(".").Ti(CouchbaseContext.QuoteIdentifier(collection));
            }
            string rowScanDepth = this.Settings.fR("RowScanDepth");
            // int.Parse throws on a missing or non-numeric setting. A depth of 0 or less adds no
            // LIMIT. For "500" the text " LIMIT 500" is appended, using the original string rather
            // than the parsed number.
            int depth = int.Parse(rowScanDepth);
            if (depth > 0) {
                query.Ti(" LIMIT ");
                query.Ti(rowScanDepth);
            }
            // Schema mode makes the column metadata reach HandleRow as well as the data rows.
            this.Settings.MU("mode", "schema,data");
            this.Settings.MU("query", query.ToString());
            TransactionManager.AddTransactionOptions(this.Settings);
            ExecuteN1qlCommand command = new ExecuteN1qlCommand();
            session.Jf(command, this.Settings, this);
        }

        public void HandleRow(ArgumentMap row) {
            bool isSchema = KeywordValidator.tG(row.fR("@isschema"), false);
            if (isSchema) {
                string columnName = row.fR("ColumnName");
                // Uses a case-sensitive, exact match against the configured field name.
                if (columnName.Equals(this.docTypeField)) {
                    this.docTypeDataType = DataTypeMapper.A(row.fR("DataTypeName"));
                    return;
                }
            }
            else {
                string docType = row.fR(this.docTypeField);
                if (!KeywordValidator.ji(docType) && !this.seenDocTypes.ContainsKey(docType)) {
                    this.seenDocTypes.g(docType, docType);
                    // A value is quoted when the field's type code is one of the listed codes, or
                    // when the value is not a plain number or boolean. With any other code, "42"
                    // gives field = 42. "o'brien" gives field = 'o''brien', because single quotes
                    // are doubled.
                    bool quoted = this.docTypeDataType == 16 || this.docTypeDataType == 1 || this.docTypeDataType == 6 || this.docTypeDataType == 17 || this.docTypeDataType == 5 || !IsPlainLiteral(docType);
                    string filter = quoted
                        ? string.Concat(CouchbaseContext.QuoteIdentifier(this.docTypeField), " = '", docType.Replace("'", "''"), "'")
                        : string.Concat(CouchbaseContext.QuoteIdentifier(this.docTypeField), " = ", docType);
                    // The filter is stored encoded, and the value is stored as it came.
                    this.Host.ba(CouchbaseContext.FlavorExprKey, RestRequestBase.EncodeValue(filter));
                    this.Host.ba(CouchbaseContext.FlavorValueKey, docType);
                    this.Host.Te();
                }
            }
        }

        /// <summary>
        /// Returns true only for exactly "true" or "false", or for text made only of digits and + -
        /// . e E that also parses as an invariant-culture double. So "1e5" passes, "e" fails the
        /// parse, "NaN" fails the character check, and "" gets through the loop but fails the
        /// parse.
        /// </summary>
        private static bool IsPlainLiteral(string value) {
            if (value.Equals("true") || value.Equals("false")) {
                return true;
            }
            foreach (char c in value) {
                if (!(c >= '0' && c <= '9') && "+-.eE".IndexOf(c) < 0) {
                    return false;
                }
            }
            double parsed;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed);
        }
    }
}
