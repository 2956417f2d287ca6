/*
 * Ties column metadata to a VRZ row store. lY and ls are empty, rows come in only through
 * ReadRows, and SetRows must be called before ReadRows.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class ResultSetPart : VVB
    {
        public ResultSetPart(VVc packet, ColumnInfo[] columns) : base(5, packet)
        {
            this.columns = columns;
        }

        public void SetRows(VRZ rows)
        {
            this.rows = rows;
        }

        public override void lY()
        {
        }

        public override void ls()
        {
        }

        public bool ReadRows()
        {
            VVl row = this.rows.dN();
            // A new VVl over the columns is built, filled through Q(I) and passed to Id only when
            // dN returns null; otherwise nothing is read here.
            if (row == null)
            {
                row = new VVl(this.columns);
                row.Q(I);
                this.rows.Id(row);
            }
            return this.rows.dz();
        }

        public ColumnInfo[] GetColumns()
        {
            return this.columns;
        }

        private readonly ColumnInfo[] columns;

        private VRZ rows;
    }
}
