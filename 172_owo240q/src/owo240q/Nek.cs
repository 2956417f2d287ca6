/*
 * Presents a list of string arrays as a forward-moving result with one text column per name.
 * position starts at -1, and WO increments it before comparing with the row count, so the first WO
 * selects row 0. dA returns the raw string, while Ay converts it with Lc.bqe.IM.
 */
namespace owo240q
{
    /// <summary>
    /// Result set over string rows held in memory.
    /// </summary>
    internal sealed class Nek : Xf
    {
        private int position;
        private mRk[] columns;
        private epX<string[]> rows;

        public Nek(string[] names, epX<string[]> rows)
        {
            this.rows = rows;
            this.position = -1;
            this.columns = this.BuildColumns(names);
        }

        private mRk[] BuildColumns(string[] names)
        {
            mRk[] built = new mRk[names.Length];
            int index = 0;
            while (index < names.Length)
            {
                // Every column gets the same fixed metadata; only the index and the name differ.
                built[index] = new mRk(index, null, null, "Dummy", null, names[index], names[index], 16, 0, 1024, 0, 0, true, true, false, true, true, false, false, null, null, null);
                index++;
            }
            mRk[] result = built;
            return result;
        }

        public bool We()
        {
            bool result = false;
            return result;
        }

        public bool WO()
        {
            this.position++;
            bool result;
            bool end = this.position >= this.rows.HF();
            if (!end)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        public bool dQ(int row)
        {
            // Set one before the target so the next WO lands on it: dQ(3) followed by WO reads
            // index 3. The call itself returns false.
            this.position = row - 1;
            bool result = false;
            return result;
        }

        public void Wy()
        {
        }

        public mmk[] WU()
        {
            mmk[] result = this.columns;
            return result;
        }

        public object dA(int column)
        {
            string[] row = this.rows.tC(this.position);
            object value = row[column];
            return value;
        }

        public object Ay(int column, int type)
        {
            string[] row = this.rows.tC(this.position);
            object value = Lc.bqe.IM(row[column], type, 0);
            return value;
        }

        public int Ws()
        {
            int count = this.columns.Length;
            return count;
        }

        public int Wp()
        {
            // There is no affected-row count here, so the result is -1.
            int count = -1;
            return count;
        }

        public void dI(Lz value)
        {
        }
    }
}
