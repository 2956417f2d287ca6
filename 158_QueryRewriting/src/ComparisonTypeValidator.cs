/*
 * Rejects comparisons that set a numeric value against a date column or a date value against a
 * numeric column. As the tree is walked, each comparison that is not a JoinSource gets a type code
 * for its column side from the table mappings and the current node, then the literal on the other
 * side is checked, descending into array operands. Any lookup failure yields UnknownType, and the
 * comparison is then left alone.
 */
using System;

#pragma warning disable CS1591

namespace QueryRewriting {
    internal class ComparisonTypeValidator : BaseRewriter {
        /// <summary>
        /// Sentinel type code meaning the column type could not be found; it skips the check.
        /// </summary>
        private const int UnknownType = -99;

        private readonly LookupTable<string, ColumnMapping> tableColumns;

        public ComparisonTypeValidator(LookupTable<string, ColumnMapping> tableColumns) {
            this.tableColumns = tableColumns;
        }

        protected override TableRef Rewrite(TableRef condition) {
            if (condition is ComparisonExpression && !(condition is JoinSource)) {
                ValidateComparison((ComparisonExpression)condition);
            }
            return base.Rewrite(condition);
        }

        private void ValidateComparison(ComparisonExpression comparison) {
            int columnType = UnknownType;
            SchemaNode operand = null;
            // Only one side is treated as the column: the D() operand wins when it is a
            // NamedExpression, and the L() operand is used only otherwise.
            if (comparison.D() is NamedExpression) {
                columnType = GetColumnType((NamedExpression)comparison.D());
                operand = comparison.L();
            } else if (comparison.L() is NamedExpression) {
                columnType = GetColumnType((NamedExpression)comparison.L());
                operand = comparison.D();
            }
            if (columnType != UnknownType) {
                CheckOperand(columnType, operand);
            }
        }

        private int GetColumnType(NamedExpression column) {
            if (tableColumns == null || currentNode == null) {
                return UnknownType;
            }
            MappingSpec owner = column.GetOwner();
            // A column with no owner is not resolved against a read-only current node.
            if (owner == null && currentNode.IsReadOnly()) {
                return UnknownType;
            }
            MappingSpec table = currentNode.ResolveObjectByName(owner == null ? null : owner.v());
            if (table == null || table.wc()) {
                return UnknownType;
            }
            string tableName = table.F();
            // No mapping is looked up when StringUtil.uu holds for the table name.
            ColumnMapping mapping = StringUtil.uu(tableName) ? null : tableColumns.t(StringUtil.Gn(tableName));
            if (mapping == null) {
                return UnknownType;
            }
            try {
                if (!mapping.q(column.GetName())) {
                    return UnknownType;
                }
                // The value from GetColumnSize is what this class uses as the column's type code;
                // any exception while reading it becomes UnknownType.
                return mapping.B(column.GetName()).GetColumnSize();
            } catch (Exception) {
                return UnknownType;
            }
        }

        private void CheckOperand(int columnType, SchemaNode operand) {
            // Each element of an array operand is checked on its own, recursively.
            if (operand is ArrayExpression) {
                SchemaNode[] items = ((ArrayExpression)operand).GetItems();
                foreach (SchemaNode item in items) {
                    CheckOperand(columnType, item);
                }
                return;
            }
            // Only RowMatch and ColumnPair operands have their value checked; every other operand
            // passes.
            if (!(operand is RowMatch || operand is ColumnPair)) {
                return;
            }
            LiteralValue value = null;
            try {
                if (operand.HasValue()) {
                    value = operand.GetSqlValue();
                }
            } catch (Exception) {
                return;
            }
            if (value == null || value.E()) {
                return;
            }
            int valueType = value.Y();
            bool columnNumeric = IsNumericType(columnType);
            bool columnDate = IsDateType(columnType);
            bool valueNumeric = IsNumericType(valueType);
            bool valueDate = IsDateType(valueType);
            // Date against date and numeric against numeric pass, as does any code that is
            // neither; a column code of 5 compared with a numeric value code throws, since 5 is in
            // IsDateType's set.
            if ((columnNumeric && valueDate) || (valueNumeric && columnDate)) {
                throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord("Cannot compare data type of " + DefaultValues2.k(valueType) + " to " + DefaultValues2.k(columnType)));
            }
        }

        private static bool IsDateType(int type) {
            // Codes 5, 6 and 17 are the ones this class treats as dates.
            return type == 5 || type == 6 || type == 17;
        }

        private static bool IsNumericType(int type) {
            return DefaultValues2.v(type) || DefaultValues2.o(type);
        }
    }
}
