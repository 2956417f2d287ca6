/*
 * Holds static defaults for this provider. n collects option values keyed by XEI numbers, and T
 * maps each MELMETRO.EXCELONLINEADOOPS operation name, plus COREOPS.CREATESCHEMA, to the type that
 * implements it. X builds an Sm for a connection through CvA.c with a new CSw.
 */
using System;


namespace fx200S {
    internal class CSH {
        /// <summary>
        /// C# runs the initializers of T and n before this static constructor body, so both exist
        /// here even though they are declared below.
        /// </summary>
        static CSH() {
            // CSU repeats ten of these option values in its own sets, so a change here may need
            // the same change there.
            n.a((XEI)74, new String[] {"dd/MM/yyyy'T'hh:mm:sszzz"});
            n.a((XEI)64, Xlb.blu);
            n.a((XEI)140, "*");
            n.a((XEI)1, false);
            n.a((XEI)5, false);
            n.a((XEI)56, true);
            n.a((XEI)97, false);
            n.a((XEI)52, true);
            n.a((XEI)58, new String[] {"Workbook"});
            n.a((XEI)83, typeof(CSl));
            n.a((XEI)29, new String[] {"IsSharedDocument=shareddocument"});
            n.a((XEI)75, typeof(CSU));
            T.a("MELMETRO.EXCELONLINEADOOPS.SELECT", typeof(CSt));
            T.a("MELMETRO.EXCELONLINEADOOPS.DELETE", typeof(CSC));
            T.a("MELMETRO.EXCELONLINEADOOPS.UPDATE", typeof(CSo));
            T.a("MELMETRO.EXCELONLINEADOOPS.INSERT", typeof(CSm));
            T.a("MELMETRO.EXCELONLINEADOOPS.SHAREPOINTSITES", typeof(CSp));
            T.a("MELMETRO.EXCELONLINEADOOPS.LISTRESOURCES", typeof(CSb));
            T.a("MELMETRO.EXCELONLINEADOOPS.EXECUTEOPERATION", typeof(CSG));
            T.a("MELMETRO.EXCELONLINEADOOPS.TESTCONNECTION", typeof(CSF));
            T.a("MELMETRO.EXCELONLINEADOOPS.LISTTABLES", typeof(CSE));
            T.a("MELMETRO.EXCELONLINEADOOPS.LISTCOLUMNS", typeof(CSr));
            T.a("COREOPS.CREATESCHEMA", typeof(pd));
        }

        public static dXE<String, System.Type> T = new dXE <String, System.Type> ();
        public static dXE<String, System.Type> F = null;
        public static XKZ n = new XKZ();

        public static Sm X(mr connection, XKQ options) {
            Sm result = CvA.c(connection, options, new CSw(connection, null));
            return result;
        }
    }
}
