/*
 * Base for the fixed-layout catalog tables. Subclasses declare their columns in DefineColumns
 * through AddColumn and then call InitializeRows to create the row store. AddRow appends rows, and
 * CreateReader returns a reader over them.
 */
namespace eo160p
{
    using System.Runtime.CompilerServices;
    using System.Text;

    internal abstract class MetadataTable
    {
        protected MetadataTable()
        {
        }

        public abstract void DefineColumns();
        [SpecialName]
        public abstract string GetName();
        /// <summary>
        /// Ordinals are given one-based and stored zero-based. Kind D gives type 11 with length 4,
        /// e gives 10 with 2, N gives 0x10 with 50, o gives 5 with 0, and any other kind gives 0x10
        /// with 0. GetName supplies the table name.
        /// </summary>
        protected void AddColumn(int ordinal, string name, Bqq kind, string source)
        {
            int dataType;
            int length = 0;
            switch (kind)
            {
                case Bqq.D:
                    dataType = 11;
                    length = 4;
                    break;

                case Bqq.e:
                    dataType = 10;
                    length = 2;
                    break;

                case Bqq.N:
                    dataType = 0x10;
                    length = 50;
                    break;

                case Bqq.o:
                    dataType = 5;
                    break;

                default:
                    dataType = 0x10;
                    break;
            }
            fhn column = new fhn(ordinal - 1, string.Empty, string.Empty, string.Empty, this.GetName(), this.GetName(), name, name, dataType, length, length, 0, string.Empty, false, false, false, true, true, false, false, string.Empty, string.Empty, new Bvk());
            this.columns.Add(column);
        }

        protected void InitializeRows()
        {
            // The store is created only once; later calls do nothing while it exists.
            if (this.rows == null)
            {
                this.rows = new fMM(this.columns.N(typeof(fhn)));
            }
        }

        /// <summary>
        /// Builds "SELECT c1, c2 FROM TABLE_EMPTY" from each column's K() and attaches a
        /// ColumnTypeBinder over the column list. It then passes the stored rows, the prepared
        /// query and the connection to frz.
        /// </summary>
        public frz CreateReader(Wv connection)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("SELECT ");
            for (int i = 0; i < this.columns.s(); i++)
            {
                if (i > 0)
                {
                    builder.Append(", ");
                }
                builder.Append(this.columns[i].K());
            }
            builder.Append(" FROM TABLE_EMPTY");
            fGc query = fGc.b(builder.ToString());
            query.Z().pk(new ColumnTypeBinder(this.columns));
            return new frz(this.rows, query.H(), connection);
        }

        public void AddRow(BvS row)
        {
            // Without a row store, one is created from the columns present at that moment, so
            // DefineColumns must run first for rows to get the full layout.
            if (this.rows == null)
            {
                this.InitializeRows();
            }
            this.rows.j(row);
        }

        private fEp<fhn> columns = new fEp<fhn>();
        private fMM rows = null;
    }
}
