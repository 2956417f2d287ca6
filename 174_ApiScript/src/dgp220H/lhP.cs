using System;
using System.Linq;

namespace dgp220H
{
    /// <summary>
    /// Defines the <see cref="vh"/> that reads the rows of a <see cref="lhK"/>.
    /// </summary>
    internal sealed class lhP : vh
    {
        /// <summary>
        /// The storage with the protocol layer read.
        /// </summary>
        private readonly lhK filtered;

        public static readonly string t = "index";
        public static readonly string P = "code";
        public static readonly string s = "errmsg";
        private int size = 0;
        private int currentIndex = -1;
        private bool closeColumn = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="lhP"/> class.
        /// </summary>
        /// <param name="c">The storage with read by the protocol layer.</param>
        public lhP(lhK c) : this(c, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="lhP"/> class.
        /// </summary>
        /// <param name="c">The storage with read by the protocol layer.</param>
        /// <param name="d">If it is 'true', the number of rows is reported as unknown.</param>
        public lhP(lhK c, bool d)
        {
            filtered = c;
            // The row count is taken once here; rows added later are still read but not counted.
            size = c.V.bc();
            closeColumn = d;
        }

        /// <summary>
        /// Returns whether reading is done or not.
        /// </summary>
        public bool sc()
        {
            bool isFinished = false;
            return isFinished;
        }

        /// <summary>
        /// Returns whether the adapter layer calls the next data reading.
        /// </summary>
        public bool sH()
        {
            // This advances the cursor when it returns true, so it must be called once before each
            // row.
            bool hasNext = currentIndex + 1 < filtered.V.bc();
            if (hasNext)
            {
                ++currentIndex;
            }
            return hasNext;
        }

        /// <summary>
        /// Returns whether the value at the column location is null.
        /// </summary>
        public bool ss(int b)
        {
            bool hasNull = false;
            return hasNull;
        }

        /// <summary>
        /// Prepares to read the next row.
        /// </summary>
        public void sr()
        {
        }

        /// <summary>
        /// Gets and returns the metadata value of the result set.
        /// </summary>
        public XFN[] st()
        {
            XFN[] columns = filtered.E;
            return columns;
        }

        /// <summary>
        /// Gets and returns the column value of the current row.
        /// </summary>
        public object sO(int idx)
        {
            XFN column = filtered.E[idx];
            object value = uV(idx, column.S());
            return value;
        }

        /// <summary>
        /// Gets and returns the column value of the current row.
        /// </summary>
        public object uV(int ordinal, int subType)
        {
            // This is only valid after sH() has returned true; before that currentIndex is -1.
            aFr currentRow = filtered.V.Ay(currentIndex);
            XFN column = filtered.E[ordinal];
            string colName = yh.wb(column.X());

            // The value is the object formatted from any type of instance to a string.
            string value = currentRow.xk(colName);
            // Convert the type of the value from VARCHAR to real type.
            object returnValue = Fc.b.w(value, subType, 255);
            return returnValue;
        }

        /// <summary>
        /// Gets and returns the number of columns inside the result set.
        /// </summary>
        public int sV()
        {
            int length = filtered.E.Length;
            return length;
        }

        /// <summary>
        /// Gets and returns the number of rows inside the result set.
        /// </summary>
        public int sl()
        {
            int numberOfRows = -1;
            // When the flag is set the row count is reported as unknown (-1); otherwise the count
            // taken at construction is returned.
            if (closeColumn)
            {
                numberOfRows = -1;
            }
            else
            {
                numberOfRows = size;
            }
            return numberOfRows;
        }

        /// <summary>
        ///   Registers the row handler.
        /// </summary>
        /// <param name="h">A row handler</param>
        public void sE(FZ h)
        {
        }
    }
}
