/*
 * Builds a getDeletedFilter XML fragment for one table and, when the table's type can be queried,
 * passes it through h with a cuJ, then hands the results to WriteDeletedRows. LO resolves the
 * table through ue with an Lv and requires exactly one match. It then reads the DeletedRecordType
 * values with tq and takes the date range from the NetsuiteGetDeletedStart and
 * NetsuiteGetDeletedEnd query properties. The type element comes from the table's custom flag or
 * its derived type name. The cjp list is shared state: it is cleared before each call that
 * receives this, and LZ is the method here that appends to it.
 */
using System;
using System.CodeDom.Compiler;
using System.Data.SqlTypes;
using System.Management;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;

namespace dno150L {
    internal class cTA : cdL, Lc, hd {
        /// <summary>
        /// The initial value is replaced by E() at the start of LO. It gates both the pageindex
        /// attribute and the scriptId filter element, each of which needs 2015 or higher.
        /// </summary>
        private double apiVersion = 2013.1;
        /// <summary>
        /// Kept from LO so WriteDeletedRows, which takes no context parameter, can make its tt and
        /// qt calls.
        /// </summary>
        private cQc currentContext;

        /// <summary>
        /// Returns an empty string, unlike the rsb:info block that cTc returns from its tO.
        /// </summary>
        public string tO() {
            string info = "";
            return info;
        }

        public void LO(cQc context) {
            currentContext = context;
            W(context);
            apiVersion = E();
            string tableName = context.qy("table");
            g.SetAttr("tablename", tableName);
            g.SetAttr("connectionobject", cdX.F(context));
            cjp.Clear();
            ((cQA)(object)context).ue(new Lv(), g, this);
            object[] args;
            // Zero matches and several matches both throw, so the code after these checks can take
            // entry 0 of cjp as the one table.
            if (cjp.g() == 0) {
                string str = "GetDeleted";
                string str2 = "A table could not be found that matches {0}.";
                args = new object[1];
                args[0] = context.qy("tablename");
                throw cuN.F(str, str2, args);
            }
            if (cjp.g() > 1) {
                string str3 = "GetDeleted";
                string str4 = "Only one table was requested, yet information for multiple tables was returned when searching for {0}";
                args = new object[1];
                args[0] = context.qy("tablename");
                throw cuN.F(str3, str4, args);
            }
            g.SetAttr("type", "DeletedRecordType");
            // Fetched before the custom-table check. The 'value' attribute of each entry is later
            // compared with the derived type name to decide whether a standard table can be
            // queried.
            cPv[] deletedTypes = context.tq(new cuh(), g);
            cQw tableInfo = (cQw)cjp.T(0);
            bool isCustomTable = cwv.T(tableInfo.c("iscustomtable"), false);
            // A custom table whose searchname is GetList fails here, before any filter is built.
            if (isCustomTable && tableInfo.c("searchname").Equals("GetList")) {
                string str5 = "GetDeleted";
                string str6 = "Unable to get deleted results for {0}.";
                args = new object[1];
                args[0] = context.qy("tablename");
                throw cuN.F(str5, str6, args);
            }
            g.SetAttr("query:table", tableName);
            // Cleared again so the lookup entry for the table is gone before the GetDeleted
            // results are gathered.
            cjp.Clear();
            string maxRows = cjq.qy("rows@next");
            // pageindex is sent only at apiVersion 2015 or above. For example, at 2013.1 no
            // attribute is set, while at 2015.1 it is '1' when cwv.cb is true for rows@next and
            // that value otherwise.
            if (apiVersion >= 2015d) {
                if (cwv.cb(maxRows)) {
                    g.SetAttr("pageindex", "1");
                } else {
                    g.SetAttr("pageindex", maxRows);
                }
            }
            cQw properties = ((cQA)(object)context).l()
                    .m("_query");
            string start = properties.c("NetsuiteGetDeletedStart");
            string end = properties.c("NetsuiteGetDeletedEnd");
            cOi getDeletedFilter = new cOi();
            getDeletedFilter
                    .eG("      <getDeletedFilter>\r\n");
            // Set to true for any custom table, or for a standard table whose derived type name
            // appears among deletedTypes. While it stays false, no request is sent.
            bool table_specified = false;
            // Operator choice: start without end gives onOrAfter; start with end gives within,
            // with end in searchValue2; end without start gives onOrBefore. With neither, no
            // deletedDate element is written. Here 'without' means cwv.cb is true for that value.
            if (!cwv.cb(start)) {
                string op = "onOrAfter";
                if (!cwv.cb(end)) {
                    op = "within";
                }
                getDeletedFilter
                        .eG(string.Format("        <deletedDate operator=\"{0}\" xmlns=\"urn:core_{1}.platform.webservices.netsuite.com\">\r\n", op, X.GetAttr("version")));
                getDeletedFilter
                        .eG(string.Format("          <searchValue>{0}</searchValue>\r\n", start));
                if (!cwv.cb(end)) {
                    getDeletedFilter.eG(string.Format("          <searchValue2>{0}</searchValue2>\r\n", end));
                }
                getDeletedFilter.eG("        </deletedDate>\r\n");
            } else {
                if (!cwv.cb(end)) {
                    string op2 = "onOrBefore";
                    getDeletedFilter
                            .eG(string.Format("        <deletedDate platformCore:operator=\"{0}\" xmlns=\"urn:core_{1}.platform.webservices.netsuite.com\">\r\n", op2, X.GetAttr("version")));
                    getDeletedFilter
                            .eG(string.Format("          <searchValue>{0}</searchValue>\r\n", end));
                    getDeletedFilter.eG("        </deletedDate>\r\n");
                }
            }
            // Custom tables are filtered by the customRecord type. The scriptId element is added
            // only at apiVersion 2015 or above and only when cwv.cb is false for scriptid.
            if (isCustomTable) {
                table_specified = true;
                getDeletedFilter.eG(string.Format("        <type platformCore:operator=\"anyOf\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n           <searchValue>customRecord</searchValue>\r\n        </type>\r\n", X.GetAttr("version")));
                if (apiVersion >= 2015d && !cwv.cb(tableInfo.c("scriptid"))) {
                    getDeletedFilter
                            .eG(string.Format("        <scriptId platformCore:operator=\"is\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">{1}</scriptId>\r\n", X.GetAttr("version"), tableInfo.c("scriptid")));
                }
            } else {
                // The type name starts from tablename. When listname is set and '_' + listname
                // occurs in it, ckz.c is called with 0 and that index; for example,
                // 'Invoice_itemList' with listname 'itemList' gives index 7. The first piece then
                // goes through ToLower.
                string upperFirstChar = tableInfo.c("tablename");
                string listName = tableInfo.c("listname");
                if (!cwv.cb(listName) && upperFirstChar.IndexOf("_" + listName) > -1) {
                    upperFirstChar = ckz.c(upperFirstChar, 0, upperFirstChar.IndexOf("_" + listName));
                }
                upperFirstChar = ckz.c(upperFirstChar, 0, 1)
                        .ToLower() + ckz.a(upperFirstChar, 1);
                // Only sets table_specified. The type element below is written whether or not a
                // match was found.
                for (int k = 0; k < deletedTypes.Length; ++k) {
                    string typeValue = deletedTypes[k].GetAttr("value");
                    if (typeValue.Equals(upperFirstChar)) {
                        table_specified = true;
                        break;
                    }
                }
                getDeletedFilter.eG(string.Format("        <type operator=\"anyOf\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n          <searchValue>{1}</searchValue>\r\n        </type>\r\n", X.GetAttr("version"), upperFirstChar));
            }
            getDeletedFilter.eG("      </getDeletedFilter>\r\n");
            g.SetAttr("filter", getDeletedFilter.ToString());
            // For an unsupported table nothing is queried and no rows are written. A message is
            // logged only when a logfile is set and verbosity is above 1. Verbosity is 1 when
            // cwv.cb is true for it, else cwv.Q of it with 1 as the second argument.
            if (!table_specified) {
                string logFile = X.GetAttr("logfile");
                int verbosity = cwv.cb(X.GetAttr("verbosity")) ? 1 : cwv.Q(X.GetAttr("verbosity"), 1);
                if (!cwv.cb(logFile) && verbosity > 1) {
                    cGO.l(logFile)
                            .g(verbosity, "Unable to execute a GetDeleted query on the table " + tableInfo.c("tablename") + ". It is not supported by NetSuite.");
                }
            } else {
                // Cleared so WriteDeletedRows iterates only the entries added after this point.
                cjp.Clear();
                h(new cuJ(), context, g, this);
                WriteDeletedRows();
            }
        }

        /// <summary>
        /// Visits every cjp entry. Each node's J() is passed to E on a node from cjq.qS(). When
        /// cwv.cb is false for record_internalid, internalid and a deleteby of 'internalid' are
        /// also set, and each entry ends with one qt call.
        /// </summary>
        private void WriteDeletedRows() {
            for (int i = 0; i < cjp.g(); ++i) {
                cQw treeNodeLocal = (cQw)cjp.T(i);
                cQw pageNode = ((cPP)(object)cjq.qS()).W();
                pageNode.E(treeNodeLocal.J());
                if (!cwv.cb(treeNodeLocal.c("record_internalid"))) {
                    currentContext.tt("internalid", treeNodeLocal.c("record_internalid"));
                    currentContext.tt("deleteby", "internalid");
                }
                currentContext.qt();
            }
        }

        /// <summary>
        /// Stores each record as a cQw via cPP.W(), which is the type that LO and WriteDeletedRows
        /// cast cjp entries back to.
        /// </summary>
        public void LZ(cPv record) {
            cQw customField = ((cPP)(object)record).W();
            cjp.Add(customField);
        }
    }
}
