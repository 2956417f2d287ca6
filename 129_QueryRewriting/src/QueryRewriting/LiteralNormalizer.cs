/*
 * Rewrites literal values that meet columns, both in binary predicates and in values assigned to
 * columns. In a predicate the literal side is rebuilt from its constant value. Predicates and
 * assignments then pass through normalize_column. It may turn a numeric literal for a bit column
 * into boolean text, or re-express a numeric string from the invariant culture in the configured
 * culture. SetColumnMetadata must be called before bit normalization can find any column; without
 * it NormalizeBit sees an empty FieldSource. Culture conversion instead takes field metadata from
 * the configuration for the current node.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// Query modifier that rewrites string constants compared with or assigned to columns
    /// so that they match the column's type and the configured culture.
    /// </summary>
    internal class LiteralNormalizer : QueryRewriter
    {
        private readonly ConfigurationProvider config;
        /// <summary>
        /// Column metadata used only by NormalizeBit; null until SetColumnMetadata is called.
        /// </summary>
        private Column[] columns;

        /// <summary>
        /// Initialize a new instance of LiteralNormalizer.
        /// </summary>
        /// <param name="p">The configuration of the connection.</param>
        public LiteralNormalizer(ConfigurationProvider p) : base()
        {
            config = p;
        }

        public void SetColumnMetadata(Column[] ms)
        {
            columns = ms;
        }

        protected override ColumnReference2 RewriteTableSource(ColumnReference2 c) {
            
            // Only assignment columns carrying an operand are handled. normalize_column is called
            // with no value, so it reads the operand and returns the column, rebuilt if the
            // literal changed.
            if (CurrentPhase == NodeKind.Assignment && c is ColumnReference && c.GetOperand() != null) {
                return (ColumnReference2) normalize_column((ColumnReference) c, null);
            } else {
                return base.RewriteTableSource(c);
            }
        }

        protected override Condition RewritePredicate(Condition r) {
            if (r is Binary) {
                Binary d = (Binary)r;
                Expression left = d.GetLeft();
                Expression right = d.GetRight();

                // A literal left side is rebuilt from its constant: a null value becomes a Null
                // literal, a numeric one a Number literal, a bool a Boolean literal, and anything
                // else a String literal, each with text from Format(null). This always creates a
                // new object, so a literal left side always yields a new Binary below.
                if (Types.IsLiteral(left)) {
                    Literal c = (Literal)left;

                    if (c != null) {
                        ConstantInfo a = c.GetDataType();

                        object o = a.GetValue();

                        if (o == null) {
                            left = new Literal(ConstantInfo.Null());
                        } else if (OperationHelper.IsNumeric(o)) {
                            left = new Literal(LiteralKind.Number, a.Format(null));
                        } else if (o is bool) {
                            left = new Literal(LiteralKind.Boolean, a.Format(null));
                        } else {
                            left = new Literal(LiteralKind.String, a.Format(null));
                        }
                    }
                }

                // Whichever side is the column, the literal on the other side is passed in as
                // value, so normalize_column returns a literal here.
                if (left is ColumnReference && right is Literal) {
                    right = normalize_column((ColumnReference) left, (Literal)right);
                } else if (left is Literal && right is ColumnReference) {
                    left = normalize_column((ColumnReference) right, (Literal)left);
                }

                // A changed predicate is returned directly without going through
                // base.RewritePredicate. The modifier of the original is carried over.
                if (left != d.GetLeft() || right != d.GetRight()) {
                    return new Binary(left, d.GetOperator(), d.GetModifier(), right);
                }
            }

            return base.RewritePredicate(r);
        }

        /// <summary>
        /// Works in two modes. Given a value (predicate use), it returns the literal, replaced when
        /// normalization changed its text. Given a null value (assignment use), it takes the
        /// column's operand if that is a Literal and returns the column. The column is rebuilt
        /// around the new literal when the text changed, keeping the alias only when
        /// column.IsNullable() is true. Parameters and Null-kind constants are never changed.
        /// </summary>
        private Expression normalize_column(ColumnReference column, Literal value) {
            bool send_line_on_value_modification = true;
            ConstantInfo orig;

            if (value == null) {
                if (column.GetOperand() is Literal) {
                    value = (Literal)column.GetOperand();
                }
                
                send_line_on_value_modification = false;
            }

            if (value != null && !value.IsParameter()) {
                orig = value.GetDataType();
                if (orig != null && orig.GetKind() != LiteralKind.Null) {
                    System.Globalization.CultureInfo work_info = config.GetSettings().GetCulture();
                    // Default
                    System.Globalization.CultureInfo web_info = System.Globalization.CultureInfo.InvariantCulture;
                    
                    object world = orig.GetValue();
                    
                    String fixed_value = null;
                    if (world is String) {
                        // Bit normalization runs first, and only when AllowNormalizeBitAsBool is
                        // set. Culture conversion is tried only when it produced nothing.
                        if (config.GetBool("AllowNormalizeBitAsBool", false)) { fixed_value = NormalizeBit(column.GetName(), orig.GetKind(), (String) world); }
                        if (fixed_value == null) {
                            // Number literals are re-expressed only when the configured culture
                            // differs from the invariant one. The column's table is found through
                            // the column's table alias in the current node.
                            if (IsNumber(orig.GetKind()) && !SameCulture(work_info, web_info)) {
                                SqlTable schema = CurrentNode.MatchTable(column.GetTable() == null ? null : column.GetTable().GetAlias());
                                FieldSource metadata = config.GetFieldSources(CurrentNode).Get(schema.GetName().ToLower());
                                // Note the argument order: the text is parsed with the invariant
                                // culture and formatted with the configured one. For example,
                                // "1.5" becomes "1,5" under a culture that uses a comma as decimal
                                // separator.
                                fixed_value = FormatForColumn(metadata, column.GetName(), (string) world, web_info, work_info);
                            }
                        }
                    } 


                    // A new literal is made only when the text actually differs. It keeps the
                    // original literal kind and records the configured culture.
                    if(fixed_value!=null && !((String) world).Equals(fixed_value))
                    {

                       value = new Literal(null, new ConstantInfo(orig.GetKind(), fixed_value, work_info));
                       if (send_line_on_value_modification)
                        {
                            return value;
                        }
                        else if (column.IsNullable())
                        {
                            return new ColumnReference(
                                column.GetTable(),
                                column.GetName(),
                                column.GetAlias(),
                                value);
                        }
                        else
                        {
                            return new ColumnReference(
                                column.GetTable(),
                                column.GetName(),
                                value);

                        }
                    }
                }
            }

            if (send_line_on_value_modification)
            {
                return value;
            }

            return column;
        }

        /// <summary>
        /// Two null cultures count as equal; otherwise CultureInfo.Equals decides.
        /// </summary>
        private bool SameCulture(System.Globalization.CultureInfo info, System.Globalization.CultureInfo info1) {
            if (info == null) {
                return info1 == null;
            }

            return info.Equals(info1);
        }

        /// <summary>
        /// Reformats a numeric value for a double or decimal column in the target culture.
        /// </summary>
        /// <param name="metadata">Server metadata of columns.</param>
        /// <param name="column">Current column name</param>
        /// <param name="description">Current value</param>
        /// <param name="format_target_of_column">Culture the value is written in.</param>
        /// <param name="format_of_value">Culture to format the value in.</param>
        /// <returns>Print-String on the fixed format.</returns>
        private String FormatForColumn(FieldSource metadata, string column, string description, System.Globalization.CultureInfo format_target_of_column, System.Globalization.CultureInfo format_of_value) {
            // Empty text, missing metadata or metadata with no columns return the text unchanged.
            if(description != null && description.Length != 0 && metadata != null && metadata.GetColumnCount() > 0)
            {
                String rt = description;

                // Default code used when the column is not in the metadata. It matches neither
                // branch below, so the text is returned as is.
                int type = 16;
                
                if (metadata.HasColumn(column))
                {
                    try
                    {
                        type = metadata.GetDataType(column);
                    }
                    catch (System.Exception)
                    {
                        // If the column's type cannot be read, the text is returned unchanged.
                        return rt;
                    }
                }

                if (type == 8)
                {
                    try
                    {
                        System.IFormatProvider format_provider = format_target_of_column.NumberFormat;
                        
                        // Parse failures are swallowed and leave rt as the original text. The same
                        // holds in the decimal branch.
                        double ds = Double.Parse(description, format_provider);

                        rt = FormatDouble(ds, format_of_value);
                    }
                    catch (System.Exception)
                    {
                    
                    }
                }
                else if (type == 7)
                {
                    try
                    {
                        System.IFormatProvider format_provider = format_target_of_column.NumberFormat;
                       
                        decimal db = Decimal.Parse(rt, format_provider);

                        rt = FormatDecimal(db, format_of_value);
                    }
                    catch (System.Exception)
                    {
                    
                    }
                }

                return rt;
            }

            return description;
        }

        /// <summary>
        /// Returns "false" for 0 and "true" for 1, provided the literal is of Number kind and the
        /// column appears with data type code 3 in the metadata from SetColumnMetadata. Every other
        /// case returns null, including lookup or conversion exceptions and values such as 2, so
        /// the caller falls back to culture conversion.
        /// </summary>
        private string NormalizeBit(string column, LiteralKind type, string value) {
            if (type != LiteralKind.Number) {
                return null;
            }
            
            FieldSource table_metadata = this.columns == null ? new FieldSource() : new FieldSource(this.columns);
            
            if (!table_metadata.HasColumn(column)) {
                return null;
            }

            try {
                if (table_metadata.GetDataType(column) != 3) {
                    return null;
                }
            } catch (System.Exception) {
                return null;
            }

            int n;

            try {
                // Compare.ToInt32 gets -1 as its fallback argument, which matches neither accepted
                // value.
                n = Compare.ToInt32(value, -1);
            } catch (System.Exception) {
                return null;
            }

            if (n == 0)
            {
                return "false";
            }
            else if (n == 1)
            {
                return "true";
            }

            return null;
        }

        private static bool IsNumber(LiteralKind type) {
            if (type == LiteralKind.Number) {
                return true;
            }

            return false;
        }

        /**
        * Format a double.
        * @param to_format The double to format.
        * @return The formatted double.
        */
        public static String FormatDouble(double to_format, System.Globalization.CultureInfo format) {
            // Default Double.ToString format, using the number conventions of the given culture.
            return to_format.ToString(format);
        }

        /**
          * Format a decimal.
          * @param to_format The decimal to format.
          * @return The formatted decimal.
          */
        public static String FormatDecimal(decimal to_format, System.Globalization.CultureInfo format) {
            return to_format.ToString(format);
        }
    }
}
