/*
 * Lists function modules from TFDIR whose FMODE is 'R' and whose names match the
 * StoredProcedureFilter pattern. It then reads their short texts from TFTIT in the connection's
 * language and emits one row per name with its description. Visit fills functionNames or
 * descriptions depending on stage, so the name query must finish before the description pages are
 * built.
 */
namespace QueryRewriting {
using System;
using System.Data.Common;

internal class ProcedureCatalogReader
    : SapMetadataBase, IKeyProvider2, IReportVisitor {

    #region Public string method

    public System.String GetKeyText() {
        System.String keyText = "";

        return keyText;
    }

    #endregion

    #region Public void statement methods

    public void ApplyKey(RequestContext context) {
        Initialize(context);
        stage = "RetrieveName";

        // When StringUtil2.CZ holds for the setting, the pattern is BAPI_C*. A lone "*" matches
        // every name. Otherwise single quotes are doubled and * becomes %, so Z*TEST gives
        // FUNCNAME LIKE 'Z%TEST'.
        System.String filter = Connection.GetSettingString("StoredProcedureFilter");
        if (StringUtil2.CZ(filter)) {
            filter = "BAPI_C*";
        }

        if (filter.Equals("*")) {
            filter = "FMODE = 'R'";
        } else {
            filter = "FMODE = 'R' AND FUNCNAME LIKE '" + filter.Replace("'", "''").Replace("*", "%") + "'";
        }

        RequestContext.sf("Query", filter);
        RequestContext.sf("Table", "TFDIR");
        RequestContext.sf("Cols", "FUNCNAME");
        ((IExecutionHost) context).oM(new SapTableRowReader(), RequestContext, this);

        stage = "RetrieveDesc";
        System.String language = this.GetSapLanguageCode();
        System.Int32 pageSize = Connection.GetSettingInt("PageSize", 2000);
        TextBuilder query = new TextBuilder();
        // Names are looked up in pages of PageSize, with 2000 as the fallback argument. The last
        // page shrinks pageSize to what remains: 4500 names give pages of 2000, 2000 and 500,
        // after which offset reaches 4500 and the loop ends.
        for (System.Int32 offset = 0; functionNames.ra() - offset > 0; offset = offset + pageSize) {
            pageSize = System.Math.Min(functionNames.ra() - offset, pageSize);
            query.k(0);
            for (System.Int32 index = 0; index < pageSize; index = index + 1) {
                AppendFunctionName(query, this.functionNames.LB(index + offset), language);
            }

            query.Md(")");
            RequestContext.sf("Query", query.ToString());
            RequestContext.sf("Table", "TFTIT");
            RequestContext.sf("Cols", "FUNCNAME, STEXT");
            ((IExecutionHost) context).oM(new SapTableRowReader(), RequestContext, this);
        }

        this.WriteProcedures();
    }

        #endregion


        #region Public void Visit statement methods

        public void Visit(ResultRow row) {
            if (StringUtil2.uQ(this.stage, "RetrieveName")) {
                this.functionNames.Add(row.Br("FUNCNAME").Trim());
            } else {
                if (StringUtil2.uQ(this.stage, "RetrieveDesc")) {
                    // Names are trimmed before use as keys, matching the trimmed names
                    // that WriteProcedures looks up.
                    this.descriptions.W(row.Br("FUNCNAME").Trim(), row.Br("STEXT"));
                }

            }
        }
        #endregion
        #region Private helper methods

        /// <summary>
        /// The first name opens the condition with the language and "FUNCNAME IN ('", later names
        /// add ", '", and the caller adds the closing ")". Names for which StringUtil2.CZ holds are
        /// skipped.
        /// </summary>
        private void AppendFunctionName(TextBuilder query, System.String functionName, System.String language) {
            if (StringUtil2.CZ(functionName)) { return; }
            if (query.D() == 0) {
                query.Md("SPRAS = '").Md(language).Md("' AND FUNCNAME IN ('");
            } else {
                query.Md(", '");
            }

            query.Md(functionName).Md("'");
        }

        /// <summary>
        /// Rows follow the order of functionNames, and a name with no TFTIT entry gets an empty
        /// description.
        /// </summary>
        private void WriteProcedures() {
            RowEnumerator<System.String> names = functionNames.c();
            try {
                while (names.MoveNext()) {
                    System.String name = names.get_Current();
                    Command.rw("ProcedureName", name);
                    Command.rw("Description", descriptions.ContainsKey(name) ? descriptions.Y(name) : "");
                    Command.ew();
                }
            } finally {
                if (names != null) ((System.IDisposable) names).Dispose();
            }
        }
        #endregion
        private System.String stage = "";
        private ResultList<System.String> functionNames = new ResultList<System.String>();
        private PropertyDictionary<System.String, System.String> descriptions = new PropertyDictionary<System.String, System.String>();
}
}
