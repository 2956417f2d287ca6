/*
 * Adds rows after a worksheet's used rows. A single insert either hands over to Drs or sends one
 * PATCH for the row after the last used one. A batch reads rows staged in a temporary table and
 * sends them in one PATCH to a range address. It then writes an id and outcome per row into
 * "LastResultInfo" and passes the temporary table to store.z. Hs gives each returned row a
 * consecutive Id after rss:rowIndex.
 */
namespace fx220U
{
    internal class Djl : Djy, aii, azk
    {
        public void Hu(Cwv context)
        {
            this.w(context);
            string worksheetsUrl;
            int nextRow;
            string postData;
            string url;
            // An INSERT with a range in fvy is refused with a 500 error before any request is set
            // up.
            bool check = fvy != null;

            if (check) {
                string code = "500";
                string message = "[{0}] statement with range is not supported";
                object[] args = new object[1];
                args[0] = "INSERT";
                throw DTv.g(code, message, args);
            }
            fvs.mu("repeatelementxpath", "/json/values[i]");
            fvs.mu("pushprefix", "excel");
            fvs.mu("requesttype", "PATCH");
            // rss:rowIndex, linked here, is what Hs reads to seed nextId.
            fvs.mu("elementpath#", "json/rowIndex");
            fvs.mu("elementname#", "rss:rowIndex");
            h(fvs, fvv);
            // The batch path is taken only when fvu.M() and its n() are both non-null.
            check = fvu.M() == null || fvu.M().n() == null;

            if (check) {
                check = Drs.E(context.vp());

                if (!check) {
                    context.Gd((aii)new Drs(this));
                } else {
                    worksheetsUrl = O((string)null) + "/items/" + fvz + "/workbook/worksheets/";
                    // New rows go one below the used row count: 12 used rows give row 13, which is
                    // passed to U and D.
                    nextRow = I(fvt, fvs, worksheetsUrl, m) + 1;
                    U(nextRow);
                    postData = this.D(nextRow);
                    string[] parts = new string[7];
                    parts[0] = O((string)null);
                    parts[1] = "/items/";
                    parts[2] = fvz;
                    parts[3] = "/workbook/worksheets/";
                    parts[4] = m;
                    parts[5] = "/";
                    parts[6] = fwb;
                    url = string.Concat(parts);
                    fvs.mu("url", url);
                    fvs.mu("postdata", postData);
                    fvt.aQ((aii)new DTx(), fvs, (azk)this);
                }
            } else {
                // isBatch must be set before ExecuteBatch so that Hs collects results instead of
                // emitting them. Any failure is rethrown as an aHB with code "500", built from
                // "Batch {0} failed." with "Insert", plus aEk.hm(ex).
                this.isBatch = true;

                try {
                    this.ExecuteBatch();
                } catch (System.Exception ex) {
                    throw new aHB("500", aEk.MJ("Batch {0} failed.", "Insert") + " " + aEk.hm(ex));
                }
            }
        }

        private void ExecuteBatch()
        {
            string tempTable = fvu.M().n().q();
            aNj store = fvw.mZ();
            aNy source = store.J(new sly(tempTable));
            CzU postData = new CzU();

            if (source != null && source.HF() > 0) {
                // Each staged row is read through this.L into rowsByIndex under keys 0, 1, 2 and
                // so on, keeping the staged order.
                Cyz<int, Djy.eJ> rowsByIndex = new Crs<int, Djy.eJ>();
                aNE reader = new aNE(source, fvu.M().n().Xu(), fvu.M().Xu(), fvu.M().eZ(), (ajl)fvw);
                int index = 0;

                while (source.HQ()) {
                    Djy.eJ row = this.L(reader, source, -1);
                    rowsByIndex.rj(index, row);
                    ++index;
                }

                string worksheetsUrl = O((string)null) + "/items/" + fvz + "/workbook/worksheets/";
                int startRow = I(fvt, fvs, worksheetsUrl, m) + 1;
                Djy.eQ rowSet = new Djy.eQ(rowsByIndex);
                // fwb is the target address from rowSet.S with the start row and source.HF() - 1.
                // The body places z's output after the "values" name built by aEk.MM.
                fwb = rowSet.S(startRow, source.HF() - 1);
                string values = z(rowSet);
                postData.vQ("{");
                postData.vQ(aEk.MM("values", true)).vQ(":");
                postData.vQ(values);
                postData.vQ("}");
            }

            string[] parts = new string[8];
            parts[0] = O((string)null);
            parts[1] = "/items/";
            parts[2] = fvz;
            parts[3] = "/workbook/worksheets/";
            parts[4] = m;
            parts[5] = "/range(address='";
            parts[6] = fwb;
            parts[7] = "')";
            string url = string.Concat(parts);
            fvs.mu("url", url);
            fvs.mu("postdata", postData.ToString());
            fvt.aQ((aii)new DTx(), fvs, (azk)this);
            sQQ[] resultColumns = new sQQ[1];
            string[] resultFields = new string[1];
            resultFields[0] = "id";
            resultColumns[0] = new sQQ("id", 11, 7);

            // "LastResultInfo" is set up with a single "id" column before results are added. Store
            // failures become aHB errors carrying Dky.J's text.
            try {
                store.z("LastResultInfo");
                store.x(resultColumns);
            } catch (System.Exception ex) {
                throw new aHB("", Dky.J(ex));
            }

            // Each collected result becomes one info row. Success is "True" when aEk.FU holds for
            // its message, and its "id" field is copied to the column from resultColumns.
            for (int i = 0; i < batchResults.w(); ++i) {
                CQf result = this.batchResults.D(i);
                CQf info = fvt.lt();
                string message = result.Gb("message");
                info.mu("ErrorMessage", message);
                info.mu("Success", aEk.FU(message) ? "True" : "False");
                int j;

                for (j = 0; j < resultFields.Length; ++j) {
                    if (!aEk.FU(resultFields[j])) {
                        info.mu(resultColumns[j].x(), result.Gb(resultFields[j]));
                    }
                }

                try {
                    store.x("LastResultInfo", info);
                } catch (System.Exception ex) {
                    throw new aHB("", Dky.J(ex));
                }
            }

            // The temporary table is passed to store.z only after every result row has been
            // stored.
            try {
                store.z(tempTable);
            } catch (System.Exception ex) {
                throw new aHB("", Dky.J(ex));
            }
        }

        public void Hs(CQf row)
        {
            // nextId starts at -1, so the first row seeds it from rss:rowIndex + 1. Example:
            // rowIndex 9 gives Ids 10, 11 and 12 for successive rows.
            bool check = this.nextId < 0;

            if (check) {
                this.nextId = aEk.WG(row.Gb("rss:rowIndex"), 0) + 1;
            }
            Cwv output = fvt;
            string column = "Id";
            int id;
            nextId = (id = nextId) + 1;
            output.FN(column, string.Concat((object)id));
            check = !isBatch;

            // In batch mode, a row built by aEk.IR from fvt.vZ() is kept for ExecuteBatch's result
            // loop instead of calling fvt.lo().
            if (!check) {
                CQf result = fvt.lt();
                result.Gc(true);
                aEk.IR(fvt.vZ(), result, false);
                this.batchResults.Add((object)result);
            } else {
                fvt.lo();
            }
        }

        public string HZ()
        {
            string result = null;
            return result;
        }

        private bool isBatch = false;
        private CBi<CQf> batchResults = new CBi<CQf>();
        private int nextId = -1;
    }
}
