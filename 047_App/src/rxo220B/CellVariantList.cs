/*
 * Sheet table that shows callers plain values instead of fGw wrappers. GetCell and Next replace an
 * fGw cell with its t member, and GetCellText turns one into text through A. Cells of any other
 * type pass through unchanged, so the table can hold wrapped and plain values side by side.
 */
using rxo220B;

namespace rxo220B
{
	/// <summary>
	/// Sheet table whose cells may hold variant values.
	/// </summary>
    internal class CellVariantList : ExcelSheetTable
    {
        /// <param name="row"></param>
        /// <param name="col"></param>
        public override object GetCell(int row, int col)
        {
            // The base lookup gives null for a missing row or column, and null fails the is-test,
            // so it is returned as is.
            object cell = base.GetCell(row, col);

            object retVal;

            if (cell is fGw)
            {
                retVal = ((fGw) cell).t;
            }
            else
            {
                retVal = cell;
            }

            return retVal;
        }

        /// <param name="rowIndex"></param>
        /// <param name="colIndex"></param>
        /// <param name="retValue"></param>
        public override bool Next(int[] rowIndex, int[] colIndex, object[] retValue)
        {
            // The base call fills the slot and advances the cursor first, so unwrapping afterwards
            // leaves the enumeration position alone.
            bool retVal = base.Next(rowIndex, colIndex, retValue);

            if (retValue != null)
            {
                for (int i = 0; i < retValue.Length; i++)
                {
                    // Only slot 0 is tested and replaced, matching the single slot the base
                    // enumerator writes.
                    if (retValue[0] is fGw)
                    {
                        retValue[0] = ((fGw)retValue[0]).t;
                    }
                }
            }
            return retVal;
        }

        /// <param name="row"></param>
        /// <param name="col"></param>
        public string GetCellText(int row, int col)
        {
            object cell = base.GetCell(row, col);

            string retVal;

            if (cell is fGw)
            {
                retVal = ((fGw)cell).A();
            }
            else
            {
                // Non-fGw cells are cast directly: a missing cell gives null, while a non-string
                // value throws InvalidCastException.
                retVal = (string)cell;
            }

            return retVal;
        }
    }
}
