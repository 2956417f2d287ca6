/*
 * Turns a query's condition tree into a Google Sheets query string for the GSheetCriteria pseudo
 * column. GetCustomColumns adds that column to the base list. GetWhereClause asks BuildCriteria
 * first and falls back to the base clause for any other column or when no criteria text results.
 * BuildCriteria walks the condition with the recursive AppendCondition and trims the outermost
 * parentheses.
 */
using System;

using MelmeTro;

namespace App.Models
{
	internal class CriteriaBuilder : SV
	{
		
		public CriteriaBuilder()
		{
		}
		
		public override UdM<string> GetCustomColumns()
		{
			var columns = base.GetCustomColumns();
			columns.Add(CriteriaColumn);
			var result = columns;
			return result;
		}
		
		public override string GetWhereClause(string column, Vb query)
		{
			string result, criteria = BuildCriteria(column, query);
			
			bool hasCriteria = criteria != null && criteria.Length > 0;
			
			if (!hasCriteria)
			{
				criteria = base.GetWhereClause(column, query);
			}
			
			result = criteria;
			return result;
		}
		
		private string BuildCriteria(string column, Vb query)
		{
			// Any column other than GSheetCriteria returns an empty string, which makes
			// GetWhereClause use the base clause.
			var check = StringSplitter.B(column, CriteriaColumn);
			
			if (check)
			{
				var columns = query.U;
				var builder = new DescriptionBuilder();
				check = query.H != null && query.H.O() != null && query.H.O().bdw != null;
				
				if (check)
				{
					AppendCondition(query.H.O().bdw, builder, query.d, columns, query.H.O().d);
				}
				
				var criteria = builder.ToString();
				// AppendCondition wraps every node in parentheses, so the first and last
				// characters are dropped: "((x) AND (y))" becomes "(x) AND (y)".
				check = criteria.Length <= 2;
				
				if (!check)
				{
					criteria = StringSplitter.e(criteria, 1, criteria.Length - 1);
				}
				
				var result = criteria;
				return result;
			}
			else
			{
				var empty = "";
				return empty;
			}
		}
		
		private static void AppendCondition(PI condition, DescriptionBuilder builder, UdM<VC> parameters, UdM<UER> columns, UdM<PF> columnMappings)
		{
			// Py nodes are binary AND/OR nodes handled recursively; every other node is cast to a
			// Pw comparison.
			var check = !(condition is Py);
			
			if (!check)
			{
				var binary = (Py)condition;
				builder.EP("(");
				AppendCondition(binary.i, builder, parameters, columns, columnMappings);
				builder.EP(" ");
				
				// Connectives other than And and Or add nothing between the two operands.
				switch (binary.j)
				{
					case TU.And:
						builder.EP("AND ");
						break;
					case TU.Or:
						builder.EP("OR ");
						break;
				}
				
				AppendCondition(binary.B, builder, parameters, columns, columnMappings);
				builder.EP(")");
			}
			else
			{
				var comparison = (Pw)condition;
				
				var columnName = comparison.A.J;
				
				var mappings = columnMappings.e();
				
				try
				{
					// The loop does not stop at a match, so when several mappings share the name
					// the last one wins.
					while (mappings.MoveNext())
					{
						var mapping = mappings.Current;
						check = !mapping.l.Equals(columnName);
						
						if (!check)
						{
							columnName = mapping.C;
						}
						
					}
				}
				finally
				{
					if (mappings != null)
					{
						((IDisposable)mappings).Dispose();
					}
				}
				
				builder.EP("(");
				check = !StringSplitter.B(columnName, "_id");
				
				// A column named _id is written as id; all other names go out lower-cased.
				if (!check)
				{
					builder.EP("id");
				}
				else
				{
					builder.EP(columnName.ToLower());
				}
				
				check = !comparison.bee.ToUpper().Equals("IS");
				
				if (!check)
				{
					throw ErrorFactory.i("GSheets Exception", "The IS operator is not currently supported.", new object[]{});
				}
				
				check = !comparison.bee.ToUpper().Equals("IN");
				
				if (!check)
				{
					throw ErrorFactory.i("GSheets Exception", "The IN operator is not support by Google Spreadsheets.", new object[]{});
				}
				
				builder.EP(" ").EP(comparison.bee.ToUpper()).EP(" ");
				var valueText = "";
				var value = comparison.j;
				// A parameter with a non-null value is rebuilt as a Td typed as a number, unless
				// the matching column's SystemDataType is string, which is also the type used when
				// no column matches.
				check = comparison.j.i() && parameters != null;
				
				if (check)
				{
					var parameter = VU.Y(parameters, comparison.j.J);
					check = parameter != null && parameter.Y != null;
					
					if (check)
					{
						var valueType = Ty.String;
						var dataType = "string";
						
						var columnEnumerator = columns.e();
						
						try
						{
							while (columnEnumerator.MoveNext())
							{
								var columnInfo = columnEnumerator.Current;
								check = columnInfo.EG("ColumnName") != null && URZ.X(columnInfo.EG("ColumnName"), columnName);
								
								if (check)
								{
									dataType = columnInfo.EG("SystemDataType").ToLower();
									break;
								}
								
							}
						}
						finally
						{
							if (columnEnumerator != null)
							{
								((IDisposable)columnEnumerator).Dispose();
							}
						}
						
						check = dataType.Equals("string");
						
						if (!check)
						{
							valueType = Ty.Number;
						}
						
						value = new Td((string)parameter.Y, valueType);
					}
				}
				
				check = !value.i();
				
				if (!check)
				{
					valueText = value.J;
				}
				else
				{
					valueText = TF.O(value);
					// Formatted string values longer than two characters have their first and last
					// characters replaced by double quotes.
					check = valueText.Length <= 2 || !(value.N == Ty.String);
					
					if (!check)
					{
						valueText = "\"" + StringSplitter.e(valueText, 1, valueText.Length - 1) + "\"";
					}
				}
				
				// Empty, null or '' values are rejected rather than emitted.
				check = !ValidationHelper.dn(valueText) && !valueText.Equals("''");
				
				if (!check)
				{
					throw ErrorFactory.i("GSheets Exception", "Null or empty values are not supported in the WHERE clause.", new object[]{});
				}
				
				builder.EP(valueText);
				builder.EP(")");
			}
			
		}
		
		private static string CriteriaColumn = "GSheetCriteria";
	}
}
