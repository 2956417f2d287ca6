/*
 * Lists the tables in a workbook. It writes one record per sheet with its hidden flag, then one
 * per name from K with its value. When includecustomnames is true, it then writes one per custom
 * name from C. Every record carries TableType TABLE. Any failure is rethrown as Af with the cause
 * attached, and workbook.Y runs in finally once the workbook exists.
 */
using System;

namespace rxo220u {

    internal class Skf : SkS, fV {

        private cef context;
        private object lockObject = new object();

        public string yg() {
            string result = "";
            return result;
        }

        public void HQ(cef request) {
            // The request is kept in a field and replaced on each call.
            context = request;
            WYQ workbook = null;
            try {
                SkM.b("file", context);
                bool includeCustomNames = pO.QH(context.kc("includecustomnames"), false);
                // includeCustomNames goes to the constructor and also controls the third section
                // below.
                workbook = new WYQ(context.kc("file"), true, includeCustomNames);
                SZQ[] sheets = workbook.w();
                for (int index = 0; index < sheets.Length; index++) {
                    context.aa("sheet", sheets[index].X);
                    context.aa("ishidden", pO.Wk(sheets[index].e));
                    context.aa("TableType", "TABLE");
                    context.FL();
                }
                // Named ranges are fetched and emitted once, after all sheets.
                clp<string, string> names = workbook.K();
                cuV nameEnumerator = names.U();
                while (nameEnumerator.Ft()) {
                    string name = (string)nameEnumerator.FB();
                    context.aa("sheet", name);
                    context.aa("value", names.m(name));
                    context.aa("TableType", "TABLE");
                    context.FL();
                }
                // Custom names follow the named ranges, so records always come in the order
                // sheets, names, custom names.
                if (includeCustomNames) {
                    clp<string, string> customNames = workbook.C();
                    cuV customEnumerator = customNames.U();
                    while (customEnumerator.Ft()) {
                        string name = (string)customEnumerator.FB();
                        context.aa("sheet", name);
                        context.aa("value", customNames.m(name));
                        context.aa("TableType", "TABLE");
                        context.FL();
                    }
                }
            } catch (Exception ex) {
                throw new Af("FastListSheets", "List sheets is failed", ex);
            } finally {
                if (workbook != null) {
                    workbook.Y();
                }
            }
        }

    }

}
