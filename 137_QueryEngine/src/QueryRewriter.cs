/*
 * Adjusts literal values in a query tree to fit a column's data type and the session culture.
 * Rewrite(Expression) covers columns that carry a constant during the Rewrite stage, and
 * Rewrite(CaptureFilter) covers a column compared with a constant; both go through NormalizeValue.
 * That method first tries to map a 0 or 1 string to false or true for a column of type code 3 from
 * SetColumns, then falls back to re-formatting a number from invariant culture into the session
 * culture.
 */
using System;
using System.Globalization;

namespace QueryEngine {
internal class QueryRewriter : QueryTreeRewriter {
    private readonly ISessionContext context;
    /// <summary>
    /// While null, NormalizeBitValue builds an empty collection, so no column matches and bit
    /// mapping is skipped.
    /// </summary>
    private IColumnInfo[] columns;

    public QueryRewriter(ISessionContext context) {
        this.context = context;
    }

    public void SetColumns(IColumnInfo[] columns) {
        this.columns = columns;
    }

    protected override Expression Rewrite(Expression expression) {
        // currentStage comes from the base rewriter; in other stages, or for a column without an
        // fG() value, the base class handles the node.
        if (currentStage == ExecutionMode.Rewrite) {
            ColumnExpression column = expression as ColumnExpression;
            if (column != null && column.fG() != null) {
                return (Expression) NormalizeValue(column, null);
            }
        }
        return base.Rewrite(expression);
    }

    protected override CaptureFilter Rewrite(CaptureFilter filter) {
        ComparisonNode comparison = filter as ComparisonNode;
        if (comparison == null) {
            return filter;
        }
        Expr left = comparison.H();
        Expr right = comparison.I();
        // The left operand is rebuilt with a DataKind taken from its raw value's runtime type:
        // null, numeric, bool or anything else. This always makes a new object, so the comparison
        // is rebuilt as well.
        if (SqlParser.U(left)) {
            BoolConstant constant = (BoolConstant) left;
            if (constant != null) {
                MarkerStyle value = constant.fr();
                object raw = value.Y();
                if (raw == null) {
                    left = new BoolConstant(MarkerStyle.j());
                } else if (DbUtilities.IsNumeric(raw)) {
                    left = new BoolConstant(DataKind.Number, value.Q(null));
                } else if (raw is bool) {
                    left = new BoolConstant(DataKind.Boolean, value.Q(null));
                } else {
                    left = new BoolConstant(DataKind.String, value.Q(null));
                }
            }
        }
        // Only a column compared with a constant, on either side, is normalized, and only the
        // constant side is replaced.
        if (left is ColumnExpression && right is BoolConstant) {
            right = NormalizeValue((ColumnExpression) left, (BoolConstant) right);
        } else if (left is BoolConstant && right is ColumnExpression) {
            left = NormalizeValue((ColumnExpression) right, (BoolConstant) left);
        }
        // When neither operand was replaced, the original filter is returned.
        if (ReferenceEquals(left, comparison.H()) && ReferenceEquals(right, comparison.I())) {
            return filter;
        }
        return new ComparisonNode(left, comparison.Q(), comparison.k(), right);
    }

    private Expr NormalizeValue(ColumnExpression column, BoolConstant constant) {
        bool constantGiven = true;
        if (constant == null) {
            constant = column.fG() as BoolConstant;
            constantGiven = false;
        }
        // With no constant given, the column's own fG() value is used, and constantGiven picks the
        // return form: a bare constant, or a column carrying the new one.
        if (constant != null && !constant.I()) {
            MarkerStyle value = constant.fr();
            if (value != null && value.U() != DataKind.Null) {
                CultureInfo culture = context.CreateMetadataHelper().L();
                CultureInfo invariant = CultureInfo.InvariantCulture;
                object raw = value.Y();
                string normalized = null;
                if (raw is string) {
                    // Bit mapping needs the AllowNormalizeBitAsBool session option; otherwise
                    // normalized stays null and the numeric path decides.
                    if (context.GetBoolOption("AllowNormalizeBitAsBool", false)) {
                        normalized = NormalizeBitValue(column.e(), value.U(), (string) raw);
                    }
                    // When the session culture equals the invariant culture, parsing and
                    // formatting would not change the text, so this step is skipped.
                    if (normalized == null && IsNumericKind(value.U()) && !CulturesEqual(culture, invariant)) {
                        TableInfo table = currentNode.KG(column.fv() == null ? null : column.fv().C());
                        ColumnMetadataCollection metadata = context.GetViewStores(currentNode).Get(table.A().ToLower());
                        normalized = ConvertNumber(metadata, column.e(), (string) raw, invariant, culture);
                    }
                }
                // A result equal to the original text is no change; a new value is tagged with the
                // session culture.
                if (normalized != null && !((string) raw).Equals(normalized)) {
                    constant = new BoolConstant((string) null, new MarkerStyle(value.U(), normalized, culture));
                    if (constantGiven) {
                        return constant;
                    }
                    if (column.ma()) {
                        return new ColumnExpression(column.fv(), column.e(), column.n(), (Expr) constant);
                    }
                    return new ColumnExpression(column.fv(), column.e(), (Expr) constant);
                }
            }
        }
        if (constantGiven) {
            return constant;
        }
        return column;
    }

    private bool CulturesEqual(CultureInfo first, CultureInfo second) {
        if (first == null) {
            return second == null;
        }
        return first.Equals(second);
    }

    private string ConvertNumber(ColumnMetadataCollection metadata, string columnName, string text, CultureInfo source, CultureInfo target) {
        // A column missing from the metadata keeps code 16, which neither branch handles, so its
        // text comes back unchanged.
        if (text == null || text.Length == 0 || metadata == null || metadata.g() <= 0) {
            return text;
        }
        string result = text;
        int typeCode = 16;
        if (metadata.U(columnName)) {
            try {
                typeCode = metadata.GetDataTypeCodeByName(columnName);
            } catch (Exception) {
                return result;
            }
        }
        // Code 8 goes through double and code 7 through decimal, parsed in the source culture and
        // formatted in the target; a parse failure keeps the text. For example, 1.5 becomes 1,5
        // for de-DE.
        if (typeCode == 8) {
            try {
                double number = double.Parse(text, source.NumberFormat);
                result = FormatDouble(number, target);
            } catch (Exception) {
            }
        } else if (typeCode == 7) {
            try {
                decimal number = decimal.Parse(result, source.NumberFormat);
                result = FormatDecimal(number, target);
            } catch (Exception) {
            }
        }
        return result;
    }

    private string NormalizeBitValue(string columnName, DataKind kind, string text) {
        if (kind != DataKind.Number) {
            return null;
        }
        ColumnMetadataCollection metadata = columns == null ? new ColumnMetadataCollection() : new ColumnMetadataCollection(columns);
        if (!metadata.U(columnName)) {
            return null;
        }
        try {
            // Only type code 3 qualifies; a lookup that throws counts as no match.
            if (metadata.GetDataTypeCodeByName(columnName) != 3) {
                return null;
            }
        } catch (Exception) {
            return null;
        }
        int bit;
        try {
            bit = StringUtil.Aq(text, -1);
        } catch (Exception) {
            return null;
        }
        // Only 0 or 1 map to a result; any other value returns null, so numeric re-formatting can
        // still run.
        if (bit == 0) {
            return "false";
        }
        if (bit == 1) {
            return "true";
        }
        return null;
    }

    private static bool IsNumericKind(DataKind kind) {
        return kind == DataKind.Number;
    }

    /// <summary>
    /// A null format means the general format, so only the culture's separators change.
    /// </summary>
    public static string FormatDouble(double value, CultureInfo culture) {
        return value.ToString(null, culture);
    }

    public static string FormatDecimal(decimal value, CultureInfo culture) {
        return value.ToString(null, culture);
    }
}
}
