/*
 * Stages index rows in pendingRows instead of writing them straight to the table. Each AddIndexRow
 * reruns NormalizeRows over all staged rows. SortRows orders them by the value at position 3, and
 * FlushRows copies them into the table through AddRow, so sorting must come before flushing to
 * affect the output order.
 */
namespace eo160p
{
    using System;
    using System.Runtime.CompilerServices;

    internal sealed class StatisticsMetadata : MetadataTable
    {
        private fEp<BvS> pendingRows = new fEp<BvS>();

        /// <summary>
        /// A null row sorts first. Between rows, a null Q(3) sorts before any value, and two values
        /// compare by integer difference, so 2 against 5 gives -3.
        /// </summary>
        private static int CompareRows(BvS left, BvS right)
        {
            if ((left == null) && (right == null))
            {
                return 0;
            }
            if (left == null)
            {
                return -1;
            }
            if (right == null)
            {
                return 1;
            }
            object leftValue = left.Q(3);
            object rightValue = right.Q(3);
            if ((leftValue != null) && (rightValue != null))
            {
                return ((int)leftValue - (int)rightValue);
            }
            if (leftValue != null)
            {
                return 1;
            }
            if (rightValue != null)
            {
                return -1;
            }
            return 0;
        }

        public override void DefineColumns()
        {
            this.AddColumn(1, "TABLE_CAT", Bqq.N, "TABLE_CAT");
            this.AddColumn(2, "TABLE_SCHEM", Bqq.N, "TABLE_SCHEM");
            this.AddColumn(3, "TABLE_NAME", Bqq.N, "TABLE_NAME");
            this.AddColumn(4, "NON_UNIQUE", Bqq.e, "NON_UNIQUE");
            this.AddColumn(5, "INDEX_QUALIFIER", Bqq.N, "");
            this.AddColumn(6, "INDEX_NAME", Bqq.N, "INDEX_NAME");
            this.AddColumn(7, "TYPE", Bqq.e, "TYPE");
            this.AddColumn(8, "ORDINAL_POSITION", Bqq.e, "ORDINAL_POSITION");
            this.AddColumn(9, "COLUMN_NAME", Bqq.N, "COLUMN_NAME");
            this.AddColumn(10, "ASC_OR_DESC", Bqq.N, "");
            this.AddColumn(11, "CARDINALITY", Bqq.D, "CARDINALITY");
            this.AddColumn(12, "PAGES", Bqq.D, "PAGES");
            this.AddColumn(13, "FILTER_CONDITION", Bqq.N, "FILTER_CONDITION");
            this.InitializeRows();
        }

        /// <summary>
        /// pendingRows is not cleared here, so flushing twice appends every staged row again.
        /// </summary>
        public void FlushRows()
        {
            using (BvL<BvS> enumerator = this.pendingRows.w())
            {
                while (enumerator.MoveNext())
                {
                    this.AddRow(enumerator.Current);
                }
            }
        }

        public void SortRows()
        {
            // Sorts the staged list in place using CompareRows.
            this.pendingRows.X(new Comparison<BvS>(StatisticsMetadata.CompareRows));
        }

        public void AddIndexRow(BvS row)
        {
            this.pendingRows.Add(row);
            // Normalizing after each add means earlier rows are checked again every time; while
            // only one row is staged, nothing changes.
            this.NormalizeRows();
        }

        [SpecialName]
        public override string GetName()
        {
            return "Statistics";
        }

        private void NormalizeRows()
        {
            // The count stops at two, because the loop only needs to know whether more than one
            // row is staged.
            int count = 0;
            bool multipleRows = false;
            using (BvL<BvS> enumerator = this.pendingRows.w())
            {
                while (enumerator.MoveNext())
                {
                    BvS row = enumerator.Current;
                    count++;
                    if (count > 1)
                    {
                        multipleRows = true;
                        break;
                    }
                }
            }
            if (multipleRows)
            {
                using (BvL<BvS> enumerator = this.pendingRows.w())
                {
                    while (enumerator.MoveNext())
                    {
                        BvS row = enumerator.Current;
                        // This cast requires position 3 to hold an int or null on every pending row.
                        if ((row.Q(3) != null) && ((int)row.Q(3) == 0))
                        {
                            // With two or more staged rows, each row whose Q(3) is 0 is given null
                            // for positions 3 and 5 and 0 for position 6 through A.
                            row.A(null, 3);
                            row.A(null, 5);
                            row.A(0, 6);
                        }
                    }
                }
            }
        }
    }
}
