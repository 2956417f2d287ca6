/*
 * Io reader with no rows: it keeps a column array for br(), but bJ is always false, values are
 * null and both counts are 0.
 */
using dgp200P;

namespace dgp200P
{
    internal sealed class urW : Io
    {
        private readonly laK[] columns;

        public urW() : this(new laK[0])
        {
        }

        public urW(laK[] list)
        {
            this.columns = list;
        }

        public bool bb()
        {
            return false;
        }

        public bool bJ()
        {
            return false;
        }

        public bool hm(int columnIndex)
        {
            return false;
        }

        public void bg()
        {
        }

        public laK[] br()
        {
            laK[] columns = this.columns;
            return columns;
        }

        public object hS(int columnIndex)
        {
            return null;
        }

        public object FF(int columnIndex, int expectedDataType)
        {
            return null;
        }

        public int bc()
        {
            // Reports 0 even when columns were given.
            int num = 0;
            return num;
        }

        public int bU()
        {
            int num = 0;
            return num;
        }

        public void hT(Gl callback)
        {
            return;
        }
    }
}
