/*
 * Adjusts literals that are compared with or assigned to columns so their text fits the
 * connection's culture and, when allowed, bit columns. In a comparison, a left operand accepted by
 * QueryParser.B is first rebuilt with a kind chosen from its raw value. CoerceValue then pairs the
 * column side with the literal side; assignments pass the column alone, and its referenced
 * RowMatch supplies the literal. Bit normalization reads only the descriptors given to
 * SetColumnMetadata.
 */
using System;
using System.Globalization;

namespace QueryRewriting
{
	internal class TypeCoercionRewriter : BaseRewriter
	{
		private readonly ConfigSource config;
		private ColumnDescriptor[] columnMetadata;

		public TypeCoercionRewriter(ConfigSource configSource)
		{
			config = configSource;
		}

		public void SetColumnMetadata(ColumnDescriptor[] columns)
		{
			columnMetadata = columns;
		}

		protected override NamedReference Rewrite(NamedReference reference)
		{
			if (currentStep == BindingContext.Assignment && reference is NamedExpression)
			{
				NamedExpression expression = (NamedExpression)reference;
				// Only assignments whose expression holds a referenced node are coerced, and the
				// result replaces the whole reference.
				if (expression.GetReferencedNode() != null)
				{
					return (NamedReference)(object)CoerceValue(expression, (RowMatch)null);
				}
			}
			return base.Rewrite(reference);
		}

		protected override TableRef Rewrite(TableRef condition)
		{
			if (condition is ComparisonExpression)
			{
				ComparisonExpression comparison = (ComparisonExpression)condition;
				SchemaNode left = comparison.D();
				SchemaNode right = comparison.L();
				if (QueryParser.B(left))
				{
					RowMatch literal = (RowMatch)(object)left;
					if (literal != null)
					{
						LiteralValue value = literal.GetSqlValue();
						// The kind comes from the raw value: null gives LiteralValue.k(), a value
						// DataTypeConverter.Y accepts becomes Number, a bool becomes Boolean, and
						// anything else becomes String. Each non-null case carries value.W(null)
						// as its text.
						object raw = value.N();
						if (raw == null)
						{
							left = new RowMatch(LiteralValue.k());
						}
						else
						{
							if (DataTypeConverter.Y(raw))
							{
								left = new RowMatch(LiteralKind.Number, value.W(null));
							}
							else
							{
								if (raw is bool)
								{
									left = new RowMatch(LiteralKind.Boolean, value.W(null));
								}
								else
								{
									left = new RowMatch(LiteralKind.String, value.W(null));
								}
							}
						}
					}
				}
				// Whichever side is the column drives coercion of the other; two columns or two
				// literals are not coerced.
				if (left is NamedExpression && right is RowMatch)
				{
					right = CoerceValue((NamedExpression)(object)left, (RowMatch)(object)right);
				}
				else
				{
					if (left is RowMatch && right is NamedExpression)
					{
						left = CoerceValue((NamedExpression)(object)right, (RowMatch)(object)left);
					}
				}
				// A reference comparison detects any rebuilt operand. A rebuilt left literal alone
				// is enough to return a new ComparisonExpression, which skips base.Rewrite.
				if (left != comparison.D() || right != comparison.L())
				{
					TableRef rewritten = new ComparisonExpression(left, comparison.W(), comparison.N(), right);
					return rewritten;
				}
			}
			return base.Rewrite(condition);
		}

		private SchemaNode CoerceValue(NamedExpression column, RowMatch literal)
		{
			// literalOnly stays true when a comparison supplies the literal, so the coerced
			// literal is returned. For assignments the literal comes from the column, and the
			// column is rebuilt around it.
			bool literalOnly = true;
			if (literal == null)
			{
				if (column.GetReferencedNode() is RowMatch)
				{
					literal = (RowMatch)(object)column.GetReferencedNode();
				}
				literalOnly = false;
			}
			// Literals for which C() holds, and null-kind values, come back untouched.
			if (literal != null && !literal.C())
			{
				LiteralValue value = literal.GetSqlValue();
				if (value != null && value.r() != LiteralKind.Null)
				{
					CultureInfo culture = config.CreateAuthFlags().L();
					CultureInfo invariant = CultureInfo.InvariantCulture;
					object raw = value.N();
					string normalized = null;
					if (raw is string)
					{
						if (config.GetBoolSetting("AllowNormalizeBitAsBool", false))
						{
							normalized = NormalizeBitValue(column.GetName(), value.r(), (string)raw);
						}
						// Number literals reach NormalizeNumber only when the bit step produced
						// nothing and the connection culture differs from the invariant culture.
						if (normalized == null && IsNumberKind(value.r()) && !CulturesEqual(culture, invariant))
						{
							MappingSpec table = currentNode.ResolveObjectByName(column.GetOwner() == null ? null : column.GetOwner().v());
							ColumnMapping columns = config.lO(currentNode).t(table.M().ToLower());
							// Text is parsed with the invariant culture and formatted with the
							// connection culture; for example, "1.5" becomes "1,5" when that
							// culture is de-DE.
							normalized = NormalizeNumber(columns, column.GetName(), (string)raw, invariant, culture);
						}
					}
					// An unchanged result keeps the original literal or column, so no new node is
					// built.
					if (normalized != null && !((string)raw).Equals(normalized))
					{
						literal = new RowMatch((string)null, new LiteralValue(value.r(), normalized, culture));
						if (literalOnly)
						{
							return literal;
						}
						if (column.IsDelimited())
						{
							return new NamedExpression(column.GetOwner(), column.GetName(), column.GetAlias(), (SchemaNode)literal);
						}
						return new NamedExpression(column.GetOwner(), column.GetName(), (SchemaNode)literal);
					}
				}
			}
			if (literalOnly)
			{
				return literal;
			}
			return column;
		}

		private bool CulturesEqual(CultureInfo first, CultureInfo second)
		{
			// Two nulls count as equal; otherwise CultureInfo.Equals decides.
			if (first == null)
			{
				return second == null;
			}
			return first.Equals(second);
		}

		private string NormalizeNumber(ColumnMapping columns, string columnName, string text, CultureInfo sourceCulture, CultureInfo targetCulture)
		{
			// Null or empty text, a null mapping, or a mapping whose j() is not positive leaves
			// the text as is.
			if (!(text != null && text.Length > 0 && columns != null && columns.j() > 0))
			{
				return text;
			}
			string result = text;
			// Code 16 remains when q does not find the column, and then neither parse branch runs.
			// An exception from i returns the text unchanged.
			int dataType = 16;
			if (columns.q(columnName))
			{
				try
				{
					dataType = columns.i(columnName);
				}
				catch (Exception)
				{
					return result;
				}
			}
			// Code 8 is re-read as double and code 7 as decimal; a parse failure keeps the
			// original text.
			if (dataType == 8)
			{
				try
				{
					NumberFormatInfo format = sourceCulture.NumberFormat;
					double number = double.Parse(text, format);
					result = FormatDouble(number, targetCulture);
				}
				catch (Exception)
				{
				}
			}
			else
			{
				if (dataType == 7)
				{
					try
					{
						NumberFormatInfo format = sourceCulture.NumberFormat;
						decimal number = decimal.Parse(result, format);
						result = FormatDecimal(number, targetCulture);
					}
					catch (Exception)
					{
					}
				}
			}
			return result;
		}

		private string NormalizeBitValue(string columnName, LiteralKind kind, string text)
		{
			if (kind != LiteralKind.Number)
			{
				return null;
			}
			// Descriptors come from SetColumnMetadata, not from the connection; a null array
			// yields an empty-constructed ColumnMapping.
			ColumnMapping columns = columnMetadata == null ? (new ColumnMapping()) : (new ColumnMapping(columnMetadata));
			if (!columns.q(columnName))
			{
				return null;
			}
			try
			{
				// Only a column whose code from i is 3 qualifies. The number from nJ(text, -1)
				// then maps 0 to "false" and 1 to "true"; any other value, such as 2, returns null
				// and leaves the literal alone.
				if (columns.i(columnName) != 3)
				{
					return null;
				}
			}
			catch (Exception)
			{
				return null;
			}
			int number;
			try
			{
				number = StringUtil.nJ(text, -1);
			}
			catch (Exception)
			{
				return null;
			}
			if (number == 0)
			{
				return "false";
			}
			if (number == 1)
			{
				return "true";
			}
			return null;
		}

		private static bool IsNumberKind(LiteralKind kind)
		{
			if (kind != LiteralKind.Number)
			{
				return false;
			}
			return true;
		}

		public static string FormatDouble(double value, CultureInfo culture)
		{
			// A null format string gives the general format for the given culture.
			return value.ToString((string)null, (IFormatProvider)culture);
		}

		public static string FormatDecimal(decimal value, CultureInfo culture)
		{
			return value.ToString((string)null, (IFormatProvider)culture);
		}
	}
}
