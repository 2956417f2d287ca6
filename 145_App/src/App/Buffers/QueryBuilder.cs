/*
 * Turns a filter tree, sort order and column list into REST request parameters. TryEvaluate walks
 * the tree through BuildFilter, which joins and, for OR, rolls back leaf output. Leaf conditions
 * reach AddFilterCondition from IsSupportedOperation. They end up in the "q" expression buffer,
 * the finder binding buffer, or directly as parameters in dei. TryAddOrder collects the sort text.
 * ComposeRequest runs afterwards: it turns the buffers into finder, q, orderBy, fields,
 * totalResults or expand parameters and expands the path template in dek. SetFinderName must come
 * before the filters are built for finder columns to map.
 */
using System;

namespace App.Buffers {
	internal class QueryBuilder : IRowCollection {
		/// <summary>
		/// Set only for date-parse failures in TryEvaluate, and rethrown by DataProvider.Execute.
		/// </summary>
		public Exception LastError;
		/// <summary>
		/// Conditions each end in a space, and BuildFilter inserts " and " or " or " between them.
		/// </summary>
		private StringBuilderWrapper whereBuilder = new StringBuilderWrapper();
		/// <summary>
		/// Holds finder bindings, each followed by a comma. ComposeRequest drops the last comma.
		/// </summary>
		private readonly StringBuilderWrapper finderBuilder = new StringBuilderWrapper();
		private readonly StringBuilderWrapper orderBuilder = new StringBuilderWrapper();
		private bool hasFinderParam = false;
		private bool hasNullFinder = false;
		private bool wantsTotalResults = false;
		private string totalCountQuery = "";
		private string finderName = "";

		public QueryBuilder(ServiceContext context, IBindingSet bindings) : base(context, bindings) {
		}

		protected internal override void ComposeRequest() {
			// The path template comes from the "other:" annotation for the lowercased operation.
			// An operation without one is rejected with a 400 error.
			dek = this.j.yd("other:" + QueryFactory.v(dem).ToLower());
			if (StringHelper.Uh(dek)) {
				throw ErrorFactory.CreateError("400", "This Operation is not supported.");
			}
			if (dem == QueryFilter.Select) {
				if (!StringHelper.si(this.j.R(), "finders")) {
					AddParameter("onlyData", "true");
				}
				// A finder counts as explicit when a "finder" parameter exists and the template
				// fails the StringHelper.bJ test against "finder".
				bool hasExplicitFinder = dei.ContainsKey("finder") && !StringHelper.bJ(dek, "finder", true);
				// The finder parameter becomes the supplied value, a semicolon and the bindings
				// without their last comma. Value F with bindings "X," gives "F;X". This is
				// skipped when StringHelper.bJ holds between the value and the bindings.
				if (whereBuilder.S() != 0 && hasExplicitFinder && !StringHelper.bJ(((ColumnInfo)dei.U("finder")).D(), finderBuilder.ToString(), true)) {
					finderBuilder.v(finderBuilder.S() - 1);
					AddParameter("finder", ((ColumnInfo)dei.U("finder")).D() + ";" + finderBuilder.ToString());
					AddParameter("q", whereBuilder.ToString());
				} else if (whereBuilder.S() == 0 && hasExplicitFinder && !StringHelper.bJ(((ColumnInfo)dei.U("finder")).D(), finderBuilder.ToString(), true)) {
					finderBuilder.v(finderBuilder.S() - 1);
					AddParameter("finder", ((ColumnInfo)dei.U("finder")).D() + ";" + finderBuilder.ToString());
				} else if (whereBuilder.S() != 0 && !hasExplicitFinder) {
					AddParameter("q", whereBuilder.ToString());
				}

				// Only tables without a parent annotation get orderBy, totalResults and fields.
				// Child tables get expand instead.
				if (StringHelper.Uh(this.j.yd(RestDataService.ParentTableAnnotation))) {
					if (orderBuilder.S() != 0) {
						AddParameter("orderBy", orderBuilder.ToString());
					}
					ResultList2<Record> columns = del.dj();
					// A single Count column asks only for the total: totalResults=true, limit=1,
					// with the column text kept for GetTotalCountQuery.
					if (columns.L() == 1 && columns.F(0) is YQk && StringHelper.si("Count", columns.F(0).m())) {
						wantsTotalResults = true;
						AddParameter("totalResults", "true");
						AddParameter("limit", "1");
						totalCountQuery = columns.F(0).v();
					} else if ((columns.L() == 1 && !StringHelper.si(columns.F(0).m(), "*")) || columns.L() > 1) {
						StringBuilderWrapper fields = new StringBuilderWrapper();
						for (int index = 0; index < columns.L(); index++) {
							string columnName = columns.F(index).m();
							if (!StringHelper.sV(g.Gp(columnName, RestDataService.ExcludeSelectAnnotation), false)) {
								fields.sT(g.Gp(columnName, RestDataService.FilterNameAnnotation));
								fields.sT(",");
							}
						}
						fields.v(fields.S() - 1);
						AddParameter("fields", fields.ToString());
					}
				} else if (!StringHelper.Uh(this.j.yd(RestDataService.ExpandAnnotation))) {
					AddParameter("expand", this.j.yd(RestDataService.ChildApiNameAnnotation) + "," + this.j.yd(RestDataService.ExpandAnnotation));
				} else if (!StringHelper.sV(this.j.yd(RestDataService.HasStaticSelectPathAnnotation), false)) {
					AddParameter("expand", this.j.yd(RestDataService.ChildApiNameAnnotation));
				}
				// The template is expanded with the collected parameters, and encoded spaces "%20"
				// are turned into "+".
				dek = StringHelper.bg(IRowCollection.P(dei, StringHelper.ye(dek, ";"), false, false, true, false, true), "%20", "+");
			} else if (dem == QueryFilter.Insert && !StringHelper.Uh(this.j.yd(RestDataService.ParentTableAnnotation))) {
				// An insert on a child table fills the template from dej instead of dei.
				dek = StringHelper.bg(IRowCollection.P(dej, StringHelper.ye(dek, ";"), false, false, false, true, true), "%20", "+");
			} else {
				dek = StringHelper.bg(IRowCollection.P(dei, StringHelper.ye(dek, ";"), false, false, false, true, true), "%20", "+");
			}
		}

		/// <summary>
		/// The passed filter is not used; the tree comes from del.dl(). Every
		/// ConfigurationException makes the filter unhandled, but only date-parse failures are kept
		/// in LastError.
		/// </summary>
		public override bool TryEvaluate(YQX filter) {
			try {
				return BuildFilter(del.dl(), new ResultList<ColumnInfo>(), false);
			} catch (ConfigurationException ex) {
				if (StringHelper.bJ(StringHelper.As(ex), "Error parsing Date", true)) {
					LastError = ex;
				}
				return false;
			}
		}

		public override bool IsSupportedOperation(YvX op, uu column, uu value, bool negated) {
			// An operation is supported only when it is not negated, is listed in the column's
			// supported operators, and the column is filterable.
			bool supported = !negated && QueryFactory.BO(column.u.yd("other:supportedoperators"), op) && StringHelper.sV(column.u.yd(RestDataService.FilterableAnnotation), false);
			// For non-select operations, uniqId columns are recorded even when unsupported,
			// because they identify the target row.
			if (supported || (dem != QueryFilter.Select && StringHelper.bH(column.u.U(), "uniqId", true))) {
				AddFilterCondition(op, column, value);
			}
			// Static-select foreign-key uniqid columns are reported unsupported after being
			// recorded, so the caller still evaluates them itself.
			if (StringHelper.sV(this.j.yd(RestDataService.HasStaticSelectPathAnnotation), false) && StringHelper.sV(column.u.yd(RestDataService.IsForeignKeyAnnotation), false) && StringHelper.bH(column.u.U(), "uniqid", true)) {
				supported = false;
			}
			return supported;
		}

		private void AddFilterCondition(YvX op, uu column, uu value) {
			string filterValue = value.K;
			// When column.u.A() is 6, a non-empty value is reformatted into
			// RestDataService.DateTimeFormat before use.
			if (column.u.A() == 6 && !StringHelper.Uh(filterValue)) {
				filterValue = DateFormatter.Y(filterValue, false, true).bi(RestDataService.DateTimeFormat);
			}
			// Non-select operations keep conditions as parameters keyed by column.rf() and build
			// no q text.
			if (dem != QueryFilter.Select) {
				dei.I(column.rf(), new ColumnInfo(column.rf(), filterValue, op, column.u));
				return;
			}

			string filterName = column.u.yd(RestDataService.FilterNameAnnotation);
			if (StringHelper.sV(column.u.yd(RestDataService.AddAsQueryParamAnnotation), false)) {
				AddParameter(column.K, filterValue);
			} else if (StringHelper.sV(this.j.yd(RestDataService.HasStaticSelectPathAnnotation), false) && column.u.By() && (StringHelper.sV(column.u.yd(RestDataService.IsForeignKeyAnnotation), false) || StringHelper.bH(column.u.U(), "uniqid", true))) {
				string columnName = column.u.U();
				hasFinderParam = hasFinderParam || !StringHelper.sV(column.u.yd(RestDataService.IsForeignKeyAnnotation), false);
				if (StringHelper.bH(columnName, "uniqid", true)) {
					dei.I(columnName, new ColumnInfo(columnName, filterValue, YvX.EQUAL, new IBindingColumn(columnName, filterValue)));
				}
			} else if (StringHelper.si(this.j.R(), "finders")) {
				dei.I(column.K, new ColumnInfo(column.K, filterValue, YvX.EQUAL, new IBindingColumn(column.K, filterValue)));
			} else {
				if (!hasFinderParam && op == YvX.EQUAL && column.u.By() && !StringHelper.sV(column.u.yd(RestDataService.IsForeignKeyAnnotation), false)) {
					hasFinderParam = true;
				}
				// An equality on "Finder" supplies the finder value itself and marks
				// hasNullFinder.
				if (op == YvX.EQUAL && StringHelper.si("Finder", column.K)) {
					dei.I(column.K, new ColumnInfo(column.K, filterValue, YvX.EQUAL, (IBindingColumn)null));
					hasNullFinder = true;
				} else if (op == YvX.EQUAL && StringHelper.sV(column.u.yd(RestDataService.FinderColumnAnnotation), false)) {
					// Once a finder name is set, a finder column is written as a finder binding
					// under its mapped name, not into q.
					if (!StringHelper.Uh(finderName)) {
						string finderColumn = ResolveFinderColumn(column);
						finderBuilder.sT(finderColumn).sT(YQu.F(op)).sT(filterValue).sT(",");
					} else if (column.u.A() == 16 || column.u.A() == 6 || column.u.A() == 5) {
						whereBuilder.sT(filterName).sT(YQu.F(op)).sT("'").sT(filterValue).sT("' ");
					} else {
						whereBuilder.sT(filterName).sT(YQu.F(op)).sT(filterValue).sT(" ");
					}
				} else if (op == YvX.EQUAL || op == YvX.LESS_THAN || op == YvX.LESS_THAN_OR_EQUAL || op == YvX.GREATER_THAN_OR_EQUAL || op == YvX.GREATER_THAN) {
					if (column.u.A() == 16 || column.u.A() == 6 || column.u.A() == 5) {
						whereBuilder.sT(filterName).sT(YQu.F(op)).sT("'").sT(filterValue).sT("' ");
					} else {
						whereBuilder.sT(filterName).sT(YQu.F(op)).sT(filterValue).sT(" ");
					}
				} else if (op == YvX.NOT_EQUAL) {
					if (column.u.A() == 16 || column.u.A() == 6 || column.u.A() == 5) {
						whereBuilder.sT(filterName).sT("<>").sT("'").sT(filterValue).sT("' ");
					} else {
						whereBuilder.sT(filterName).sT("<>").sT(filterValue).sT(" ");
					}
				} else if (op == YvX.LIKE) {
					whereBuilder.sT(filterName).sT(" like '").sT(filterValue).sT("' ");
				} else if (op == YvX.IN || op == YvX.NOT_IN) {
					int count = 0;
					// The operator's string form, with underscores replaced by spaces, precedes a
					// parenthesised comma list. No trailing space follows the ")".
					whereBuilder.sT(filterName).sT(" " + StringHelper.bg(op + " ", "_", " ")).sT("(");
					using (ItemEnumerator<string> items = value.l.L()) {
						while (items.MoveNext()) {
							string item = items.get_Current();
							if (count != 0) {
								whereBuilder.sT(",");
							}
							if (column.u.A() == 16) {
								whereBuilder.sT("'").sT(item).sT("'");
							} else if (column.u.A() == 6 || column.u.A() == 5) {
								// Each list item is reformatted separately; filterValue is reused
								// here as a scratch variable.
								filterValue = DateFormatter.Y(item, false, true).bi(RestDataService.DateTimeFormat);
								whereBuilder.sT("'").sT(filterValue).sT("'");
							} else {
								whereBuilder.sT(item);
							}
							count++;
						}
					}
					whereBuilder.sT(")");
				} else if (op == YvX.IS || op == YvX.IS_NOT) {
					// A null value is written as the literal null.
					string nullValue = filterValue == null ? "null" : filterValue;
					if (op == YvX.IS) {
						whereBuilder.sT(filterName).sT(" is ").sT(nullValue).sT(" ");
					} else {
						whereBuilder.sT(filterName).sT(" is not ").sT(nullValue).sT(" ");
					}
				}
			}
		}

		/// <summary>
		/// Only YQv nodes are handled here, and all other filters go to the base. For And and Or,
		/// the buffer lengths are saved, the left side is built, a connector is appended, and then
		/// the right side is built. Other logical kinds return false.
		/// </summary>
		public override bool BuildFilter(YQX filter, ResultList<ColumnInfo> columns, bool negated) {
			if (!(filter is YQv)) {
				return base.BuildFilter(filter, columns, negated);
			}
			YQv logical = (YQv)filter;
			YuZ kind = logical.o();
			ResultList<ColumnInfo> leftColumns = new ResultList<ColumnInfo>();
			bool leftHandled = false;
			bool rightHandled = false;
			if (kind == YuZ.And || kind == YuZ.Or) {
				string joiner = null;
				int startLength = whereBuilder.S();
				int finderStart = finderBuilder.S();
				leftHandled = BuildFilter(logical.F(), leftColumns, negated);
				if (leftHandled) {
					joiner = kind == YuZ.And ? "and" : "or";
					if (whereBuilder.S() != 0) {
						whereBuilder.sT(kind == YuZ.And ? " and " : " or ");
					}
				}
				int connectorEnd = whereBuilder.S();
				rightHandled = BuildFilter(logical.K(), columns, negated);
				// If the right side wrote nothing after the connector, the connector is cut back
				// off. joiner.Length + 2 removes " and " (5 characters) or " or " (4 characters).
				if (leftHandled && !rightHandled && whereBuilder.S() != 0 && whereBuilder.S() == connectorEnd) {
					whereBuilder.v(whereBuilder.S() - (joiner.Length + 2));
				}
				// An OR with an unhandled side is rolled back in both buffers to its saved
				// lengths, so a half OR never narrows the request. An AND keeps its handled side.
				if (kind == YuZ.Or && !(leftHandled && rightHandled) && whereBuilder.S() > startLength) {
					whereBuilder.v(startLength);
				}
				if (kind == YuZ.Or && !(leftHandled && rightHandled)) {
					finderBuilder.v(finderStart);
				}
			}
			return rightHandled && leftHandled;
		}

		/// <summary>
		/// Only top-level tables accept ordering. Entries are comma-joined "filtername:asc" or
		/// "filtername:desc", with asc when U() is 0. Errors return false.
		/// </summary>
		public override bool TryAddOrder(YZj order) {
			try {
				if (StringHelper.Uh(this.j.yd(RestDataService.ParentTableAnnotation))) {
					string filterName = g.K(order.R()).yd(RestDataService.FilterNameAnnotation);
					if (orderBuilder.S() > 0) {
						orderBuilder.sT(",");
					}
					orderBuilder.sT(filterName).sT(":").sT((int)order.U() == 0 ? "asc" : "desc");
					return true;
				}
			} catch (ConfigurationException) {
				return false;
			}
			return false;
		}

		private string ResolveFinderColumn(uu column) {
			string mappedColumn = null;
			StringBuilderWrapper supported = new StringBuilderWrapper();
			// The mapping annotation holds "finder=column" pairs separated by semicolons. The pair
			// whose finder matches finderName under StringHelper.sd gives the column, so "A=x;B=y"
			// with finder B returns "y".
			foreach (string mapping in StringHelper.ye(column.u.yd(RestDataService.FinderMappingAnnotation), ";")) {
				string[] parts = StringHelper.ye(mapping, "=");
				if (StringHelper.sd(parts[0], finderName)) {
					mappedColumn = parts[1];
					break;
				}
				// Names seen before a match are collected only for the error message, which lists
				// every name when none matches.
				supported.sT((supported.S() == 0 ? "" : ", ") + parts[0]);
			}
			if (StringHelper.Uh(mappedColumn)) {
				throw ErrorFactory.CreateError("500", StringHelper.yZ("The finder name is invalid for the column. Supported finder values for the column are {0}.", new string[] { supported.ToString() }));
			}
			return mappedColumn;
		}

		public bool HasNullFinder() {
			return hasNullFinder;
		}

		public bool HasFinderParam() {
			return hasFinderParam;
		}

		public bool WantsTotalResults() {
			return wantsTotalResults;
		}

		public string GetTotalCountQuery() {
			return totalCountQuery;
		}

		public void SetFinderName(string name) {
			finderName = name;
		}

		public void AddParameter(string name, string value) {
			dei.I(name, new ColumnInfo(name, value, YvX.EQUAL, new IBindingColumn(name, value)));
		}

		public StringBuilderWrapper GetWhereBuilder() {
			return whereBuilder;
		}

		/// <summary>
		/// BuildFilter measures lengths on the current buffer, so replacing it during a tree walk
		/// would break its rollbacks.
		/// </summary>
		public void SetWhereBuilder(StringBuilderWrapper builder) {
			whereBuilder = builder;
		}
	}
}
