namespace rxo220u
{
    /// <summary>
    /// Represents the ADDRESS function.
    /// </summary>
    internal sealed class AddressFunction : WAX
    {
        /// <summary>
        /// Gets whether the function is aggregate.
        /// </summary>
        /// <param name="count">The argument count of the function.</param>
        /// <returns>Whether the function is aggregate.</returns>
        public override System.Boolean tt(System.Int32 count)
        {
            // ADDRESS reports itself aggregate only when it has more than one argument.
            System.Boolean result = count > 1;

            return result;
        }

        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            System.Int32 row;
            System.Int32 column;

            System.Int32[] number = new System.Int32[1];

            System.Object result;
            // Negative row numbers are rejected here; zero passes and is checked later against the
            // address style.
            if (!WJO.V(arguments[0], number, bulk) || number[0] < 0)
            {
                result = WJR.F;

            }
            else
            {
                row = number[0];

                if (!WJO.V(arguments[1], number, bulk) || number[0] < 0)
                {
                    result = WJR.F;

                }
                else
                {
                    column = number[0];

                    // The default kind 1 makes both row and column absolute; 2 leaves the column
                    // relative, 3 the row, 4 both.
                    System.Int32 absoluteKind = 1;

                    if (arguments.Length > 2)
                    {
                        if (!WJO.V(arguments[2], number, bulk))
                        {
                            return WJR.F;
                        }

                        absoluteKind = number[0];

                    }

                    // Without a fourth argument the address is built in A1 style; false selects
                    // R1C1 style.
                    System.Boolean a1Style = true;

                    if (arguments.Length > 3)
                    {
                        System.Boolean[] flag = new System.Boolean[1];

                        if (!WJO.f(arguments[3], flag, bulk))
                        {
                            return WJR.F;
                        }

                        a1Style = flag[0];
                    }

                    System.String sheetName = null;
                    if (arguments.Length > 4)
                    {
                        sheetName = WJO.m(arguments[4]);

                        // A name containing a square bracket is used as given; any other name is
                        // wrapped in single quotes with inner quotes doubled.
                        if (sheetName.IndexOf("[") == -1
                            && sheetName.IndexOf("]") == -1)
                        {
                            // For example the name O'Neil becomes 'O''Neil'.
                            sheetName = "\'" + sheetName.Replace("'", "''") + "\'";
                        }
                    }
                    System.Boolean relativeColumn = absoluteKind == 4 || absoluteKind == 2;
                    System.Boolean relativeRow = absoluteKind == 4 || absoluteKind == 3;

                    // A zero row is allowed only in R1C1 style with a relative row, where it means
                    // the current row.
                    if (row < 1 && (a1Style || !relativeRow))
                    {
                        result = WJR.F;

                    }
                    else if (column < 1 && (a1Style || !relativeColumn))
                    {
                        result = WJR.F;

                    }
                    else
                    {
                        System.String rowPart = "";
                        System.String columnPart = "";
                        System.String address = "";

                        if (a1Style)
                        {
                            // WJO.n is passed the column minus one, so the column letters come
                            // from a zero-based index.
                            address = WJO.n(column - 1);

                            if (relativeColumn)
                            {
                                columnPart = address;

                            }
                            else
                            {
                                columnPart = "$" + address;
                            }

                            if (relativeRow)
                            {
                                rowPart = row.ToString();

                            }
                            else
                            {
                                rowPart = "$" + row;
                            }

                            // In A1 style the column part comes before the row part, as in $B$3
                            // for row 3 and column 2 with kind 1.
                            address = columnPart + rowPart;

                        }
                        else
                        {
                            if (relativeColumn)
                            {
                                if (column > 0)
                                {
                                    // A positive relative column gives an offset such as C[2]; a
                                    // zero relative column gives plain C.
                                    columnPart = "C[" + column + "]";

                                }
                                else
                                {
                                    columnPart = "C";
                                }
                            }
                            else
                            {
                                columnPart = "C" + column;
                            }

                            if (relativeRow)
                            {
                                if (row > 0)
                                {
                                    // A positive relative row gives an offset such as R[4]; a zero
                                    // relative row gives plain R.
                                    rowPart = "R[" + row + "]";

                                }
                                else
                                {
                                    rowPart = "R";
                                }
                            }
                            else
                            {
                                rowPart = "R" + row;
                            }

                            // In R1C1 style the row part comes first, as in R3C2 for row 3 and
                            // column 2 with kind 1.
                            address = rowPart + columnPart;
                        }

                        // The sheet prefix and its ! separator are added only when WJO.d does not
                        // accept sheetName.
                        if (!WJO.d(sheetName))
                        {
                            address = sheetName + "!" + address;
                        }

                        result = address;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            // ADDRESS accepts row, column and up to three optional arguments: kind, style and
            // sheet name.
            int result = 5;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 2;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "ADDRESS";

            return result;
        }
    }

    /// <summary>
    /// Represents the CHOOSE function.
    /// </summary>
    internal sealed class ChooseFunction : WAX
    {
        /// <summary>
        /// Gets whether the function is aggregate.
        /// </summary>
        /// <param name="count">The argument count of the function.</param>
        /// <returns>Whether the function is aggregate.</returns>
        public override System.Boolean tt(System.Int32 count)
        {
            System.Boolean result = count > 0;

            return result;
        }

        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            System.Int32[] number = new System.Int32[1];

            System.Object result;
            if (!WJO.V(arguments[0], number, bulk))
            {
                result = WJR.F;

            }
            else
            {
                System.Int32 index = number[0];

                // The index is one-based and must name an existing argument after the index
                // itself; for example CHOOSE(2, "a", "b") returns "b".
                if (index < 1 || index >= arguments.Length)
                {
                    result = WJR.F;

                }
                else
                {
                    // A null chosen argument is returned as 0.0, a double.
                    result = arguments[index] == null ? 0.0 : arguments[index];

                }
            }

            return result;
        }

        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            // CHOOSE accepts at most 30 arguments, the index plus up to 29 choices.
            int result = 30;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 2;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "CHOOSE";

            return result;
        }

    }

    /// <summary>
    /// Represents the COLUMN function.
    /// </summary>
    internal sealed class ColumnFunction : WAX
    {
        /// <summary>
        /// Gets whether the function is aggregate.
        /// </summary>
        /// <param name="count">The argument count of the function.</param>
        /// <returns>Whether the function is aggregate.</returns>
        public override System.Boolean tt(System.Int32 count)
        {
            System.Boolean result = true;

            return result;
        }

        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="row">The current row index during the evaluation.</param>
        /// <param name="column">The current column index during the evaluation.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object He(System.Object[] arguments, System.Int32 row, System.Int32 column)
        {
            System.Object result;
            if (arguments.Length == 0)
            {
                // With no argument, the result is the zero-based current column plus one.
                result = column + 1;

            }
            else if (arguments[0] is WJR)
            {
                // An error argument is returned unchanged.
                result = arguments[0];

            }
            else if (!(arguments[0] is WJI))
            {
                // Any non-WJI argument is rejected with WJR.F.
                result = WJR.F;

            }
            else
            {
                WSW range = ((WJI)arguments[0]).Y();

                if (range == null)
                {
                    result = WJR.F;

                }
                else
                {
                    // Y gives the range behind the reference; S returns its zero-based start
                    // column, so one is added.
                    result = range.S() + 1;
                }
            }

            return result;

        }

        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            // COLUMN needs the position of its cell, so it is evaluated only through He; this
            // overload always throws.
            throw new System.NotSupportedException("The function is not context free and can only be evaluated with the container cell.");
        }


        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            int result = 1;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 0;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "COLUMN";

            return result;
        }

        /// <summary>
        /// Gets whether the function is array dependent.
        /// </summary>
        public override bool Po()
        {
            return false;
        }

        public override bool PH()
        {
            return true;
        }
    }

    /// <summary>
    /// Represents the ROW function.
    /// </summary>
    internal sealed class RowFunction : WAX
    {
        /// <summary>
        /// Gets whether the function is aggregate.
        /// </summary>
        /// <param name="count">The argument count of the function.</param>
        /// <returns>Whether the function is aggregate.</returns>
        public override System.Boolean tt(System.Int32 count)
        {
            System.Boolean result = true;

            return result;
        }

        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="row">The current row index during the evaluation.</param>
        /// <param name="column">The current column index during the evaluation.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object He(System.Object[] arguments, System.Int32 row, System.Int32 column)
        {
            System.Object result;
            if (arguments.Length == 0)
            {
                // With no argument, the result is the zero-based current row plus one.
                result = row + 1;

            }
            else if (arguments[0] is WJR)
            {
                // An error argument is returned unchanged.
                result = arguments[0];

            }
            else if (!(arguments[0] is WJI))
            {
                // Any non-WJI argument is rejected with WJR.F.
                result = WJR.F;

            }
            else
            {
                WSW range = ((WJI)arguments[0]).Y();

                if (range == null)
                {
                    result = WJR.F;

                }
                else
                {
                    // Y gives the range behind the reference; K returns its zero-based top row, so
                    // one is added.
                    result = range.K() + 1;
                }
            }

            return result;

        }

        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            // ROW needs the position of its cell, so it is evaluated only through He; this
            // overload always throws.
            throw new System.NotSupportedException("The function is not context free and can only be evaluated with the container cell.");
        }


        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            int result = 1;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 0;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "ROW";

            return result;
        }

        /// <summary>
        /// Gets whether the function is array dependent.
        /// </summary>
        public override bool Po()
        {
            return false;
        }

        public override bool PH()
        {
            return true;
        }
    }

    /// <summary>
    /// Represents the COLUMNS function.
    /// </summary>
    internal sealed class ColumnsFunction : WAX
    {
        /// <summary>
        /// Gets whether the function is aggregate.
        /// </summary>
        /// <param name="count">The argument count of the function.</param>
        /// <returns>Whether the function is aggregate.</returns>
        public override System.Boolean tt(System.Int32 count)
        {
            System.Boolean result = true;

            return result;
        }

        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            System.Object result;
            if (!(arguments[0] is WJI))
            {
                result = WJR.F;

            }
            else
            {
                // U is the column count of the reference, which INDEX also uses to bound column
                // indexes.
                result = ((WJI)arguments[0]).U();
            }

            return result;
        }


        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            int result = 1;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 1;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "COLUMNS";

            return result;
        }

        public override bool PH()
        {
            return true;
        }
    }

    /// <summary>
    /// Represents the ROWS function.
    /// </summary>
    internal sealed class RowsFunction : WAX
    {
        /// <summary>
        /// Gets whether the function is aggregate.
        /// </summary>
        /// <param name="count">The argument count of the function.</param>
        /// <returns>Whether the function is aggregate.</returns>
        public override System.Boolean tt(System.Int32 count)
        {
            System.Boolean result = true;

            return result;
        }

        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            System.Object result;
            if (!(arguments[0] is WJI))
            {
                result = WJR.F;

            }
            else
            {
                // w is the row count of the reference, which INDEX also uses to bound row indexes.
                result = ((WJI)arguments[0]).w();
            }

            return result;
        }


        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            int result = 1;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 1;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "ROWS";

            return result;
        }

        public override bool PH()
        {
            return true;
        }
    }

    /// <summary>
    /// Represents the INDEX function.
    /// </summary>
    internal sealed class IndexFunction : WAX
    {
        /// <summary>
        /// Gets whether the function is aggregate.
        /// </summary>
        /// <param name="count">The argument count of the function.</param>
        /// <returns>Whether the function is aggregate.</returns>
        public override System.Boolean tt(System.Int32 count)
        {
            System.Boolean result = count > 0;

            return result;
        }

        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            WJI reference;
            System.Int32 row;
            System.Int32 column;
            if (!(arguments[0] is WJI))
            {
                return WJR.F;
            }

            reference = (WJI)arguments[0];

            // row and column hold the size of the reference, not a position.
            row = reference.w();
            column = reference.U();

            System.Int32[] number = new System.Int32[1];

            // -1 means the whole row span is used; a one-based row argument of 0 also maps to -1.
            System.Int32 rowIndex = -1;
            // A WWu.r argument is treated as omitted, so the default span is kept.
            if (arguments.Length > 1 && arguments[1] != (System.Object)WWu.r)
            {
                if (!WJO.V(arguments[1], number, bulk))
                {
                    return WJR.F;

                }
                else
                {
                    rowIndex = number[0] - 1;

                }
            }

            // An index below 0 or above the row count gives WJR.e; for 5 rows, 6 is rejected and 0
            // selects all rows.
            if (rowIndex < -1 || rowIndex >= row)
            {
                return WJR.e;

            }

            System.Int32 columnIndex = -1;
            if (arguments.Length > 2 && arguments[2] != (System.Object)WWu.r)
            {
                if (!WJO.V(arguments[2], number, bulk))
                {
                    return WJR.F;

                }
                else
                {
                    columnIndex = number[0] - 1;

                }
            }

            // The same rule applies to columns, checked against the column count U.
            if (columnIndex < -1 || columnIndex >= column)
            {
                return WJR.e;

            }

            System.Int32 firstRow = rowIndex;
            System.Int32 lastRow = rowIndex;

            // A whole-span selection covers rows 0 to row - 1.
            if (rowIndex == -1)
            {
                firstRow = 0;
                lastRow = row - 1;
            }

            System.Int32 firstColumn = columnIndex;
            System.Int32 lastColumn = columnIndex;

            if (columnIndex == -1)
            {
                firstColumn = 0;
                lastColumn = column - 1;
            }

            // When reference.S() is true the result is copied from the flattened values instead of
            // built as a new sheet range.
            if (reference.S())
            {
                // Values are row-major with column entries per row, so cell (r, c) is at index r *
                // column + c.
                System.Object[] values = reference.S(false);
                System.Int32 rowCount = lastRow - firstRow + 1;
                System.Int32 columnCount = lastColumn - firstColumn + 1;

                System.Object[][] rows = new System.Object[rowCount][];

                for (System.Int32 index = 0; index < rowCount; index++)
                {
                    rows[index] = new System.Object[columnCount];
                    // For a 4 by 3 reference, row 2 and all columns copies 3 values starting at
                    // index 2 * 3 + 0 = 6.
                    System.Array.Copy(values, (index + firstRow) * column + firstColumn, rows[index], 0, columnCount);
                }

                return new WJI(rows);
            }

            WSW range = reference.Y();

            // Offsets are added to the zero-based top-left corner of the range to form the
            // selected area.
            System.Int32 top = range.K() + firstRow;
            System.Int32 bottom = range.K() + lastRow;
            System.Int32 left = range.S() + firstColumn;
            System.Int32 right = range.S() + lastColumn;

            WSW area = new WSW(range.G(), top, left, bottom, right);
            // The new range keeps the R() value of the source reference.
            return new WJI(area, reference.R());
        }


        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            int result = 3;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 2;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "INDEX";

            return result;
        }

    }

    /// <summary>
    /// Represents the lookup functions.
    /// </summary>
    internal class VLookupFunction : WAX
    {
        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            System.Object lookupValue = arguments[0];

            if (!(arguments[1] is WJI))
            {
                return WJR.F;

            }

            WJI table = (WJI)arguments[1];

            System.Int32[] number = new System.Int32[1];

            if (!WJO.V(arguments[2], number, bulk))
            {
                return WJR.F;

            }

            // The column or row to return is one-based in the formula and zero-based here; a value
            // below 1 gives WJR.F.
            System.Int32 resultIndex = number[0] - 1;

            System.Int32 row = table.w();
            System.Int32 column = table.U();

            if (resultIndex < 0)
            {
                return WJR.F;

            }

            // Because direction comes from the name, a subclass must return "HLOOKUP" exactly to
            // search along the first row.
            System.Boolean horizontal = PD().Equals("HLOOKUP");

            // A result row past the table height gives WJR.e, as does a result column past the
            // width for VLOOKUP.
            if (horizontal && resultIndex >= row)
            {
                return WJR.e;

            }

            if (!horizontal && resultIndex >= column)
            {
                return WJR.e;

            }

            // Table values are row-major, with column entries per row.
            System.Object[] values = table.S(false);

            // Without a fourth argument an approximate match on sorted data is used; false selects
            // an exact match.
            System.Boolean rangeLookup = true;
            if (arguments.Length > 3)
            {
                System.Boolean[] flag = new System.Boolean[1];

                if (!WJO.f(arguments[3], flag, bulk))
                {
                    return WJR.F;

                }

                rangeLookup = flag[0];
            }

            System.Object[] lookupRange;

            if (horizontal)
            {
                lookupRange = new System.Object[column];
                // HLOOKUP searches the first row, which is the first column entries of values.
                System.Array.Copy(values, 0, lookupRange, 0, column);

            }
            else
            {
                lookupRange = new System.Object[row];

                for (System.Int32 index = 0; index < row; index++)
                {
                    // VLOOKUP searches the first column, found every column entries; for 3 columns
                    // that is indexes 0, 3, 6.
                    lookupRange[index] = values[index * column];

                }
            }

            // The lookup value is wrapped in a LookupValue so cells of other types compare as -2
            // and are passed over.
            LookupValue comparable = LookupValue.Create(lookupValue, bulk);
            if (comparable == LookupValue.Unsupported)
            {
                return WJR.F;

            }

            System.Int32 position;

            if (rangeLookup)
            {
                position = BinarySearch(lookupRange, comparable);

            }
            else
            {
                position = this.LinearSearch(lookupRange, comparable);

            }

            // A negative position means no match and gives WJR.J.
            if (position < 0)
            {
                return WJR.J;

            }

            System.Object result;
            if (horizontal)
            {
                // For HLOOKUP with 4 columns, result row 2 and match position 1 read index 2 * 4 +
                // 1 = 9.
                result = values[resultIndex * column + position];

            }
            else
            {
                result = values[position * column + resultIndex];

            }
            return result;
        }

        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "VLOOKUP";

            return result;
        }


        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            int result = 4;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 3;

            return result;
        }

        /// <summary>
        /// Searches backward binarily.
        /// </summary>
        /// <param name="lookupRange">The sequence performing lookup operation on.</param>
        /// <param name="lookupValue">The value to perform lookup.</param>
        /// <returns>The position found; -1 denotes not found.</returns>
        private int BinarySearch(System.Object[] lookupRange, LookupValue lookupValue)
        {
            // The WQG instance keeps the remaining search range and its bounds, starting from the
            // last index.
            WQG traceStack = new WQG(lookupRange.Length - 1);
            System.Int32 position;

            while (true)
            {
                position = traceStack.n();

                System.Int32 comparison;

                // When WQG has no more positions, the answer is the last index reported by m minus
                // one, which is -1 when nothing is smaller.
                if (position < 0)
                {
                    return traceStack.m() - 1;

                }

                comparison = lookupValue.Compare(lookupRange[position]);

                // A cell of another type (-2) cannot be ordered, so the search moves forward to
                // the next comparable cell.
                if (comparison == -2)
                {
                    position = this.NextComparable(lookupRange, lookupValue, traceStack, position);

                    if (position < 0)
                    {
                        // NextComparable has already narrowed the WQG range, so the loop just
                        // continues.
                        continue;

                    }

                    comparison = lookupValue.Compare(lookupRange[position]);
                }

                if (comparison == 0)
                {
                    // On a match the search moves to the last of a run of equal values, bounded by
                    // q.
                    return LastEqual(lookupRange, lookupValue, position, traceStack.q());

                }

                // The comparison tells WQG which half to keep; -1 means the lookup value is
                // smaller than the cell.
                traceStack.d(position, comparison == -1);
            }
        }



        /// <summary>
        /// Searches forward exhaustively.
        /// </summary>
        /// <param name="lookupRange">The sequence performing lookup operation on.</param>
        /// <param name="lookupValue">The value to perform lookup.</param>
        /// <returns>The position found; -1 denotes not found.</returns>
        private int LinearSearch(System.Object[] lookupRange, LookupValue lookupValue)
        {
            // The exact match returns the first equal cell; cells of other types compare as -2 and
            // never match.
            for (System.Int32 i = 0; i < lookupRange.Length; i++)
            {
                if (lookupValue.Compare(lookupRange[i]) == 0)
                {
                    return i;

                }
            }

            return -1;
        }

        /// <summary>
        /// Searches the subsequent values in sequence which equal to the specified value.
        /// </summary>
        /// <param name="lookupRange">The sequence performing lookup operation on.</param>
        /// <param name="lookupValue">The value to perform lookup.</param>
        /// <param name="lastPos">The index of the lookup value.</param>
        /// <param name="end">The end of the sequence.</param>
        /// <returns>The position found.</returns>
        private int LastEqual(System.Object[] lookupRange, LookupValue lookupValue, System.Int32 lastPos, System.Int32 end)
        {
            // Scans forward from a match until a cell differs, returning the index just before it.
            for (System.Int32 i = lastPos + 1; i < end; i++)
            {
                if (lookupValue.Compare(lookupRange[i]) != 0)
                {
                    return i - 1;

                }
            }

            // When every cell up to end matches, the last index before end is returned, but never
            // less than lastPos.
            return System.Math.Max(lastPos, end - 1);
        }

        /// <summary>
        /// Gets the next available positive.
        /// </summary>
        /// <param name="lookupRange">The sequence performing lookup operation on.</param>
        /// <param name="lookupValue">The value to perform lookup.</param>
        /// <param name="traceStack">Helper stack tracing lookup history to avoid infinite loop.</param>
        /// <param name="lastPos">Last searching position.</param>
        /// <returns>The next valid position; -1 denotes not found.</returns>
        private int NextComparable(System.Object[] lookupRange, LookupValue lookupValue, WQG traceStack, System.Int32 lastPos)
        {
            System.Int32 i = lastPos;
            // The forward scan stops at the bound given by q so that it stays inside the range
            // still being searched.
            System.Int32 length = traceStack.q();

            while (true)
            {
                System.Int32 comparison;

                i++;

                if (i == length)
                {
                    // When no comparable cell is left, lastPos is reported to WQG as if the lookup
                    // value were smaller, so the search narrows instead of looping.
                    traceStack.d(lastPos, true);
                    return -1;
                }

                comparison = lookupValue.Compare(lookupRange[i]);

                // A smaller result on the last cell in bounds also closes off this side of the
                // search.
                if (comparison == -1 && i == length - 1)
                {
                    traceStack.d(lastPos, true);
                    return -1;
                }

                if (comparison == -2)
                {
                    continue;

                }

                if (comparison == 0)
                {
                    return i;

                }

                // Any other comparable cell updates WQG directly and the caller continues with its
                // next position.
                traceStack.d(i, comparison == -1);
                return -1;
            }
        }
    }

    /// <summary>
    /// Represents the HLOOKUP function.
    /// </summary>
    internal sealed class HLookupFunction : VLookupFunction
    {
        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "HLOOKUP";

            return result;
        }

    }

    /// <summary>
    /// Represents the utility to perform range lookup.
    /// </summary>
    internal sealed class LookupComparison
    {
        /// <summary>
        /// Reduces a comparison result to a trichotomic result.
        /// </summary>
        /// <param name="comparison">The comparison result.</param>
        /// <returns>-1 for less, 0 for equal, 1 for greater.</returns>
        public static System.Int32 Sign(System.Int32 comparison)
        {
            System.Int32 result;
            // Only the sign is kept, so String.Compare results such as 5 or -3 become 1 or -1,
            // matching the -1, 0, 1 contract of Compare.
            if (comparison < 0)
            {
                result = -1;

            }
            else if (comparison > 0)
            {
                result = 1;

            }
            else
            {
                result = 0;
            }

            return result;
        }
    }

    /// <summary>
    /// Represents a comparable object in lookup functions.
    /// </summary>
    internal class LookupValue
    {
        /// <summary>
        /// Kept so that Compare can pass the same bulk flag to WJO.n as the lookup call.
        /// </summary>
        protected internal System.Boolean Bulk;

        protected internal LookupValue(System.Boolean bulk)
        {
            this.Bulk = bulk;
        }

        /// <summary>
        /// Compares the value with the specified object.
        /// </summary>
        /// <param name="other">The object to compare.</param>
        /// <returns>
        /// -2 for the other is not a supported type;
        /// -1 for less then the other
        /// 0 for equals to the other
        /// 1 for greater than the other.
        /// </returns>
        public virtual System.Int32 Compare(System.Object other)
        {
            // The base Compare always throws; Unsupported uses this base type and is checked by
            // Create's callers before any comparison.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Gets a dummy object comparable to the specified one.
        /// </summary>
        /// <param name="value">The comparing source.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>A dummy object comparable to the specified one.</returns>
        public static LookupValue Create(System.Object value, System.Boolean bulk)
        {
            System.Double[] number = new System.Double[1];

            LookupValue result;
            if (value == null)
            {
                // An empty lookup value is looked up as the number 0.
                result = new NumericLookupValue(0.0, bulk);

            }
            else if (value is System.String)
            {
                result = new StringLookupValue((System.String)value, bulk);

            }
            else if (value is System.Boolean)
            {
                result = new BooleanLookupValue((System.Boolean)value, bulk);

            }
            else if (WJO.G(value) || value is System.DateTime)
            {
                // DateTime values are compared as numbers through the same WJO.n conversion used
                // for cells.
                WJO.n(value, number, bulk);
                result = new NumericLookupValue(number[0], bulk);

            }
            else
            {
                result = Unsupported;
            }

            return result;
        }

        /// <summary>
        /// One shared instance that Create returns for types it cannot compare; callers test it by
        /// reference.
        /// </summary>
        public static LookupValue Unsupported = new LookupValue(false);
    }

    internal sealed class NumericLookupValue : LookupValue
    {
        private System.Double value;

        public NumericLookupValue(System.Double value, System.Boolean bulk) : base(bulk)
        {
            this.value = value;
        }

        public override System.Int32 Compare(System.Object other)
        {
            // Only numeric and DateTime cells are comparable with a numeric value; strings and
            // booleans give -2.
            System.Boolean numeric = WJO.G(other)
                || other is System.DateTime;
            if (!numeric)
            {
                return -2;

            }

            System.Double[] number = new System.Double[1];

            WJO.n(other, number, this.Bulk);

            return LookupComparison.Sign(value.CompareTo(number[0]));
        }
    }

    internal sealed class BooleanLookupValue : LookupValue
    {
        private System.Boolean value;

        public BooleanLookupValue(System.Boolean value, System.Boolean bulk) : base(bulk)
        {
            this.value = value;
        }

        public override System.Int32 Compare(System.Object other)
        {
            if (!(other is System.Boolean))
            {
                return -2;

            }

            // Booleans only compare with booleans, and false is less than true.
            if (value == (System.Boolean)other)
            {
                return 0;

            }
            else if (this.value)
            {
                return 1;

            }
            else
            {
                return -1;
            }
        }
    }

    internal sealed class StringLookupValue : LookupValue
    {
        private System.String value;

        public StringLookupValue(System.String value, System.Boolean bulk) : base(bulk)
        {
            this.value = value;
        }

        public override System.Int32 Compare(System.Object other)
        {
            System.Boolean isString = other is System.String;
            if (!isString)
            {
                return -2;

            }

            System.String text = WJO.m(other);
            // Strings compare case-insensitively by lowering both sides, so "Apple" equals
            // "APPLE".
            return LookupComparison.Sign(System.String.Compare(this.value.ToLower(), text.ToLower()));
        }
    }
}
