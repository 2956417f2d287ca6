/*
 * Holds process-wide static tables: connection options set once in the static constructor, a map
 * from operation keys to operation classes, and a map from a procedure file name to a class. All
 * members are public and static, so every caller shares the same instances and can change them.
 */
using System;
namespace Compression.Tables {
    internal class OperationRegistry
    {
        public static bool hasCustomOptions = false;
        public static bool hasFilter = false;
        public static string[] exclusions = (string[]) null;
        public static string[] inclusions = (string[]) null;
        public static SyncDictionary<string, Type> OperationTypes = new SyncDictionary<string, Type>();
        public static SyncDictionary<string, Type> ProcedureFileTypes = new SyncDictionary<string, Type>();
        public static ConnectionOptions ConnectionOptions = new ConnectionOptions();

        /// <summary>
        /// The static constructor runs once, before first use, so these entries exist before any
        /// lookup.
        /// </summary>
        static OperationRegistry()
        {
          ConnectionOptions.L("RequiresStatementProcessing=false");
          ConnectionOptions.L("ResultsIncludeSchema=FullSchema");
          ConnectionOptions.L("SPResultsIncludeSchema=true");
          ConnectionOptions.L("ParseSql=false");
          ConnectionOptions.L("FlexibleSchema=true");
          // Both identifier quote options are set to a single space.
          ConnectionOptions.L("IdentifierOpenQuote= ");
          ConnectionOptions.L("IdentifierCloseQuote= ");
          // Every key shares one upper-case prefix and ends in an operation word; for example,
          // EXECUTESQL maps to ExecuteQueryOperation.
          OperationTypes.t("MELMETRO.HPCCADOOPS.TESTCONNECTION", typeof (TestConnectionOperation));
          OperationTypes.t("MELMETRO.HPCCADOOPS.EXECUTESQL", typeof (ExecuteQueryOperation));
          OperationTypes.t("MELMETRO.HPCCADOOPS.LISTCOLUMNS", typeof (ListColumnsOperation));
          OperationTypes.t("MELMETRO.HPCCADOOPS.LISTTABLES", typeof (ListTablesOperation));
          OperationTypes.t("MELMETRO.HPCCADOOPS.CALL", typeof (CallProcedureOperation));
          OperationTypes.t("MELMETRO.HPCCADOOPS.LISTSPS", typeof (ListStoredProceduresOperation));
          OperationTypes.t("MELMETRO.HPCCADOOPS.CLOSECONNECTION", typeof (CloseConnectionOperation));
          // sys_sps.rsd maps to the same class as the LISTSPS key.
          ProcedureFileTypes.t("sys_sps.rsd", typeof (ListStoredProceduresOperation));
        }
    }
}
