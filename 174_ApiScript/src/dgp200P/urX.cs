/*
 * Uses the same value path as urQ: sink.AX to advance, base H to convert, and the optional hI to
 * nF swap. It adds GG members, most of which pass straight to the uSG sink: JE calls Ac, gl calls
 * Az, gV calls EF and gK calls En. JQ ignores its size, gd returns 0 and gO returns true. hm is
 * true only for index -1, and then returns gV(); hT passes the callback on only when the sink is a
 * uSo.
 */
using dgp200P;

namespace dgp200P
{
    internal sealed class urX : urf, Io, GG
    {
        private readonly uSG sink;
        private readonly laK[] columns;

        public urX(laK[] cols, uSG sink, ldv factory, uNQ info)
            : base(factory, info)
        {
            this.columns = cols;
            this.sink = sink;
        }

        public bool JE(int index)
        {
            bool result;
            result = this.sink.Ac(index);
            return result;
        }

        public int gl()
        {
            return this.sink.Az();
        }

        public void JQ(int size)
        {
            return;
        }

        public int gd()
        {
            return 0;
        }

        public bool gV()
        {
            bool result;
            result = this.sink.EF();
            return result;
        }

        public bool gK()
        {
            return this.sink.En();
        }

        public bool gO()
        {
            return true;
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
            bool isRowColumn = false;
            // Any index other than -1 gives false without asking the sink.
            isRowColumn = (-1 == columnIndex);
            bool result = false;
            if (isRowColumn)
            {
                result = this.gV();
            }
            else
            {
                result = false;
            }
            return result;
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
            laK col = this.columns[columnIndex];
            int datatype = col.o();
            return this.FF(columnIndex, datatype);
        }

        public object FF(int columnIndex, int expectedDataType)
        {
            object value = this.H(this.columns[columnIndex], expectedDataType, this.sink.Ar(columnIndex));
            bool convert = false;
            object result = null;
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
            return -1;
        }

        public void hT(Gl callback)
        {
            bool supported = false;
            // Sinks that are not uSo leave the callback unused.
            supported = this.sink is uSo;
            if (supported)
            {
                ((uSo)this.sink).t(callback);
            }
        }
    }
}
