/*
 * Holds static settings and a registry that maps fixed operation keys to the classes that carry
 * them out. The static constructor runs once, before GPOperations is first used. It adds the
 * AllowUpdateWithoutKey setting, passes a GPOperationsProvider to rU.f, and registers the select,
 * delete, insert, update and connection-test classes.
 */
using System;

namespace calneRen {

    /* Operation registry */
    internal class GPOperations {
        public static bool TRY_EXCEPTIONS = false;
        public static bool useGenerator = false;
        public static String[] exceptions = new String[0];
        public static String[] extraExceptions = null;

        /// <summary>
        /// Values are types, not instances.
        /// </summary>
        public static TcL<String, System.Type> Operations = new TcL<String, System.Type>();
        public static TcL<String, System.Type> customOperations = null;

        public static Bv settings = new Bv();

        static GPOperations() {
            settings.J("AllowUpdateWithoutKey=true");

            rU.f(new GPOperationsProvider());

            Operations.W("MELMETRO.DYNAMICSGPADOOPS.EXECUTESELECT",
                typeof(GPSelect));
            Operations.W("MELMETRO.DYNAMICSGPADOOPS.EXECUTEDELETE",
                typeof(GPDelete));
            Operations.W("MELMETRO.DYNAMICSGPADOOPS.EXECUTEINSERT",
                typeof(GPInsert));
            Operations.W("MELMETRO.DYNAMICSGPADOOPS.EXECUTEUPDATE",
                typeof(GPUpdate));

            Operations.W("MELMETRO.DYNAMICSGPADOOPS.TESTCONNECTION",
                typeof(TrI));
        }
    }
}
