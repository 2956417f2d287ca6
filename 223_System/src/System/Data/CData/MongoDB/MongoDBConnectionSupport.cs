/*
 * Rewrites SQL commands into the connection's own dialect before handing them to the base ADO.NET
 * execution path. Each statement is parsed, rebuilt with a builder for the dialect, and the
 * rebuilt statements are rejoined with semicolons. If parsing fails anywhere, the original command
 * runs unchanged.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.VisualStudio.Data.Framework.AdoDotNet;
using Microsoft.VisualStudio.Data.Services;
using Microsoft.VisualStudio.Data.Services.SupportEntities;
using EvdeFen.Sql;

namespace System.Data.CData.MongoDB {
    public class MongoDBConnectionSupport : AdoDotNetConnectionSupport {
        protected override IVsDataReader ExecuteCore(string command, DataCommandType commandType, IVsDataParameter[] parameters, int commandTimeout) {
            String queryStr = "";
            try {
                SqlParser[] statements = SqlParser.ParseAll (command);
                if (statements != null) {
                    for (int i = 0; i < statements.Length; ++i) {
                        // One unparsable statement discards everything built so far, so 'A; bad'
                        // runs as the original text rather than half rewritten.
                        if (statements[i].failedParseException != null) {
                            queryStr = "";
                            break;
                        }
                        SqlBuilder builder = SqlBuilder.CreateBuilder (GetDialect());
                        builder.SetStatement (statements[i].GetStatement());
                        if (i > 0) {
                            queryStr += ";";
                        }
                        queryStr += builder.Build();
                    }
                }
            } catch {
                queryStr = command;
            }
            if (String.IsNullOrEmpty(queryStr)) {
                queryStr = command;
            }
            return base.ExecuteCore (queryStr, commandType, parameters, commandTimeout);
        }

        /// <summary>
        /// Static, so the first dialect read is shared by every instance. A null result is not
        /// cached, so a failed lookup is retried on the next call.
        /// </summary>
        private static String Dialect = null;

        public string GetDialect () {
            if (Dialect == null) {
                try {
                    DataTable dataSourceInformationTable = (DataTable)base.Connection.GetSchema ("DataSourceInformation");
                    if (dataSourceInformationTable.Rows.Count > 0) {
                        // Takes the Dialect column of the first row; a non-string value yields
                        // null.
                        Dialect = dataSourceInformationTable.Rows[0]["Dialect"] as String;
                    } else {
                        Dialect = null;
                    }
                } catch {
                    Dialect = null;
                }
            }
            return Dialect;
        }
    }
}
