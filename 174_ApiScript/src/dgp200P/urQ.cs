/*
 * Io reader over a uSG sink: bJ advances with sink.AX(), and bg calls sink.EI(). Each value is the
 * sink's Ar entry for the column, converted by the base class's H with the column's laK and the
 * requested type. When X.czt is set, hI results are replaced by their nF() before being returned.
 */
using dgp200P;

namespace dgp200P
{
    internal sealed class urQ : urf, Io
    {
        private readonly uSG sink;
        private readonly laK[] columns;

        public urQ(laK[] cols, uSG sink, ldv factory, uNQ info): base(factory, info)
        {
            this.columns = cols;
            this.sink = sink;
        }

        public bool bb()
        {
            bool result = false;
            return result;
        }

        public bool bJ()
        {
            bool hasRow = false;
            hasRow = this.sink.AX();
            return hasRow;
        }

        public bool hm(int columnIndex)
        {
            return false;
        }

        public void bg()
        {
            this.sink.EI();
        }

        public laK[] br()
        {
            laK[] columns = this.columns;
            return columns;
        }

        public object hS(int columnIndex)
        {
            // hS uses the column's own o() as the requested type.
            int datatype = this.columns[columnIndex].o();
            return this.FF(columnIndex, datatype);
        }

        public object FF(int columnIndex, int expectedDataType)
        {
            object value = this.H(this.columns[columnIndex], expectedDataType, this.sink.Ar(columnIndex));
            bool convert = false;
            object result = null;
            // The swap applies only when both conditions hold; otherwise H's result is returned as
            // is.
            convert = value is hI && X.czt;
            if (convert)
            {
                value = ((hI)value).nF();
            }
            result = value;
            return result;
        }

        public int bc()
        {
            int count = this.columns.Length;
            return count;
        }

        public int bU()
        {
            // Always reports -1.
            return -1;
        }

        public void hT(Gl callback)
        {
            return;
        }
    }
}
