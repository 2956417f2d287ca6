/*
 * Wraps another Io reader, passing rows, values and bg straight through but replacing its column
 * metadata. Each lXN copies the input column at the same index. The fourth and fifth arguments
 * come from the lTE's Yb() (v() and p()) when Yb() is set, otherwise from the input column's s()
 * and YQ(). The sixth and seventh come from the lTE's s() and a().
 */
using dgp200P;

namespace dgp200P
{
    internal sealed class urG : Io
    {
        private readonly Io input;
        private laK[] columns;

        public urG(Io input, lTh<lTE> columns)
        {
            this.input = input;
            // Sized by the lTE list; the input must have at least as many columns, because
            // prototype is indexed in step.
            this.columns = new laK[columns.G()];
            laK[] prototype = this.input.br();

            for (int num = 0; num < this.columns.Length; num++)
            {
                lXN q = new lXN(prototype[num].D(), prototype[num].a(), prototype[num].G(), columns.u(num).Yb() != null ? columns.u(num).Yb().v() : prototype[num].s(), columns.u(num).Yb() != null ? columns.u(num).Yb().p() : prototype[num].YQ(), columns.u(num).s(), columns.u(num).a(), prototype[num].o(), prototype[num].W(), prototype[num].In(), prototype[num].II(), prototype[num].IV(), prototype[num].IX(), prototype[num].Im(), prototype[num].IJ(), prototype[num].Ib(), prototype[num].ID(), prototype[num].IP(), prototype[num].IQ(), prototype[num].Ia(), prototype[num].Ic(), lXu.B(prototype[num]));
                this.columns[num] = q;
            }
        }

        public bool bb()
        {
            return false;
        }

        public bool bJ()
        {
            return this.input.bJ();
        }

        public bool hm(int columnIndex)
        {
            return false;
        }

        public void bg()
        {
            this.input.bg();
        }

        public laK[] br()
        {
            laK[] columns = this.columns;
            return columns;
        }

        public object hS(int columnIndex)
        {
            object value = this.input.hS(columnIndex);
            return value;
        }

        public object FF(int columnIndex, int expectedDataType)
        {
            object value = this.input.FF(columnIndex, expectedDataType);
            return value;
        }

        public int bc()
        {
            int count = this.columns.Length;
            return count;
        }

        public int bU()
        {
            // Always reports -1 rather than the input's count.
            return -1;
        }

        public void hT(Gl callback)
        {
            // The callback is not passed on to input, unlike in urK.
            return;
        }
    }
}
