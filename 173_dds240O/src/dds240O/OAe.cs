/*
 * Lists DynamoDB tables through repeated ListTables calls, then emits one row per table with a
 * display name, the API name, schema, catalog and type. Lr drives the paging. Each RequestTables
 * call registers this object through response.a, and pV then fills apiNames, tableNames,
 * lastTableName and finished. Lr reads UseSimpleNames before the first request because pV depends
 * on it.
 */
namespace dds240O {
    internal class OAe : OsX, WL {
        public void Lr(nX connection, LzX query, Osm context) {
            if (!sL.mG(context.m()))
                return;

            useSimpleNames = connection.Xt("UseSimpleNames", false);

            // Another page is requested only while the number of collected names is a positive
            // multiple of the Limit of 100. With 250 tables the counts run 100, 200, 250, and the
            // loop stops. With exactly 200, a third request returns no names, pV sets finished,
            // and the loop ends.
            do {
                this.RequestTables(lastTableName, context);
            } while (apiNames.T() > 0 && apiNames.T() % 100 == 0 && !this.finished);

            // OAm.Y makes the display names unique regardless of case, while other:tableApiName
            // keeps the raw name that later API calls need.
            Oky uniqueNames = OAm.Y(tableNames);
            foreach (string name in tableNames.a()) {
                context.m().Kz("TableName", (string) uniqueNames.l(name));
                context.m().Kz("other:tableApiName", (string) apiNames.l(name));
                context.m().Kz("SchemaName", connection.LH());
                context.m().Kz("CatalogName", connection.Oz());
                context.m().Kz("TableType", "TABLE");
                context.m().ej();
            }
        }

        private void RequestTables(string startTableName, Osm context) {
            WA body = new WA();
            if (!jd.tP(startTableName)) {
                body.k("/json/ExclusiveStartTableName", startTableName, WC<WH>.aiv);
            }
            body.F("/json/Limit", "100");

            Oy request = OAm.n(context.l());
            request.Cg(OAm.i(context.l()));
            OAm.F(request, context.l(), "post", body.ToString(), "ListTables");

            WB response = new WB(context.m());
            response.U("/json");
            response.a(this);

            OsF result = new OsF(request, response);
            result.n(body.ToString());
            result.T("POST");
        }
        readonly Oky apiNames = new Oky();
        readonly LCd<string>
                    tableNames = new LCd<string>();
        private string lastTableName = "";
        private bool finished = false;
        private bool useSimpleNames = false;

        public void pV(OOg context) {
            int index = 0;
            if (context.eM().Wp("TableNames") == 0) {
                this.finished = true;
                return;
            }
            while (!jd.tP(context.eM().ry("TableNames", index))) {
                string rawName = context.eM().ry("TableNames", index);
                string name = useSimpleNames ? jd.rF(rawName) : rawName;
                // If two raw names shorten to the same simple name, the later one keeps its raw
                // form, so neither replaces the other in apiNames.
                if (apiNames.ContainsKey(name) && !rawName.Equals((string) apiNames.l(name))) {
                    name = rawName;
                }
                if (!apiNames.ContainsKey(name)) {
                    apiNames.T(name, rawName);
                    tableNames.Add(name);
                }
                index++;
                lastTableName = rawName;
            }
        }
    }
}
