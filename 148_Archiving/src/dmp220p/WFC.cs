/*
 * Collects rows into one of two lists and later writes a chosen entry into the shared buffer A, so
 * dp must run before R. Rows with columns go to d as flattened pairs. Null or empty rows add
 * base.O.L() to M. R picks its path by whether M exists.
 */
namespace dmp220p
{
    sealed partial class WFC : WFh
    {
        public override void dp(lmV row)
        {
            int index;
            object[] values;
            lma column;
            if (!(row == null || row.X() <= 0))
            {
                if (d == null)
                    d = new laK<object[]>();
                // Each column takes two slots, T() then q(), so a 3-column row gives a 6-element
                // array with column 1 at indices 2 and 3.
                values = new object[row.X() * 2];
                for (index = 0; index < row.X(); index++)
                {
                    column = row.k(index);
                    values[index * 2] = column.T();
                    values[index * 2 + 1] = column.q();
                }
                d.Add(values); ++this.t;
            }
            else
            {
                if (M == null)
                    M = new laK<string>();
                // t is incremented in both branches, so it counts every stored row.
                M.Add(base.O.L()); ++this.t;
            }
        }
        public WBm R(int rowIndex)
        {
            A.eK();
            // Once any empty row has been stored, this branch runs and rowIndex is ignored.
            if (M != null)
            {
                if (O == null)
                    O = new WVg();
                O.M();
                WFx.k(base.O.L(), base.O.c().n().T(), O);
                A.dd(O.A(0));
            }
            else
            {
                if (this.e == null)
                    this.e = base.O.o();
                WFd.v(A, ((WFO)(object)this.e).M(), base.O.c().n().T().D(), d.FV(rowIndex));
                // The bytes written by WFd.v are copied out and A is cleared before the result of
                // WFd.b is written back.
                byte[] data = A.eJ();
                A.eK();
                A.dd(WFd.b(data, 0));
            }
            // The same A instance is returned each time, so the next R call replaces its content.
            return A;
        }
    }
}
