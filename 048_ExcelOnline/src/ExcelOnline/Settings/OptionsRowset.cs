/*
 * Lists configuration options as a two-column rowset named sys_options, with Name and Value.
 * GetOptionRows walks every ColumnKind value and reads its setting from
 * OperationRegistry.DefaultFormat. It turns each non-null string, bool or int into a row, and
 * joins string arrays with commas. GetRowset returns all of these rows unless the restriction is a
 * single comparison against a named parameter with both an operator and a value. In that case
 * FilterRecords narrows the rows, and it honours only LIKE and =.
 */
using System;

namespace ExcelOnline.Settings {
    ///<summary>
    ///See the help file for a detailed description.
    ///</summary>
    internal sealed class OptionsRowset : RowsetBase {

        ///<summary>
        ///Initializes a new instance of the schema.
        ///</summary>
        public OptionsRowset()
            : base("sys_options") {
        }

        ///<summary>
        ///<para>Retrieves the schema-specific columns.</para>
        ///</summary>
        public override void Initialize() {
            A = 2;

            dzp = new ColumnDefinition[] { };

            this.I = new FieldDescriptor[A + dzp.Length];
            this.I[NameColumn] = X(NameColumn, "Name", 255);
            this.I[ValueColumn] = X(ValueColumn, "Value", 2000);

            base.Initialize();
        }

        ///<summary>
        ///<para>Retrieves runtime metadata.</para>
        ///</summary>
        public override IssueList<RowData> GetRowset(DataSourceBase factory, QueryNode restrictValues, Options columnList) {
            IssueList<RowData> allRows = GetOptionRows();
            // Only the restriction's wY() condition is examined. Any condition that is not an
            // IComparisonExpression, including a null one, returns every option unfiltered.
            IHavingClause condition = restrictValues.wY();
            IssueList<RowData> result;
            if (condition is IComparisonExpression) {
                IComparisonExpression comparison = (IComparisonExpression)condition;
                // The full list is returned when m() is not an INamedParameter or when the
                // operator or value is missing.
                if (comparison.m() is INamedParameter && comparison.P() != null && comparison.y() != null) {
                    try {
                        // V() supplies the column name, P() the operator, and y() the value, which
                        // is converted to a string through wv().X(null).
                        result = FilterRecords(comparison.V(), comparison.P(), comparison.y().wv().X(null), allRows);
                    } catch (Exception ex) {
                        // Any failure while converting or filtering is wrapped in a
                        // ConnectorException that carries ExceptionMessage.V's text and the
                        // original exception.
                        throw new ConnectorException("", ExceptionMessage.V(ex), ex);
                    }
                } else {
                    result = allRows;
                }
            } else {
                result = allRows;
            }
            return result;
        }

        ///<summary>
        ///Evaluates a pushed-down qual against each record to return only matching records
        ///</summary>
        ///<param name="localColumn">Local column name to perform operation on</param>
        ///<param name="operation">Operation to be performed on this column</param>
        ///<param name="valueToMatch">value to be used in the qual</param>
        ///<param name="records">to be filtered</param>
        ///<returns>The filtered list containing matching records</returns>
        private static IssueList<RowData> FilterRecords(string localColumn, string operation, string valueToMatch, IssueList<RowData> records) {
            IssueList<RowData> filteredRows = new IssueList<RowData>();

            RuleEnumerator<RowData> iterator = records.k();
            try {
                while (iterator.MoveNext()) {
                    RowData record = iterator.Current;
                    // Records whose value in the named column is null never match and are dropped.
                    string target = record.lB(localColumn);

                    if (target != null) {
                        bool isMatch = false;

                        // LIKE is recognised through NameUtil.k, while "=" is matched with string
                        // Equals. Any other operator, such as "<>", leaves isMatch false for every
                        // record, so the result is empty.
                        if (NameUtil.k(operation, "LIKE")) {
                            // The pattern first goes through ValueHelper.ki, and gpB.W then tests
                            // the converted pattern against the cell value.
                            isMatch = gpB.W(target, ValueHelper.ki(valueToMatch));
                        }
                        else if (operation.Equals("=")) {
                            isMatch = NameUtil.k(target, valueToMatch);
                        }

                        if (isMatch) {
                            filteredRows.Add(record);
                        }
                    }
                }
            } finally {
                // The enumerator is disposed in finally, so it is released even when a record
                // lookup or comparison throws.
                if (iterator != null) {
                    iterator.Dispose();
                }
            }

            return filteredRows;
        }

        /// <summary>
        /// id becomes the Name cell and name becomes the Value cell, whatever the parameter names
        /// suggest.
        /// </summary>
        private RowData CreateRow(string id, string name) {
            ColumnList mapping = new ColumnList(I.Length);
            mapping.q(I.Length);
            mapping.o(NameColumn, id);
            mapping.o(ValueColumn, name);

            RowData row = new RowResult(new RowEnvelope("", new RowDefinition(false, dzq, mapping, (ColumnList)null)), true);
            return row;
        }

        private IssueList<RowData> GetOptionRows() {
            IssueList<RowData> returnRows = new IssueList<RowData>();

            Array options = Enum.GetValues(typeof(ColumnKind));

            if (options != null) {
                foreach (ColumnKind option in options) {
                    // Options whose setting is null are left out, rather than shown with an empty
                    // value.
                    object c = OperationRegistry.DefaultFormat.f(option);
                    if (c == null) {
                        continue;
                    }
                    // Settings of any type other than string, bool, int or string[] produce no
                    // row.
                    if (c is string || c is bool || c is int) {
                        // The row name is the enum member's name, and the value is the setting's
                        // ToString, so a bool appears as "True" or "False".
                        returnRows.Add(CreateRow(Enum.GetName(typeof(ColumnKind), option), c.ToString()));
                    }
                    else if (c is string[]) {
                        // The array items are written with a comma between each pair and no
                        // spacing, so { "a", "b" } becomes "a,b".
                        TextWriter builder = new TextWriter();
                        string[] strings = (string[])c;
                        for (int index = 0; index < strings.Length; index++) {
                            if (index > 0) {
                                builder.Us(",");
                            }

                            builder.Us(strings[index]);
                        }
                        returnRows.Add(CreateRow(Enum.GetName(typeof(ColumnKind), option), builder.ToString()));
                    }
                }
            }

            return returnRows;
        }

        public static readonly int NameColumn = 0;
        public static readonly int ValueColumn = 1;
    }
}
