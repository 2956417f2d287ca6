/*
 * Holds process-wide static registration state. The static constructor runs once, before the class
 * is first used. It registers a ConnectorSetup with ServiceHost.p, sets two connector options, and
 * maps seven operation names to their handler types.
 */
using System;

namespace App.Labels {
    internal class OperationRegistry {

        /// <summary>
        /// Every field is static, so its value is shared by the whole process.
        /// </summary>
        public static bool IsRegistered = false;
        public static bool IsTraceEnabled = false;
        public static string[] EmptyNames = new string[] {};
        public static string[] DefaultNamespace = null;
        public static TypeRegistry<String, System.Type> OperationTypes = new TypeRegistry<String,System.Type>();
        public static TypeRegistry<String, System.Type> FallbackOperationTypes = null;

        public static ConfigStore ConnectorConfig = new ConfigStore();

        /// <summary>
        /// Each name maps to one type. The INSERT name maps to CreateOperation, while
        /// UpdateOperation sends its non-bulk path through InsertOperation.
        /// </summary>
        static OperationRegistry() {
            ServiceHost.p(new ConnectorSetup());
            ConnectorConfig.B("ReplicationTimeCheckColumn=WhenModified");
            ConnectorConfig.B("IsBulkModeSupport=true");
            OperationTypes.k("MELMETRO.INTACCTADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
            OperationTypes.k("MELMETRO.INTACCTADOOPS.LISTTABLES", typeof(ListTablesOperation));
            OperationTypes.k("MELMETRO.INTACCTADOOPS.LISTCOLUMNS", typeof(ListColumnsOperation));
            OperationTypes.k("MELMETRO.INTACCTADOOPS.SELECT", typeof(SelectOperation));
            OperationTypes.k("MELMETRO.INTACCTADOOPS.INSERT", typeof(CreateOperation));
            OperationTypes.k("MELMETRO.INTACCTADOOPS.UPDATE", typeof(UpdateOperation));
            OperationTypes.k("MELMETRO.INTACCTADOOPS.DELETE", typeof(DeleteOperation));
        }
    }
}
