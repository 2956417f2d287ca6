/*
 * Reads one cell for row index y of a row-oriented result: the value at pos comes from the first
 * __isset flag that is set, string values may pass through p.df, and the value then goes to the
 * base D with a type code.
 */
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security;
using System.Web;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
namespace App.Events
{
    internal class RowColumnReader : ColumnReaderBase
    {
        public RowColumnReader(SqlParser session, TTableSchema result, TOperationHandle stmtHandle, HiveConnectionBase client, int b_rows, int maxResultSize, IdentifierMap mgr, DataConnection logger)
            : base(session, result, stmtHandle, client, b_rows, maxResultSize, mgr, logger)
        {
        }

        public override object GetColumnValue(int pos, int dataType)
        {
            object result;
            TRow row = Y.Q()[this.y];
            TColumnValue column = row.H()[pos];
            object obj;
            // Flags are tested in the order string, i16, i32, i64, bool, byte, double, so only the
            // first one that is set is read.
            if (column.__isset.stringVal)
            {
                result = column.n().eq();
                bool flag = dataType == 16;
                if (flag)
                {
                    bool flag2 = H[pos].T() == dataType;
                    if (flag2)
                    {
                        obj = result;
                        return obj;
                    }

                    result = p.df((string)result, H[pos].T(), H[pos].J());
                }
                else
                {

                    // For any requested code other than 16, strings whose column code is 6, 5 or
                    // 17 stay raw, and every other code goes through p.df.
                    if (!(H[pos].T() == 6 || H[pos].T() == 5 || H[pos].T() == 17))
                        result = p.df((string)result, H[pos].T(), H[pos].J());
                }

                // When -99 is requested, codes 6, 5 and 17 go to D with the column's own code
                // instead of K(dataType, pos).
                if (dataType == -99 && (H[pos].T() == 6 || H[pos].T() == 5 || H[pos].T() == 17))
                {
                    return base.D(result, H[pos].T(), H[pos].J());
                }
            }
            else if (column.__isset.i16Val)
            {
                result = column.D().m();
            }
            else if (column.__isset.i32Val)
            {
                result = column.m().eq();
            }
            else if (column.__isset.i64Val)
            {
                result = column.i().y();
            }
            else if (column.__isset.boolVal)
            {
                result = column.y().y();
            }
            else if (column.__isset.byteVal)
            {
                result = column.x().H();
            }
            else
            {
                // Reaching here with doubleVal unset means no flag was set, so the cell is
                // rejected with the column's code in the message.
                if (!column.__isset.doubleVal)
                {
                    throw new HiveException("ResultSet", "It doesn't support the data type [" + H[pos].T() + "].");
                }

                result = column.E().w();
            }

            obj = base.D(result, this.K(dataType, pos), H[pos].J());
            return obj;
        }
    }
}
