/*
 * Holds a result set in memory. The columns are fixed at construction, rows are appended with g,
 * and a cursor selects the row that iJ, LV and iX read. The cursor starts before the first row, so
 * iG must succeed before any read. @is drops all rows and puts the cursor back there while keeping
 * the columns.
 */
using System;
namespace eo160m {
  class CIn : Fr
    {
        private CAI[] FCols;

        public CIn(CAI[] cols)
        {
            FCols = cols;
        }

        public CAI[] @if ()
        {
            CAI[] rv = FCols;    
            return rv;
        }


        private CGr<EyW> FData = new CGr<EyW>();
        public void g (EyW val)
        {
            FData.Add (val);
        }


        /// <summary>
        /// -1 means before the first row; id never moves the cursor below 0.
        /// </summary>
        private int FCurRow = -1;
        /// <summary>
        /// Returns false at row 0 or before the first row, and the cursor stays there.
        /// </summary>
        public bool id ()
        {
            bool rv;
            if (FCurRow <= 0)
            {
                rv = false;
            }
            else
            {
                FCurRow--;
                rv = true;
            }
            return rv;
        }


        public bool iG()
        {
            bool rv;
            if (FCurRow == FData.O() - 1)
            {
                rv = false;
            }
            else
            {
                FCurRow++;
                rv = true;
            }
            return rv;
        }


        /// <summary>
        /// True only for indexes below the cursor: at cursor 2, indexes 0 and 1 pass and 2 fails,
        /// and at -1 or 0 nothing passes.
        /// </summary>
        public bool iV(int i)
        {
            bool rv = (i >= 0 && i < FCurRow);
            return rv;
        }

        /// <summary>
        /// Empties the data content of this, but retains the same
        /// columns.
        /// </summary>
        public void @is ()
        {
            FCurRow = -1;
            FData = new CGr<EyW>();
        }


        public object iJ(int col)
        {
            object rv = FData.EB(FCurRow).j(col);
            return rv;
        }


        private CyU FConv = CyU.k;
        
        /// <summary>
        /// A special getColumnValue - returns the value of column
        /// <code>col</code> of current row, converted to column type
        /// <code>sqlType</code>.
        /// </summary>
 
        public object LV(int colIdx, int sqlDataType) 
        {
            object val = FData.EB(FCurRow).j(colIdx);
            object rv;
            // Null comes back as is. A value is converted only when sqlDataType differs from the
            // column's O(); the shared converter then receives the value's Convert.ToString form
            // and the column's R().
            if (val == null)
            {
                rv = val;
            }
            else 
            {
                if (sqlDataType != FCols[colIdx].O()) 
                {
                    int indexIntoColTypes = FCols[colIdx].R();
                    rv = FConv.t(System.Convert.ToString(val), sqlDataType, indexIntoColTypes);
                }
                else 
                {
                    rv = val;
                }
            }
            return rv;
        }


        public int iX()
        {
            int rv = FData.EB(FCurRow).m();
            return rv;
        }

        /// <summary>
        /// Returns -1 regardless of state.
        /// </summary>
        public int iw()
        {
            int rv = -1;
            return rv;
        }

        /// <summary>
        /// The argument is ignored.
        /// </summary>
        public void iz(CyG val)
        {
        }
    }
}
