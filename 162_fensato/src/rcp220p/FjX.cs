/*
 * Static query helpers. e builds a COUNT query that reuses the given query's source (qF) and
 * criteria (qU), renders it to SQL with FjU.A, runs it through an FNT reader and parses the first
 * column of the first row. P walks a query's selected columns and reports whether any WeP has a
 * name that the column set contains.
 */
using rcp220p;

namespace rcp220p {
    internal sealed class FjX {
        public static int e(FhL connection, WgX query, bool c, bool f) {
            int count = 0;
            WKi countQuery = new WKi((mO)null);
            WmV<WmN> columns = new WmV<WmN>();
            WmV<Wmj> arguments = new WmV<Wmj>();
            arguments.Add(new Wcm());
            columns.Add(new Wey("COUNT", "COUNT", arguments));
            countQuery.pl(columns);
            countQuery.pE(query.qF());
            countQuery.pY(query.qU());
            FNT reader = null;
            try {
                string sql = FjU.A(countQuery, null, c, f);
                reader = new FNT(connection, sql, false);
                if (reader.MR()) {
                    // The first value is read as text and parsed by Pg.OC with 0 as its default.
                    // An empty result, a parse failure or any exception therefore yields 0 rather
                    // than an error.
                    count = Pg.OC(reader.hX(0).ToString(), 0);
                }
            } catch (System.Exception) {
            } finally {
                // The reader is closed on every path, and errors from closing are swallowed so
                // they do not replace the count.
                if (reader != null) {
                    try {
                        reader.MC();
                    } catch (System.Exception) {
                    }
                }
            }
            return count;
        }
        public static bool P(FNj columnSet, WKK query) {
            Wmh<WmN> enumerator = query.qO().W();
            try {
                while (enumerator.MoveNext()) {
                    WmN column = enumerator.Current;
                    // Only WeP columns are checked, by their v() name; any other column type is
                    // ignored.
                    if (column is WeP && columnSet.o(column.v())) {
                        return true;
                    }
                }
            } finally {
                // The enumerator is disposed even when the loop returns early with true.
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            return false;
        }
    }
}
