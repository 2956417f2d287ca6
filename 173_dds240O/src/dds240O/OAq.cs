/*
 * Discovers a table's columns by sampling up to RowScanDepth rows. When tableInfo.Q() is set, it
 * pages PartiQL SELECT statements through ExecuteStatement. Otherwise it scans with an OAP seeded
 * from OAL. Both paths pass this object in as the row callback, so eI counts rows and the loops
 * stop at the depth or when no further token is returned. builder.n() runs after sampling.
 */
namespace dds240O {
    internal class OAq : OsX, OAO {
        private char separator;
        private OAd builder;
        private Osy tableInfo;

        public void Lr(nX connection, LzX query, Osm context) {
            separator = OAm.T(connection);
            tableInfo = new Osy(connection).P(context.m().qc("tablename"));

            this.builder = new OAd(context.m(), tableInfo.x(), !jd.tP(tableInfo.m()));

            // RowScanDepth defaults to 100 and bounds both sampling loops.
            scanDepth = jd.WU(context.l().LM("RowScanDepth"), 100);
            if (tableInfo.Q() != null) {
                // Adds an integer column named Q, then the separator, then _index, before any rows
                // are parsed.
                this.builder.Y().m(tableInfo.Q() + separator + "_index", "integer", 8);

                do {
                    RunSelect(context, tableInfo.P());
                } while (rowCount < scanDepth && !jd.tP(nextToken));
            }
            else {
                OAL reader = new OAL();
                reader.R(context, tableInfo.P());

                this.builder.Y(reader.s());
                this.builder.x(reader.o());

                OAP scanner = new OAP(connection, reader.s(), null, tableInfo);
                scanner.d(true);
                scanner.F(1);
                scanner.Q(this);

                scanner.k(this.builder);

                scanner.E(scanDepth);

                do {
                    // Each pass starts from the token left by the previous pass.
                    scanner.B(scanner.T());
                    scanner.Mp(context.m());
                } while (rowCount < scanDepth && !jd.tP(scanner.T()));
            }

            this.builder.n();

        }

        private void RunSelect(Osm context, string tableName) {
            OFj statement = new OFj();
            statement.WW("SELECT").WW(" ");
            if (tableInfo.m() != null)
                statement.WW(tableInfo.m()).WW(" ");
            else
                statement.WW("*").WW(" ");
            statement.WW("FROM").WW(" ");
            // The table name is wrapped in double quotes; the projection is tableInfo.m() when
            // set, otherwise *.
            statement.WW("\"").WW(tableName).WW("\"");

            WA body = new WA();
            body.k("/json/Statement", statement.ToString(), WC<WH>.aiv);

            Oy request = OAm.n(context.l());
            request.Cg(OAm.i(context.l()));
            OAm.F(request, context.l(), "post", body.ToString(), "ExecuteStatement");

            OAB parser = new OAB(context.m());
            parser.E();
            parser.g(this);
            parser.C(separator);
            parser.h(tableInfo.Q());
            parser.m(OAm.h(context.l()));
            parser.R(this.builder);
            parser.J(OAm.C(context.l()));

            Oky map = new Oky();
            map.T("json.NextToken", "NextToken");
            parser.x(map);

            OsF result = new OsF(request, parser);
            result.n(body.ToString());
            result.T("POST");

            // NextToken is read through the json.NextToken mapping before pH runs; an empty value
            // ends the paging loop in Lr.
            nextToken = (string) parser.v().l("NextToken");
            parser.pH();
        }

        public void eI(OAV row) {
            rowCount++;
        }

        private int rowCount = 0;
        private int scanDepth = 0;
        private string nextToken = null;
    }
}
