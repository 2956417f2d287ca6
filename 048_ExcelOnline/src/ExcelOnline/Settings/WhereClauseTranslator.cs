/*
 * Translates a parsed statement into column-value maps for the connector. Before either build
 * method runs, the setters supply the statement kind, metadata table, resource, site id and flags.
 * BuildWhereValues maps lowercased column names to values from the WHERE clause. Along the way it
 * records columnCount from the matched field and, for filterable selects, collects the selected
 * real column names. BuildUpdateValues maps uppercased column names to the values from an insert
 * or update, skipping Id. GetColumnCount gives a useful value only after BuildWhereValues has
 * matched a field.
 */
using System;
using System.Linq;

namespace ExcelOnline.Settings
{
	internal class WhereClauseTranslator
	{
		private StatementKind statementKind;
		private DataTable metadata;
		private IExpression resource;
		/// <summary>
		/// Stays 0 until an equality on a filterable or Id field sets it from metadata.
		/// </summary>
		private int columnCount;
		private string siteId;
		/// <summary>
		/// Starts true, so unsupported operators are tolerated unless a caller turns this off.
		/// </summary>
		private bool allowUnsupported = true;
		private IssueList<string> selectedColumns = new IssueList<string>();
		private bool filterable = false;

		public void SetAllowUnsupported(bool b)
		{
			this.allowUnsupported = b;
		}

		public int GetColumnCount()
		{
			int result = this.columnCount;
			return result;
		}

		public void SetOperator(StatementKind b)
		{
			this.statementKind = b;
		}

		public void SetMetadataProvider(DataTable b)
		{
			this.metadata = b;
		}

		public void SetResource(IExpression b)
		{
			this.resource = b;
		}

		public ColumnNameGenerator BuildWhereValues()
		{
			ColumnNameGenerator values = new ColumnNameGenerator();
			// Insert statements have no WHERE clause, so they leave the map empty.
			bool flag = this.statementKind == StatementKind.Select || this.statementKind == StatementKind.Delete || this.statementKind == StatementKind.Update;
			if (flag)
			{
				this.TranslateCondition((IExpression2)this.resource.wY(), values);
			}
			// Column selection is collected only for Select statements with filterable set.
			flag = this.filterable && this.statementKind == StatementKind.Select;
			if (flag)
			{
				this.CollectSelectedColumns(this.resource.wT());
			}
			return values;
		}

		private void CollectSelectedColumns(ColumnCollection<ColumnEntry> b)
		{
			ColumnEnumerator<ColumnEntry> enumerator = b.H();
			try
			{
				while (enumerator.MoveNext())
				{
					ColumnEntry current = enumerator.Current;
					// An IArrayAccess entry adds every metadata field's real name and ends the
					// loop, ignoring any entries after it.
					bool flag = current is IArrayAccess;
					if (flag)
					{
						FieldDescriptor[] fields = this.metadata.G();
						for (int i = 0; i < fields.Length; i++)
						{
							this.AddSelectedColumn(fields[i].pU("OTHER:REALNAME"));
						}
						return;
					}
					string text = current.n();
					// Other entries are looked up by name in the metadata to get their
					// OTHER:REALNAME.
					this.AddSelectedColumn(this.metadata.Na(text, "OTHER:REALNAME"));
				}
			}
			finally
			{
				bool flag2 = enumerator != null;
				if (flag2)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		private void AddSelectedColumn(string b)
		{
			// Duplicates and any value that ValueHelper.kV accepts are not added.
			bool flag = ValueHelper.kV(b) || this.selectedColumns.Contains(b);
			if (!flag)
			{
				this.selectedColumns.Add(b);
			}
		}

		protected internal ColumnNameGenerator BuildUpdateValues()
		{
			ColumnNameGenerator values = new ColumnNameGenerator();
			bool flag = this.statementKind == StatementKind.Insert || this.statementKind == StatementKind.Update;
			if (flag)
			{
				ColumnCollection<ColumnEntry> columns = this.resource.wT();
				bool flag2 = columns != null;
				if (flag2)
				{
					ColumnEnumerator<ColumnEntry> enumerator = columns.H();
					try
					{
						while (true)
						{
							flag2 = enumerator.MoveNext();
							if (!flag2)
							{
								break;
							}
							ColumnEntry current = enumerator.Current;
							string text = current.n();
							// The Id column is never written; other keys are uppercased, so SET
							// name = 'x' becomes NAME.
							flag2 = NameUtil.k(text, "Id");
							if (!flag2)
							{
								try
								{
									values.o(text.ToUpper(), current.X().X(""));
								}
								catch (Exception ex)
								{
									throw new ConnectorException("500", ValueHelper.Wg(ex));
								}
							}
						}
					}
					finally
					{
						bool flag3 = enumerator != null;
						if (flag3)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			}
			return values;
		}

		private void TranslateCondition(IExpression2 b, ColumnNameGenerator c)
		{
			bool flag = b == null;
			if (!flag)
			{
				flag = (b is IBinaryExpression);
				if (flag)
				{
					IBinaryExpression binary = (IBinaryExpression)b;
					// An AND is split into its two sides only when ValueHelper.Iv matches the site
					// id against "sharepointsites"; any other binary expression adds no values.
					flag = (ValueHelper.Iv("sharepointsites", this.siteId) && binary.L() == LFq.And);
					if (flag)
					{
						this.TranslateCondition(((IBinaryExpression)b).k(), c);
						this.TranslateCondition(((IBinaryExpression)b).R(), c);
					}
					// This runs only when the AND split did not apply, so turning off unsupported
					// operators rejects the binary expressions left unhandled.
					flag = !flag && !this.allowUnsupported;
					if (flag)
					{
						throw new ConnectorException("500", binary.L().ToString() + "operator is not supported in the WHERE clause");
					}
				}
				else
				{
					flag = (b is IComparisonExpression);
					if (flag)
					{
						IComparisonExpression comparison = (IComparisonExpression)b;
						string op = comparison.P();
						gdI columnTarget = new gdI();
						gdc valueTarget = new gdI();
						// A comparison that QueryRewriter.q cannot resolve into a column and a
						// value is skipped without error.
						flag = !QueryRewriter.q(comparison, columnTarget, valueTarget, this.metadata, comparison.A(), null);
						if (!flag)
						{
							FieldDescriptor field = columnTarget.IM();
							// For the worksheets resource, workbookid also accepts IN, whose
							// values x and y are stored as "x,y".
							flag = this.resource.u().ToLower().Equals("worksheets");
							if (flag)
							{
								string text = field.f().ToLower();
								flag = text.Equals("workbookid");
								if (flag)
								{
									flag = op.Equals("=");
									if (flag)
									{
										c.o(text, valueTarget.IF());
									}
									else
									{
										flag = op.ToLower().Equals("in");
										if (flag)
										{
											IssueList<string> items = valueTarget.II();
											TextWriter builder = new TextWriter();
											RuleEnumerator<string> enumerator = items.k();
											try
											{
												while (enumerator.MoveNext())
												{
													string current = enumerator.Current;
													builder.Us((builder.A() == 0) ? current : ("," + current));
												}
											}
											finally
											{
												bool flag3 = enumerator != null;
												if (flag3)
												{
													((IDisposable)enumerator).Dispose();
												}
											}
											c.o(text, builder.ToString());
										}
									}
								}
							}
							// This check also runs for workbookid, so an equality there can store
							// the same key again below.
							flag = op.Equals("=");
							if (flag)
							{
								// Only fields flagged other:filterable, or the Id column, are
								// mapped; other equalities are dropped.
								bool flag2 = ValueHelper.IP(field.pU("other:filterable"), false) || ValueHelper.Iv(field.f(), "Id");
								if (flag2)
								{
									c.o(field.f().ToLower(), valueTarget.IF());
									// columnCount follows the last mapped field and is -1 when
									// ValueHelper.IN falls back.
									this.columnCount = ValueHelper.IN(field.pU("other:columncount"), -1);
								}
							}
							else
							{
								// A non-equality operator always fails for Delete, Update or
								// Insert; for Select it fails only when allowUnsupported is false.
								flag = !this.statementKind.Equals(StatementKind.Select);
								if (!flag)
								{
									flag = this.allowUnsupported;
									if (!flag)
									{
										throw ErrorMessages.CreateError("500", "[{0}] statement supports only equal(=) operator.", new object[]
										{
											QueryRewriter.Lo(this.statementKind)
										});
									}
								}
								else
								{
									throw ErrorMessages.CreateError("500", "[{0}] statement supports only equal(=) operator.", new object[]
									{
										QueryRewriter.Lo(this.statementKind)
									});
								}
							}
						}
					}
				}
			}
		}

		public void SetSiteId(string b)
		{
			this.siteId = b;
		}

		public IssueList<string> GetSelectedColumns()
		{
			IssueList<string> result = this.selectedColumns;
			return result;
		}

		public void SetFilterable(bool b)
		{
			this.filterable = b;
		}
	}
}
