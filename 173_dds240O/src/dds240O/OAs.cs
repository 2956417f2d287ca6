/*
 * Builds DynamoDB PartiQL statement text from a parsed query. cL writes INSERT INTO a table with a
 * VALUE JSON document built from each column's expression. uK writes the SET clauses, and cD
 * assembles UPDATE with optional FROM and WHERE parts.
 */
namespace dds240O {
    internal class OAs : gLg {
        private yk schema;
        private kR lastError = null;

        public OAs(LyL factory, yk schema): base(factory) {
            this.schema = schema;
        }

        public override string cL() {
            OFj sql = new OFj();

            string insert = ((LPj)this.cfd).d();
            sql.WW(insert).WW(" INTO ");

            if (this.cff.F() > 0) {
                sql.WW(this.cff.ToString()).WW(" ");
            }

            WA body = new WA();
            body.Y('\'');
            body.T(false);

            foreach (LAP column in this.cfd.Sj().Y()) {
                try {
                    gtX expression = column.Sq().SN();
                    string value = expression.P(null);

                    // Values from OAA columns skip II and the OFI.g call that keeps positions 1 to
                    // Length-1.
                    if (value != null && !(column is OAA)) {
                        value = this.II(value);
                        value = OFI.g(value, 1, value.Length - 1);
                    }

                    int dataType = OAm.s(expression.B());
                    // Types other than Long and String are taken from the matching schema column
                    // when one exists, falling back to aiv.
                    if (dataType != WC<WH>.p && dataType != WC<WH>.I) {
                        ggg columnInfo = OAm.n(this.schema, column.P(), gtU.ApiNameType).d(1) as ggg;
                        if (columnInfo != null) {
                            dataType = sL.l(columnInfo.C(), WC<WH>.aiv);
                        }
                    }
                    body.k("$json." + column.P(), value, dataType);
                }
                catch (kR ex) {
                    // A kR on one column does not stop the loop. Only the last error is kept, then
                    // rethrown and cleared after all columns, so the next call starts clean.
                    this.lastError = ex;
                }
            }
            if (this.lastError != null) {
                kR failed = this.lastError;
                this.lastError = null;
                throw failed;
            }

            sql.WW(" VALUE ");
            sql.WW(jd.Id(body.ToString(), false));
            return sql.ToString();
        }

        public override string uK(Lyk<LAP> columns) {
            OFj sql = new OFj();

            if (columns != null) {
                foreach (LAP column in columns.Y()) {
                    // Each column adds its own SET clause, separated by a space.
                    if (sql.F() > 0) {
                        sql.WW(" ");
                    }
                    if (column.Sq() != null) {
                        sql.WW(" SET ").WW(this.Uw(column)).WW(" = ").
                          WW(this.UC(column.Sq()));
                    }
                    else {
                        sql.WW(" SET ").WW(this.Uw(column));
                    }
                }
            }

            return sql.ToString();
        }

        public override string cD() {
            OFj sql = new OFj();

            // Any FROM and WHERE parts are appended only when they are non-empty.
            sql.WW("UPDATE ").WW(this.cff.ToString());
            sql.WW(this.cfe.ToString());

            //FROM
            if (this.cfq.F() > 0) {
                sql.WW(" FROM ").WW(this.cfq);
            }

            //WHERE
            if (this.V.F() > 0) {
                sql.WW(" WHERE ").WW(this.V);
            }

            return sql.ToString();
        }
    }

    internal class OAA : LPF {
        public OAA(string name, LAy value) : base(name, value) {
        }
    }
}
