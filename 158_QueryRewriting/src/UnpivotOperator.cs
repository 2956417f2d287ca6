/*
 * Implements an UNPIVOT group operator. The routine's arguments name two output columns and then
 * the source columns to turn into rows. ParseArguments splits them and records the longest source
 * column name. BuildUnpivotColumns derives the two output column descriptors from the first input
 * child, and it requires every other child to have the same type. CreateRowSource builds a row
 * reader over the source column names for each input row, and GetRowValue reads its values back as
 * IDataValue cells. AddIfNotPivot keeps operands that refer to the two output names out of the
 * base's list.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {
    internal sealed class UnpivotOperator : GroupOperatorBase {
        private ValueList<string> sourceColumns;
        private ValueList<string> outputNames;
        private int maxNameLength = 0;

        public UnpivotOperator(RoutineReference routine, IFieldSet input) : base(routine.v(), input) {
            this.ParseArguments(routine);
        }

        /// <summary>
        /// The first two argument names become the output names. Every later name is a source
        /// column. Example: arguments val, col, Q1, Q2, Quarter3 give outputs val and col, sources
        /// Q1, Q2 and Quarter3, and maxNameLength 8.
        /// </summary>
        private void ParseArguments(RoutineReference routine) {
            sourceColumns = new ValueList<string>();
            outputNames = new ValueList<string>();
            ListEnumerator<SchemaNode> enumerator = routine.GetArguments().N();
            try {
                while (enumerator.MoveNext()) {
                    SchemaNode argument = enumerator.Current;
                    if (outputNames.lK() < 2) {
                        outputNames.Add(((NamedReference)(object)argument).GetName());
                    } else {
                        string name = ((NamedReference)(object)argument).GetName();
                        if (name.Length > maxNameLength) {
                            maxNameLength = name.Length;
                        }
                        sourceColumns.Add(name);
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }

        public override void AddIfNotPivot(IFieldValue operand, IFieldValue replacement) {
            // A null replacement is always passed on. Otherwise it is dropped when its wf()
            // matches either output name.
            bool add = replacement == null || !IdentifierUtils.C(replacement.wf(), outputNames.RX(0)) && !IdentifierUtils.C(replacement.wf(), outputNames.RX(1));
            if (add) {
                base.AddIfNotPivot(operand, replacement);
            }
        }

        protected override void OnSetup(IExecutionContext context) {
        }

        /// <summary>
        /// Throws when there are no inputs. Returns null if no input has any children, because the
        /// descriptors are built from the first child found.
        /// </summary>
        protected override ErrorInfo[] BuildUnpivotColumns() {
            IFieldSet[] inputs = this.B();
            if (!(inputs != null && inputs.Length != 0)) {
                throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, "Unpivot columns should be specified."));
            }
            ErrorInfo[] columns = null;
            int columnType = int.MaxValue;
            foreach (IFieldSet input in inputs) {
                int position = 0;
                foreach (IFieldSet child in input.GetChildren()) {
                    // The first child fixes the type for every following child. Column 0 copies
                    // its metadata under the first output name, and column 1, under the second
                    // output name, takes maxNameLength as its scale.
                    ErrorInfo column = child.pa(child.GetLowerBound(), position);
                    if (columns == null) {
                        columnType = column.GetColumnSize();
                        columns = new ErrorInfo[2];
                        columns[0] = new ErrorInfo(this.In(), column.GetColumnName(), column.GetTableName(), this.wf(), this.wf(), outputNames.RX(0), outputNames.RX(0), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), column.IsExpression(), column.IsSigned(), column.IsNullable(), (string)null, (string)null, (IList<string>)null);
                        columns[1] = new ErrorInfo(this.In(), "", "", this.wf(), this.wf(), outputNames.RX(1), outputNames.RX(1), 16, 0, maxNameLength, 0, 0, false, false, false, true, true, false, false, (string)null, (string)null, (IList<string>)null);
                    } else if (column.GetColumnSize() != columnType) {
                        throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, "Incomparable type of unpivot columns."));
                    }
                    position++;
                }
            }
            return columns;
        }

        /// <summary>
        /// Each input row gets a reader built over the source column names and the values this.q
        /// takes from that row.
        /// </summary>
        protected override DataReaderWrapper CreateRowSource(IRowList2 row) {
            DataReaderWrapper result = new sgf(sourceColumns, this.q(row), this.C());
            return result;
        }

        protected override IDataValue GetRowValue(DataReaderWrapper reader, int index) {
            IDataValue result = (IDataValue)reader.GetColumnValue(index);
            return result;
        }
    }
}
