/*
 * Presents a version query's result as an lO with its own column list. Each column the wrapped
 * object reports is rebuilt against the table of the first original column, or cloned from an
 * original column of the same name, and one extra column is appended after them. Moving through
 * rows and closing go to the wrapped object. Values fetched through DN and sg pass through
 * ConvertData, and sg also routes the "_cdatasync_active" column through ConverDeleteColumn. The
 * column array is built once in the constructor and then indexed by ordinal.
 */
using rxo220u;

namespace rxo220u
{
    /// <summary>
    /// Wraps the reader of a flashback version query and appends the "_cdatasync_end" column.
    /// </summary>
    internal sealed class QY : lO
    {
        private lO mDataReader;
        /// <summary>
        /// One entry per wrapped column plus the appended one, so a wrapped object with 4 columns
        /// gives 5 entries, the last at index 4.
        /// </summary>
        private JGY[] mColumns;
        private Gc mConversion;

        public QY(lO dataReader, JOl[] originalColumns)
        {
            mDataReader = dataReader;
            mConversion = Gc.F.E();
            JOl[] oriColumns = mDataReader.DP();

            mColumns = new JGY[oriColumns.Length + 1];

            for (int i = 0; i < oriColumns.Length; i++)
            {
                // Each column first becomes a rebuilt copy that takes catalog, schema, table and
                // vtable from originalColumns[0]. This is what query-only columns such as the
                // version and flag columns keep, since they have no counterpart among the original
                // columns.
                mColumns[i] = ModifyColumn(oriColumns[i], originalColumns[0].q(), originalColumns[0].m(), originalColumns[0].Y(), originalColumns[0].rt());

                for (int j = 0; j < originalColumns.Length; j++)
                {
                    // A name that pO.QN matches with an original column replaces the rebuilt copy
                    // with a clone of that original, so type and table data come from the table
                    // definition. The break makes the first match win.
                    if (pO.QN(mColumns[i].T(), originalColumns[j].T()))
                    {
                        mColumns[i] = CloneColumn(originalColumns[j]);
                        break;
                    }
                }
            }

            // The appended column sits at index oriColumns.Length, right after the last wrapped
            // column, with fixed type and size arguments.
            mColumns[oriColumns.Length] = new JGY(
                oriColumns.Length, originalColumns[0].q(), originalColumns[0].m(), originalColumns[0].Y(), originalColumns[0].rt(),
                QY.EndColumn,
                QY.EndColumn,
                6, 0,
                2,
                0,
                0,
                false, false, false, true, false, false, false, null, null, null);
        }

        public bool Dc()
        {
            bool res = false;
            return res;
        }

        public bool DB()
        {
            bool res = mDataReader.DB();
            return res;
        }

        public bool Da(int iOrdinal)
        {
            bool res = false;
            return res;
        }

        public void Dt()
        {
            if (mDataReader != null)
            {
                mDataReader.Dt();
            }
        }

        public JOl[] DP()
        {
            JOl[] columns = mColumns;
            return columns;
        }

        public object DN(int iOrdinal)
        {
            // The conversion code is the column's own C() from mColumns, so a cloned original
            // column converts by its table type.
            object value = ConvertData(mDataReader.DN(iOrdinal), mColumns[iOrdinal].C());
            return value;
        }

        public object sg(int iOrdinal, int dataType)
        {
            // Here the caller's dataType drives the conversion, and the result then goes through
            // ConverDeleteColumn; DN skips that second step.
            object value = ConvertData(mDataReader.sg(iOrdinal, dataType), dataType);
            object value2 = ConverDeleteColumn(value, iOrdinal);
            return value2;
        }

        public int DQ()
        {
            int res = 0;
            return res;
        }

        public int Dg()
        {
            int res = 0;
            return res;
        }

        public void De(GA evt)
        {

        }

        /// <summary>
        /// Null stays null. Code 16 passes the raw value to pX. The other listed codes turn the
        /// value into text and pass it to mConversion.C with the same code and 0. Any unlisted code
        /// returns the value unchanged.
        /// </summary>
        private object ConvertData(object value, int dataType)
        {
            object data = null;
            if (value != null)
            {
                switch (dataType)
                {
                    case 16:
                        data = mConversion.pX(value);
                        break;

                    case 11:
                        data = mConversion.C(value.ToString(), 11, 0);
                        break;

                    case 12:
                        data = mConversion.C(value.ToString(), 12, 0);
                        break;

                    case 3:
                        data = mConversion.C(value.ToString(), 3, 0);
                        break;

                    case 1:
                        data = mConversion.C(value.ToString(), 1, 0);
                        break;

                    case 5:
                        data = mConversion.C(value.ToString(), 5, 0);
                        break;

                    case 7:
                        data = mConversion.C(value.ToString(), 7, 0);
                        break;

                    case 8:
                        data = mConversion.C(value.ToString(), 8, 0);
                        break;

                    case 15:
                        data = mConversion.C(value.ToString(), 15, 0);
                        break;

                    case 10:
                        data = mConversion.C(value.ToString(), 10, 0);
                        break;

                    case 17:
                        data = mConversion.C(value.ToString(), 17, 0);
                        break;

                    case 6:
                        data = mConversion.C(value.ToString(), 6, 0);
                        break;

                    case 2:
                        data = mConversion.C(value.ToString(), 2, 0);
                        break;

                    default:
                        data = value;
                        break;
                }
            }

            return data;
        }

        private JGY ModifyColumn(JOl col, string catalog, string schema, string table, string vtable)
        {
            bool size_and_column = true;

            // The fallback applies only when C() is 7 and E() is zero or negative. Then both size
            // slots get _dft_ColumnSize and the language slot gets _dft_LangID, so C()==7 with
            // E()==0 yields 38, 38 and 0.
            if (col.C() == 7 && col.E() <= 0)
            {
                size_and_column = false;
            }

            JGY newColumn;
            // The "_cdatasync_deleted" column gets the fixed codes 3 and 3 in place of its own C()
            // and A().
            if (pO.QN(col.T(), QY.DeletedColumn))
            {
                newColumn = new JGY(
                col.R(),
                catalog,
                schema,
                table,
                vtable,
                col.T(),
                col.T(),
                3,
                3,
                size_and_column ? col.U() : QY._dft_ColumnSize,
                size_and_column ? col.E() : QY._dft_ColumnSize,
                size_and_column ? col.l() : QY._dft_LangID,
                false, false, false, true, false, false, false,
                col.qC(), col.qA(), JOG.j(col)
                );
            }
            else
            {
                newColumn = new JGY(
                col.R(),
                catalog,
                schema,
                table,
                vtable,
                col.T(),
                col.T(),
                col.C(),
                col.A(),
                size_and_column ? col.U() : QY._dft_ColumnSize,
                size_and_column ? col.E() : QY._dft_ColumnSize,
                size_and_column ? col.l() : QY._dft_LangID,
                false, false, false, true, false, false, false,
                col.qC(), col.qA(), JOG.j(col)
                );
            }

            return newColumn;
        }

        private JGY CloneColumn(JOl col)
        {
            bool size_and_column = true;

            if (col.C() == 7 && col.E() <= 0)
            {
                size_and_column = false;
            }

            // Unlike ModifyColumn, the clone keeps its own catalog, schema and table, passing Y()
            // for both table and vtable, with the same code-7 size fallback.
            JGY newColumn = new JGY(
            col.R(),
            col.q(),
            col.m(),
            col.Y(),
            col.Y(),
            col.T(),
            col.T(),
            col.C(),
            col.A(),
            size_and_column ? col.U() : QY._dft_ColumnSize,
            size_and_column ? col.E() : QY._dft_ColumnSize,
            size_and_column ? col.l() : QY._dft_LangID,
            false, false, false, true, false, false, false,
            col.qC(), col.qA(), JOG.j(col)
            );
            return newColumn;
        }

        private object ConverDeleteColumn(object value, int iOrdinal)
        {
            object data = value;
            // Only the "_cdatasync_active" column is rewritten, into the bool pO.QN returns for
            // the value's text against "0". A query emitting 0 or 1 in that column therefore
            // reaches the caller as a bool; other columns pass through unchanged.
            if (pO.QN(QY.ActiveColumn, mColumns[iOrdinal].T()))
            {
                data = (pO.QN(value.ToString(), "0"));
            }

            return data;
        }

        private const string DeletedColumn = "_cdatasync_deleted";
        private const string ActiveColumn = "_cdatasync_active";
        private const string EndColumn = "_cdatasync_end";
        private static int _dft_ColumnSize = 38;
        private static int _dft_LangID = 0;
    }

}
