/*
 * Holds static session state for the whole process. On first use of the class it registers a
 * request factory, a default option and two mappings from procedure name to type.
 */
using System;
namespace App.Session {
    class SettingsStore {
        /// <summary>
        /// C# runs the static field initializers before this constructor body, so ProcedureTypes
        /// and DefaultOptions already exist when it fills them.
        /// </summary>
        static SettingsStore() {
            FactoryRegistry.Register(new SageRequestFactory());
            DefaultOptions.AddOption("ReplicationTimeCheckColumn=*");
            ProcedureTypes.Put("MELMETRO.GALTALORADOOPS.GALTALOR", typeof (SdataConnector));
            ProcedureTypes.Put("MELMETRO.GALTALORADOOPS.TESTCONNECTION", typeof (TestConnectionCommand));
        }
        public static bool Initialized = false;
        public static bool Loaded = false;
        public static String[] Tables = null;
        public static String[] Views = null;
        public static StringMap<String, System.Type> ProcedureTypes = new StringMap<String, System.Type>();
        public static StringMap<String, System.Type> CustomProcedureTypes = null;
        public static OptionList DefaultOptions = new OptionList();
    }
}
