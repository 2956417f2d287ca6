/*
 * Wraps a row reader so that each value it hands out is checked against column metadata rebuilt
 * from a table's column list. The constructor builds one JGY per inner reader column. Each entry
 * starts from the reader's own column description and is swapped for a copy of the first table
 * column whose name matches under pO.QN. Moving between rows and closing pass straight to the
 * inner reader. DN and sg read the inner value and run it through ConvertValue, using a type code
 * from the rebuilt metadata or from the caller.
 */
namespace rxo220u
{
    sealed class lG:lO
    {
        /// <summary>
        /// Replaces a column's U() and E() values when its type code is 7 and its E() is zero or
        /// less; see CopyColumn and CreateColumn.
        /// </summary>
        private static int DefaultPrecision = 38;
        private static int DefaultScale = 0;
        /// <summary>
        /// Source of rows and raw values; Dt closes it, and DB advances it row by row.
        /// </summary>
        private lO inner;
        /// <summary>
        /// Built once in the constructor, with one entry per inner reader column at the same index;
        /// DP returns this array itself.
        /// </summary>
        private JGY[] columns;
        private Gc converter;
        /// <summary>
        /// tableColumns needs at least one entry whenever the reader has columns, because entry 0
        /// supplies the catalog, schema, table and alias for every fallback column; an empty array
        /// then fails with IndexOutOfRangeException.
        /// </summary>
        public lG(lO reader, JOl[] tableColumns)
        {
            this.inner = reader;
            this.converter = Gc.F.E();
            JOl[] readerColumns = this.inner.DP();
            this.columns = new JGY[readerColumns.Length];
            int index = 0;
            while (index < readerColumns.Length)
            {
                this.columns[index] = this.CreateColumn(readerColumns[index], tableColumns[0].q(), tableColumns[0].m(), tableColumns[0].Y(), tableColumns[0].rt());
                // The first matching table column wins and the loop stops there; an unmatched
                // column keeps what CreateColumn built. E.g. reader columns ID and
                // _cdatasync_deleted against table columns ID and NAME: ID becomes a copy of the
                // table's ID, while _cdatasync_deleted keeps type codes 3 and 3.
                for (int match = 0; match < tableColumns.Length; match++)
                {
                    if (pO.QN(this.columns[index].T(), tableColumns[match].T()))
                    {
                        this.columns[index] = this.CopyColumn(tableColumns[match]);
                        break;
                    }
                }
                index++;
            }
        }
        /// <summary>
        /// Dc and Da always return false, DQ and Dg always return 0, and De ignores its argument.
        /// </summary>
        public bool Dc()
        {
            bool result = false;
            return result;
        }
        public bool DB()
        {
            bool result = this.inner.DB();
            return result;
        }
        public bool Da(int index)
        {
            bool result = false;
            return result;
        }
        public void Dt()
        {
            if (this.inner != null)
            {
                this.inner.Dt();
            }
        }
        public JOl[] DP()
        {
            JOl[] result = this.columns;
            return result;
        }
        /// <summary>
        /// Converts with the rebuilt column's code, so a column copied from the table list is
        /// converted to the table's type rather than the reader's.
        /// </summary>
        public object DN(int index)
        {
            object result = this.ConvertValue(this.inner.DN(index), this.columns[index].C());
            return result;
        }
        /// <summary>
        /// Reads the raw value through inner.DN, not inner.sg, and converts it with the caller's
        /// code instead of the column's.
        /// </summary>
        public object sg(int index, int type)
        {
            object result = this.ConvertValue(this.inner.DN(index), type);
            return result;
        }
        public int DQ()
        {
            int result = 0;
            return result;
        }
        public int Dg()
        {
            int result = 0;
            return result;
        }
        public void De(GA value)
        {
        }
        /// <summary>
        /// Null stays null for every code. Code 16 goes to converter.pX with the value unchanged.
        /// The twelve codes listed below go to converter.C with the value's ToString text, that
        /// code and 0. Any other code, e.g. 4, returns the inner object untouched.
        /// </summary>
        private object ConvertValue(object value, int type)
        {
            object result;
            if (value == null)
            {
                result = null;
            }
            else
            {
                switch (type)
                {
                    case 16:
                        {
                            result = this.converter.pX(value);
                            break;
                        }
                    case 11:
                        {
                            result = this.converter.C(value.ToString(), 11, 0);
                            break;
                        }
                    case 12:
                        {
                            result = this.converter.C(value.ToString(), 12, 0);
                            break;
                        }
                    case 3:
                        {
                            result = this.converter.C(value.ToString(), 3, 0);
                            break;
                        }
                    case 1:
                        {
                            result = this.converter.C(value.ToString(), 1, 0);
                            break;
                        }
                    case 5:
                        {
                            result = this.converter.C(value.ToString(), 5, 0);
                            break;
                        }
                    case 7:
                        {
                            result = this.converter.C(value.ToString(), 7, 0);
                            break;
                        }
                    case 8:
                        {
                            result = this.converter.C(value.ToString(), 8, 0);
                            break;
                        }
                    case 15:
                        {
                            result = this.converter.C(value.ToString(), 15, 0);
                            break;
                        }
                    case 10:
                        {
                            result = this.converter.C(value.ToString(), 10, 0);
                            break;
                        }
                    case 17:
                        {
                            result = this.converter.C(value.ToString(), 17, 0);
                            break;
                        }
                    case 6:
                        {
                            result = this.converter.C(value.ToString(), 6, 0);
                            break;
                        }
                    case 2:
                        {
                            result = this.converter.C(value.ToString(), 2, 0);
                            break;
                        }
                    default:
                        {
                            result = value;
                            break;
                        }
                }
            }
            return result;
        }
        private JGY CopyColumn(JOl column)
        {
            bool useOwn = true;
            // With code 7 and E() of 0 or less, the U() and E() slots both get DefaultPrecision
            // (38) and the l() slot gets DefaultScale (0); every other column keeps its own three
            // values.
            if (column.C() == 7 && column.E() <= 0)
            {
                useOwn = false;
            }
            // Column identity and type codes come from the table column, and its Y() value fills
            // both slots after m(); the flag arguments are the same fixed set CreateColumn uses.
            JGY result = new JGY(column.R(), column.q(), column.m(), column.Y(), column.Y(), column.T(), column.T(), column.C(), column.A(), (useOwn) ? column.U() : lG.DefaultPrecision, (useOwn) ? column.E() : lG.DefaultPrecision, (useOwn) ? column.l() : lG.DefaultScale, false, false, false, true, false, false, false, column.qC(), column.qA(), JOG.j(column));
            return result;
        }
        private JGY CreateColumn(JOl column, string catalog, string schema, string table, string alias)
        {
            bool useOwn = true;
            if (column.C() == 7 && column.E() <= 0)
            {
                useOwn = false;
            }
            JGY result;
            // A column matching "_cdatasync_deleted" under pO.QN gets type codes 3 and 3 in place
            // of its own C() and A(); every other column keeps its own.
            if (pO.QN(column.T(), "_cdatasync_deleted"))
            {
                result = new JGY(column.R(), catalog, schema, table, alias, column.T(), column.T(), 3, 3, (useOwn) ? column.U() : lG.DefaultPrecision, (useOwn) ? column.E() : lG.DefaultPrecision, (useOwn) ? column.l() : lG.DefaultScale, false, false, false, true, false, false, false, column.qC(), column.qA(), JOG.j(column));
            }
            else
            {
                result = new JGY(column.R(), catalog, schema, table, alias, column.T(), column.T(), column.C(), column.A(), (useOwn) ? column.U() : lG.DefaultPrecision, (useOwn) ? column.E() : lG.DefaultPrecision, (useOwn) ? column.l() : lG.DefaultScale, false, false, false, true, false, false, false, column.qC(), column.qA(), JOG.j(column));
            }
            return result;
        }
    }
}
