/*
 * Runs a statement against a REST data source. Execute first stores the target URL, the operation
 * and the connection properties in fields. It then runs the base execution, and the overrides
 * called during that run read those fields. CreatePolicy supplies either a REST data source or, if
 * that throws ConfigurationException, a QueryBuilder. After execution, any LastError the
 * QueryBuilder recorded is rethrown. The fields therefore hold values only after Execute has
 * started; before that the overrides see null.
 */
using System;

namespace App.Buffers {
	internal class DataProvider : PolicyFilterBase {
		public string connectionUrl;
		public IQueryResult connectionProps;
		public QueryFilter operationType;

		protected internal override nCE CreatePolicy(IBindingSet bindings, ServiceContext context) {
			try {
				return RestDataService.CreateRestDataSource(context, bindings, connectionProps, operationType);
			} catch (ConfigurationException) {
				return new QueryBuilder(context, bindings);
			}
		}

		/// <summary>
		/// The three fields must be set before base.Execute, because ShouldDefer, HasPageSize and
		/// the filter overrides read them during that call.
		/// </summary>
		public override YXH Execute(SQ statement) {
			IRequestTarget target = statement.XX().U();
			connectionUrl = target.t().F();
			operationType = target.J();
			connectionProps = QueryFactory.g((IRequestBase)(IRequestContext)bmv, bmv.Ez(), StringHelper.sN(target.Q().dr().h(), bmv.Mk()), connectionUrl, true, true);
			YXH result = base.Execute(statement);
			// The cast expects Policy to be a QueryBuilder. LastError is set there only when a
			// filter fails with "Error parsing Date", so that failure surfaces here rather than
			// being swallowed.
			if (Policy != null && ((QueryBuilder)Policy).LastError != null) {
				throw ((QueryBuilder)Policy).LastError;
			}
			return result;
		}

		/// <summary>
		/// Returns true only when a URL is set and the parent-table annotation is empty. Any
		/// exception, such as connectionProps still being null, gives false.
		/// </summary>
		protected internal override bool ShouldDefer(YZj order) {
			try {
				if (!StringHelper.Uh(connectionUrl) && StringHelper.Uh(connectionProps.yd(RestDataService.ParentTableAnnotation))) {
					return true;
				}
			} catch (Exception) {
				return false;
			}
			return false;
		}

		protected internal override bool HasPageSize(YQX filter) {
			try {
				if (!StringHelper.Uh(connectionUrl)) {
					// The "pagesize" connection property overrides RestDataService.PageSize. With
					// a page size of 100, a limit of 25 on a top-level table returns true.
					int pageSize = StringHelper.sG(bmv.MM("pagesize"), RestDataService.PageSize);
					int limit = filter.dN().S(0);
					if (StringHelper.Uh(connectionProps.yd(RestDataService.ParentTableAnnotation)) && limit < pageSize) {
						return true;
					}
				}
			} catch (Exception) {
				return false;
			}
			return false;
		}

		protected internal override object CreateFilterValue(YQu filter, ColumnKey key, string columnName) {
			IBindingColumn column = Query.K(columnName);
			if (StringHelper.si(key.S(), "finders") && StringHelper.si(columnName, "ViewName")) {
				return new XQu(XQu.hk.Unsupported);
			}
			// A static select path makes every filter value unsupported.
			if (StringHelper.sV(connectionProps.yd(RestDataService.HasStaticSelectPathAnnotation), false)) {
				return new XQu(XQu.hk.Unsupported);
			}
			// A filterable column whose supported operators include IN or NOT_IN, when used with
			// that operator, gets a Limited value capped at 50. ApplyRowFilter later compares list
			// lengths with this cap.
			if (StringHelper.sV(column.yd(RestDataService.FilterableAnnotation), false)
				&& ((StringHelper.bJ(column.yd(RestDataService.SupportedOperatorsAnnotation), "IN", true) && filter.F() == YvX.IN)
					|| (StringHelper.bJ(column.yd(RestDataService.SupportedOperatorsAnnotation), "NOT_IN", true) && filter.F() == YvX.NOT_IN))) {
				return new XQu(XQu.hk.Limited, 50);
			}
			return base.CreateFilterValue(filter, key, columnName);
		}

		protected internal override bool IsCountQuery(Record record) {
			if (record is YQk && StringHelper.si("COUNT", record.m())) {
				try {
					string columnName = ((Yul)((YQk)record).Y().F(0)).m();
					// When the counted column is "*" or a known column and the table has a parent,
					// the count is not treated as a count query. A ConfigurationException is
					// stored in Failure, and the base decides instead.
					if ((StringHelper.si(columnName, "*") || Query.K(columnName) != null) && connectionProps != null && !StringHelper.Uh(connectionProps.yd(RestDataService.ParentTableAnnotation))) {
						return false;
					}
				} catch (ConfigurationException ex) {
					Failure = ex;
				}
			}
			return base.IsCountQuery(record);
		}

		protected internal override bool ValidateFilter(YQX filter) {
			try {
				// Child tables without a static select path are switched to client-side
				// evaluation. YQZ filters are passed to R and reported as not handled.
				if (!StringHelper.Uh(connectionProps.yd(RestDataService.ParentTableAnnotation)) && !StringHelper.sV(connectionProps.yd(RestDataService.HasStaticSelectPathAnnotation), false)) {
					VI(XnW.Client);
				}
				if (filter is YQZ) {
					R(((YQZ)filter).I());
					return false;
				}
			} catch (ConfigurationException) {
				return false;
			}
			return base.ValidateFilter(filter);
		}

		/// <summary>
		/// Scans the stored filter values while running in Server mode. The first limited value
		/// whose Yui list is longer than its cap, for example 60 items against 50, switches to
		/// Client and stops the scan.
		/// </summary>
		protected internal override void ApplyRowFilter(IRestRequest request) {
			KeyValueMap<object, object> filterValues = F();
			if (filterValues == null) {
				return;
			}
			ColumnEnumerator keys = filterValues.U();
			while (keys.Tk()) {
				object key = keys.fz();
				object value = filterValues.K(key);
				YQu filter = (YQu)key;
				if (value is XQu && ((XQu)value).D() && !((XQu)value).n() && K() == XnW.Server) {
					if (filter.I() is Yui && ((Yui)filter.I()).Q().Length > ((XQu)value).B()) {
						VI(XnW.Client);
						return;
					}
				}
			}
		}

		protected internal override void ProcessRecord(YQX filter) {
			try {
				if (filter is YQu && StringHelper.sV(connectionProps.yd(RestDataService.HasStaticSelectPathAnnotation), false)) {
					YQu comparison = (YQu)filter;
					// && binds tighter than ||. A match is therefore either an IN-with-Yui or YQZ
					// filter on a Yul column, or a YQZ filter on a Yui column. Matches on a Yul
					// column are collected in bnb, and the rest are marked unsupported.
					bool matches = (comparison.F() == YvX.IN && comparison.I() is Yui || filter is YQZ) && comparison.K() is Yul || filter is YQZ && comparison.K() is Yui;
					if (matches) {
						if (comparison.K() is Yui) {
							I(filter, new XQu(XQu.hk.Unsupported));
						} else {
							bnb.Add(comparison);
						}
					}
				} else {
					// Without a static select path, or for non-YQu filters, the base handles the
					// record. Any ConfigurationException here is ignored.
					base.ProcessRecord(filter);
				}
			} catch (ConfigurationException) {
			}
		}
	}

	internal class ExtendedDataProvider : DataProvider {
	}
}
