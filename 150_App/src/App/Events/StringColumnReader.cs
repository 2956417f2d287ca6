/*
 * Reads one cell of a column-oriented result: pos selects a TColumn from Y.w(), and the current
 * row index y selects the element inside the typed array of whichever __isset flag is set. Every
 * branch first returns null when ColumnReaderBase.l(y, ...) is true for that column's accompanying
 * member. When the column code H[pos].T() already equals the requested dataType, the element is
 * returned as it is. Otherwise it is passed to D with K(dataType, pos), and string values may be
 * converted through p.df first.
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
    internal class StringColumnReader : ColumnReaderBase
    {
        public StringColumnReader(SqlParser session, TTableSchema result, TOperationHandle stmtHandle, HiveConnectionBase client, int b_rows, int maxResultSize, IdentifierMap mgr, DataConnection logger)
            : base(session, result, stmtHandle, client, b_rows, maxResultSize, mgr, logger)
        {
        }

        public override object GetColumnValue(int pos, int dataType)
        {
            TColumn column = Y.w()[pos];
            object obj;
            if (column.__isset.stringVal)
            {
                // The null test comes before any conversion, so a cell for which l is true never
                // reaches p.df or D.
                if (ColumnReaderBase.l(this.y, column.eO().i()))
                {
                    return null;
                }
                else if (dataType == 16)
                {
                    // With dataType 16, a column whose code is also 16 returns the raw string, and
                    // any other code is converted by p.df first.
                    if (this.H[pos].T() == dataType)
                        return column.eO().T()[this.y];
                    else
                        obj = p.df(column.eO().T()[this.y], this.H[pos].T(), this.H[pos].J());
                }
                else
                {
                    // For other requested codes, codes 6, 5 and 17 keep the raw string and all
                    // others go through p.df. Either result then reaches D unless the -99 case
                    // below returns earlier.
                    if (this.H[pos].T() == 6 || this.H[pos].T() == 5 || this.H[pos].T() == 17)
                        obj = column.eO().T()[this.y];
                    else
                        obj = p.df(column.eO().T()[this.y], this.H[pos].T(), this.H[pos].J());
                }
                // A -99 request on codes 6, 5 or 17 returns D with the column's own code rather
                // than K(dataType, pos).
                if (dataType == -99)
                {
                    if (this.H[pos].T() == 6 || this.H[pos].T() == 5 || this.H[pos].T() == 17)
                    {
                        return D(obj, this.H[pos].T(), this.H[pos].J());
                    }
                }
            }
            else if (column.__isset.binaryVal)
            {
                if (ColumnReaderBase.l(this.y, column.eh().T()))
                {
                    return null;
                }
                else if (H[pos].T() == dataType)
                    return column.eh().J()[this.y];
                else
                    obj = column.eh().J()[this.y];
            }
            else if (column.__isset.boolVal)
            {
                if (ColumnReaderBase.l(this.y, column.eq().H()))
                {
                    return null;
                }
                else if (H[pos].T() == dataType)
                    return column.eq().y()[this.y];
                else
                    obj = column.eq().y()[this.y];
            }
            else if (column.__isset.byteVal)
            {
                if (ColumnReaderBase.l(this.y, column.ec().b()))
                {
                    return null;
                }
                else if (H[pos].T() == dataType)
                    return column.ec().D()[this.y];
                else
                    obj = column.ec().D()[this.y];
            }
            else if (column.__isset.doubleVal)
            {
                // Unlike the other typed branches, the double shortcut also requires the column
                // code to be 8. A double column with any other code still goes through D, even
                // when that code equals dataType.
                if (ColumnReaderBase.l(this.y, column.eI().o()))
                {
                    return null;
                }
                else if (H[pos].T() == 8 && H[pos].T() == dataType)
                    return column.eI().i()[this.y];
                else
                    obj = column.eI().i()[this.y];
            }
            else if (column.__isset.i16Val)
            {
                if (ColumnReaderBase.l(this.y, column.ep().H()))
                {
                    return null;
                }
                else if (H[pos].T() == dataType)
                    return column.ep().Q()[this.y];
                else
                    obj = column.ep().Q()[this.y];
            }
            else if (column.__isset.i32Val)
            {
                if (ColumnReaderBase.l(this.y, column.eN().b()))
                {
                    return null;
                }
                else if (H[pos].T() == dataType)
                    return column.eN().F()[this.y];
                else
                    obj = column.eN().F()[this.y];
            }
            else if (column.__isset.i64Val)
            {
                if (ColumnReaderBase.l(this.y, column.eR().o()))
                {
                    return null;
                }
                else if (H[pos].T() == dataType)
                    return column.eR().i()[this.y];
                else
                    obj = column.eR().i()[this.y];
            }
            else
                throw new HiveException("ResultSet", "It doesn't support the data type [" + this.H[pos].T() + "].");
            // Every branch that has not returned ends here, where the value is converted with the
            // code chosen by K(dataType, pos).
            obj = D(obj, this.K(dataType, pos), H[pos].J());
            return obj;
        }
    }
}
