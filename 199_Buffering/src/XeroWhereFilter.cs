using System;

namespace Buffering
{
	/// <summary>
	/// Builds the Where and ModifiedAfter filters of the Xero API from the query conditions.
	/// </summary>
	internal class XeroWhereFilter : BaseFilterProvider
	{
		public override ItemList<string> GetFilterKeys()
		{
			var actionCols = base.GetFilterKeys();

			actionCols.Add(whereColumn);
			actionCols.Add(modifiedAfterColumn);

			return actionCols;
		}

		/// <summary>
		/// Falls back to the base filter when neither Where nor ModifiedAfter produces a condition.
		/// </summary>
		public override string ResolveFilter(string connection, FilterContext indep)
		{
			var condition = StringCondition(connection, indep);

			if ((condition == null) || (condition.Length <= 0))
			{
				condition = base.ResolveFilter(connection, indep);
			}

			return condition;
		}

		private string StringCondition(string connection, FilterContext independantValues)
		{
			ItemList<NameValueSet> countColumns = independantValues.q;

			if (StringHelper.n(connection, whereColumn))
			{
				var buff = new TextBuffer();

				if ((independantValues.C != null) && (independantValues.C.w() != null) && (((ExpressionHolder)independantValues.C.w()).g != null))
				{
					// UpdatedDateUTC comparisons are removed from the tree first, since they go to
					// ModifiedAfter rather than Where.
					QueryNode backToSource = fromI(((ExpressionHolder)independantValues.C.w()).g, null, independantValues.F);

					binaryF(backToSource, buff, independantValues.F, countColumns, independantValues.A);
				}

				var where = buff.ToString();

				if (StringListSplitter.WR(where) == false)
				{
					var wh = "(" + where + ")";

					return wh;
				}
			}
			else if (StringHelper.n(connection, modifiedAfterColumn))
			{
				var buff = new TextBuffer();

				if ((independantValues.C != null) && (independantValues.C.w() != null) && (((ExpressionHolder)independantValues.C.w()).g != null))
				{
					fromI(((ExpressionHolder)independantValues.C.w()).g, buff, independantValues.F);
				}

				var limit = buff.ToString();

				return limit;
			}

			return "";
		}

		/// <summary>
		/// Builds a Xero API recognized condition for Strings, DateTimes and other values.
		/// </summary>
		/// <param name="root">the root condition element</param>
		/// <param name="buff">the condition </param>
		/// <param name="params">the SQL values if any</param>
		/// <param name="columnSet">the columns to build the condition part for</param>
		private void binaryF(QueryNode root, TextBuffer buff, ItemList<ColumnValue> @params, ItemList<NameValueSet> columnSet, QueryOptions callback)
		{
			if (root == null)
			{
				return ;
			}

			if (root is LogicalQueryNode)
			{
				LogicalQueryNode rootOp = (LogicalQueryNode)root;
				buff.CB("(");
				int cursor = buff.I();

				binaryF(rootOp.k, buff, @params, columnSet, callback);

				// skip empty branches
				if (cursor != buff.I())
				{
					switch (rootOp.r)
					{
						case LogicalOperator.And:
						buff.CB(" AND ");
						break;
						case LogicalOperator.Or:
						buff.CB(" OR ");
						break;
					}
				}

				cursor = buff.I();

				binaryF(rootOp.Y, buff, @params, columnSet, callback);
				buff.CB(")");
			}
			else if (root is ComparisonQueryNode)
			{
				ComparisonQueryNode cNode = (ComparisonQueryNode)root;

				string columnName = cNode.s.C;

				string columnAlias = "";

				string type = "string";
				bool required = false;

				// walk each columnSet and test to see if this is a required field, gather it's datatype, xPath, and non-alias columns...
				using (ItemEnumerator<NameValueSet> columns = columnSet.S())
				{
					NameValueSet column;

					while (columns.MoveNext())
					{
						column = columns.get_Current();

						string column2 = column.aJ("ColumnName");

						if (StringHelper.n(column2, columnName))
						{
							columnAlias = StringListSplitter.XI(column.aJ("other:xPath"), "");

							if (StringListSplitter.WR(columnAlias))
							{
								columnAlias = column2;
							}
							// trap line item columns; the Xero API cannot filter on them
							else if (columnAlias.Contains("LineItems/") || columnAlias.Contains("JournalLines/"))
							{
								throw new XeroAdoException("XeroQueryItemImpl", "The Xero API does not support filtering results on line items or journal line items.");
							}

							type = column.aJ("DataType").ToLower();
							required = StringListSplitter.Xc(column.aJ("Required"), false);

							break;
						}
					}
				}

				// Now convert / to dots...
				columnAlias = StringListSplitter.U(columnAlias, "_", ".");
				columnAlias = StringListSplitter.U(columnAlias, "/", ".");

				var wh = new TextBuffer();
				string oper = cNode.bgd;

				// Handle the case for required columns, no need to test for null when populated...
				if (!required)
				{
					wh.CB("(" + columnAlias + "!=null) AND (");
				}

				wh.CB(columnAlias);

				if (type.Equals("string"))
				{
					if (StringHelper.n(oper, "="))
					{
						wh.CB("==");
					}
					else if (StringHelper.n(oper, "!=") || StringHelper.n(oper, "<>"))
					{
						wh.CB("!=");
					}
					else if (StringHelper.n(oper, "LIKE"))
					{
						// handled in handleValue...
					}
					else
					{
						throw new XeroAdoException("XeroQueryItemImpl", "Invalid operator (" + oper + ") for type String: " + columnName);
					}

					wh.CB(handleValue(cNode, @params));
				}
				else if (type.Equals("datetime"))
				{
					if (StringHelper.n(oper, "="))
					{
						wh.CB("==");
					}
					else if (StringHelper.n(oper, "!=") || StringHelper.n(oper, "<>"))
					{
						wh.CB("!=");
					}
					else if (StringHelper.n(oper, ">"))
					{
						wh.CB(">");
					}
					else if (StringHelper.n(oper, "<"))
					{
						wh.CB("<");
					}
					else if (StringHelper.n(oper, ">="))
					{
						wh.CB(">=");
					}
					else if (StringHelper.n(oper, "<="))
					{
						wh.CB("<=");
					}
					else
					{
						throw new XeroAdoException("XeroQueryItemImpl", "Invalid operator (" + oper + ") for type Datetime: " + columnName);
					}

					wh.CB(handleDate(cNode, @params));
				}
				else
				{
					if (StringHelper.n(oper, "="))
					{
						wh.CB("==");
					}
					else if (StringHelper.n(oper, "!=") || StringHelper.n(oper, "<>"))
					{
						wh.CB("!=");
					}
					else if (StringHelper.n(oper, ">"))
					{
						wh.CB(">");
					}
					else if (StringHelper.n(oper, "<"))
					{
						wh.CB("<");
					}
					else if (StringHelper.n(oper, ">="))
					{
						wh.CB(">=");
					}
					else if (StringHelper.n(oper, "<="))
					{
						wh.CB("<=");
					}
					else
					{
						throw new XeroAdoException("XeroQueryItemImpl", "Invalid operator (" + oper + ") for type " + type + ": " + columnName);
					}

					wh.CB(handleBool(cNode, @params));
				}

				if (!required)
				{
					wh.CB(")");
				}

				buff.CB("(" + wh + ")");
			}
		}

		/// <summary>
		/// Returns the literal value of a comparison, substituting parameters and stripping quotes.
		/// </summary>
		/// <param name="cNode">the node to parse (expected to be a CompOp)</param>
		/// <param name="params">the extra parameters, use these to substitute values from cNode</param>
		/// <returns>the value of the condition node</returns>
		private static string handleBool(ComparisonQueryNode cNode, ItemList<ColumnValue> @params)
		{
			QueryValue value = cNode.bge;

			// A parameter marker is replaced by the bound parameter value when one is found.
			if ((cNode.bge.g()) && (@params != null))
			{
				var column = ColumnLookup.S(@params, cNode.bge.C);

				if ((column != null) && (column.U != null))
				{
					ValueKind bool2 = ValueKind.Boolean;

					value = new QueryValue(column.U.ToString(), bool2);
				}
			}

			var find = value.C;

			// if not writing a parameter; then strip the quotes from strings
			if ((find.StartsWith("\'") && find.EndsWith("\'")) || (find.StartsWith("\"") && find.EndsWith("\"")))
			{
				find = find.Substring(1, find.Length - 2);
			}

			var val = find;

			return val;
		}


		/// <summary>
		/// Builds a condition value for String columns.
		/// </summary>
		/// <param name="cNode">the node to parse (expected to be a CompOp)</param>
		/// <param name="params">the extra parameters, use these to substitute values from cNode</param>
		/// <returns>the built condition node</returns>
		private static string handleValue(ComparisonQueryNode cNode, ItemList<ColumnValue> @params)
		{
			var value = handleBool(cNode, @params);

			var oper = cNode.bgd;

			// Handle LIKE default Xero API behavior; and also Like '%x%', '%x', 'x%' for the Xero API
			if (StringHelper.n(oper, "LIKE"))
			{
				var c1 = value.StartsWith("%");
				var c2 = value.EndsWith("%");

				// All % signs are removed, not only the leading and trailing ones.
				value = StringListSplitter.U(value, "%", "");

				if (c1 && c2)
				{
					// Matches if value contains the parameter value
					// Level = '%INFO%'
					value = ".contains(\"" + value + "\")";
				}
				else if (c1)
				{
				   // Matches if value ends with the parameter value
				   // Level = '%WARN'
					value = ".endsWith(\"" + value + "\")";
				}
				else if (c2)
				{
					// Matches if value starts with the parameter value
					// Level = 'WARN%'
					value = ".startsWith(\"" + value + "\")";
				}
				else
				{
					// The else covers default end character interpretation...
					value = "==\"" + value + "\"";
				}
			}
			else
			{
				value = "\"" + value + "\"";
			}

			return value;
		}

		/// <summary>
		/// Builds a DateTime condition; converting the value to a DateTime expression, or alternatively throwing an exception.
		/// </summary>
		/// <param name="cNode">the node to parse (expected to be a CompOp)</param>
		/// <param name="params">the extra parameters, use these to substitute values from cNode</param>
		/// <returns>the built condition node</returns>
		private static string handleDate(ComparisonQueryNode cNode, ItemList<ColumnValue> @params)
		{
			var value = handleBool(cNode, @params);

			XeroDate instance = null;

			try
			{
				instance = XeroDate.w(value);
			}
			catch (XeroAdoException)
			{
				throw new XeroAdoException("XeroQueryItemImpl", "Invalid Datetime format specified in WHERE clause (" + value + ")");
			}

			// Produces the API form DateTime(yyyy, MM, dd, HH, mm, ss).
			var yyyymmdd = "DateTime(" + instance.D("yyyy, MM, dd, HH, mm, ss") + ")";

			return yyyymmdd;
		}


		/// <summary>
		/// Builds a ModifiedAfter value; converting the value to a date, or alternatively throwing an exception.
		/// </summary>
		/// <param name="cNode">the node to parse (expected to be a CompOp)</param>
		/// <param name="params">the extra parameters, use these to substitute values from cNode</param>
		/// <returns>the built condition node</returns>
		private static string modifiedAfterHandleDate(ComparisonQueryNode cNode, ItemList<ColumnValue> @params)
		{
			var value = handleBool(cNode, @params);

			XeroDate instance = null;

			try
			{
				instance = XeroDate.w(value);
			}
			catch (XeroAdoException)
			{
				throw new XeroAdoException("XeroQueryItemImpl", "Invalid Datetime format specified in WHERE clause (" + value + ")");
			}

			var date = instance.ToString();

			return date;
		}


		/// <summary>
		/// Returns the tree without its UpdatedDateUTC comparisons, writing their dates to buff
		/// when one is given. An AND/OR with one side removed collapses to the other side; a fully
		/// removed branch returns null.
		/// </summary>
		private QueryNode fromI(QueryNode cNode, TextBuffer buff, ItemList<ColumnValue> @params)
		{
			if (cNode == null)
			{
				return null;
			}

			if (cNode is LogicalQueryNode)
			{
				LogicalQueryNode rootOp = (LogicalQueryNode)cNode;

				if ((rootOp.r == LogicalOperator.And) || (rootOp.r == LogicalOperator.Or))
				{
					QueryNode cNode1 = fromI(rootOp.k, buff, @params);
					QueryNode cNode2 = fromI(rootOp.Y, buff, @params);

					if (cNode1 == null)
					{
						return cNode2;
					}
					if (cNode2 == null)
					{
						return cNode1;
					}

					return new LogicalQueryNode(rootOp.r, cNode1, cNode2);
				}

				return cNode.Ve();
			}
			else
			{
				ComparisonQueryNode findOp = (ComparisonQueryNode)cNode;
				
				string columnName = findOp.s.C;

				if (StringHelper.n(columnName, "UpdatedDateUTC"))
				{
					var oper = findOp.bgd;

					// ModifiedAfter can only express a lower bound, so only > and >= are accepted.
					if ((!oper.Equals(">=")) && (!oper.Equals(">")))
					{
						throw new XeroAdoException("XeroQueryItemImpl", "UpdatedDateUTC only allows searching for files that have been modified since the specified date.");
					}

					if (buff != null)
					{
						buff.CB(modifiedAfterHandleDate(findOp, @params));
					}

					return null;
				}

				return findOp.Ve();
			}
		}

		private static string modifiedAfterColumn = "ModifiedAfter";
		private static string whereColumn = "Where";
	}


	/// <summary>
	/// Creates the filter provider for the Xero API.
	/// </summary>
	internal sealed class XeroFilterFactory : ProviderFactory
	{
		public override FilterProvider CreateFilterProvider()
		{
			FilterProvider provider = new XeroFilterProxy();

			return provider;
		}
	}
}
