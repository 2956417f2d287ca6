/*
 * Wraps another Io reader, passing rows, values, bg and hT straight through but replacing its
 * column metadata. Each lXN copies the input column at the same index, except for three parts. The
 * lTE's Yb().p(), or the input column's YQ() when Yb() is null, fills both the fourth and fifth
 * arguments. The lTE's s() and a() fill the sixth and seventh.
 */
using dgp200P;

namespace dgp200P
{
    internal sealed class urK : Io
    {
        private readonly Io input;
        private laK[] columns;

        public urK(Io input, lTh<lTE> columns)
        {
            this.input = input;
            this.columns = new laK[columns.G()];
            laK[] prototype = this.input.br();

            for (int num = 0; num < this.columns.Length; num++)
            {
                string alias;
                // Unlike urG, the same alias fills both the fourth and fifth arguments.
                alias = columns.u(num).Yb() != null ? columns.u(num).Yb().p() : prototype[num].YQ();
                lXN q = new lXN(prototype[num].D(), prototype[num].a(), prototype[num].G(), alias, alias, columns.u(num).s(), columns.u(num).a(), prototype[num].o(), prototype[num].W(), prototype[num].In(), prototype[num].II(), prototype[num].IV(), prototype[num].IX(), prototype[num].Im(), prototype[num].IJ(), prototype[num].Ib(), prototype[num].ID(), prototype[num].IP(), prototype[num].IQ(), prototype[num].Ia(), prototype[num].Ic(), lXu.B(prototype[num]));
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
            // The callback is passed on to the wrapped reader.
            this.input.hT(callback);
        }
    }
}
