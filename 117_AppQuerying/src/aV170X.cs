/*
 * Builds execution plans for two query shapes on top of the oJY base. Each CreatePlan fills the
 * inherited l, Y, bxj and b members, obtains an array of Record descriptors, and returns an oFd
 * that pairs them with an oFI built from bxj and b. Both plans call l.PP with the query before
 * copying l.Ph and l.Pz into bxj. PagedQueryPlan fetches its descriptors directly.
 * AggregateQueryPlan derives group names, looks up only the columns it can, and builds the rest
 * itself.
 */
using System;
using System.Data;

namespace App.Querying {
	internal sealed class PagedQueryPlan: oJY {
		protected internal PagedQueryPlan(Row row, DataSource source, RequestContext context, nu options) : base( row,  source,  context,  options) {
		}
		protected internal override Yp CreatePlan() {
			var args = (vH)this.q;
			var selection = oSS.t(A);
			l = new oqg(x, t, selection);
			Y = new oSF(this.n, x.dr());
			bxj = new oFR(bxi, selection.a, t.J);
			// -1 from p() or R() marks the value as absent, so only other values overwrite the
			// defaults oFR already holds in E and r.
			bool hasValue = args.p() != -1;
			if (hasValue) {
				bxj.E = args.p();
			}
			hasValue = args.R() != -1;
			if (hasValue) {
				bxj.r = args.R();
			}
			var projection = oSd.Y(this.q);
			b = new oFn(t, selection.x, projection.bxv, projection.B);
			l.PP(this.q);
			bxj.bxq = l.Ph();
			bxj.m = l.Pz();
			// This fetch runs only after bxj and b are fully configured, and it reuses the same
			// query.
			Record[] records = Y.FetchRecordsFor(bxi, this.q);
			Yp plan = new oFd(records, new oFI(this.n, bxj, b), x);
			Yp result = plan;
			return result;
		}
	}
	internal sealed class AggregateQueryPlan: oJY {
		protected internal AggregateQueryPlan(Row row, DataSource source, RequestContext context, nu options) : base( row,  source,  context,  options) {
		}
		protected internal override Yp CreatePlan() {
			l = new oqF(x, t);
			bxj = new oFR(bxi, ogp.P, t.J);
			// E is pinned to -1, the value PagedQueryPlan skips as unset, instead of being taken
			// from the query.
			bxj.E = -1;
			oSS selection;
			// A server version below 3.5 (p.k) selects the older "result" array; otherwise rows
			// are read from "cursor.firstBatch".
			bool legacyServer = t.g.p < 3 || (t.g.p == 3 && t.g.k < 5);
			if (legacyServer) {
				selection = oSS.t(new Query(""+ogp.P+".result"));
			}
			else {
				selection = oSS.t(new Query(""+ogp.P+".cursor.firstBatch"));
			}
			var query = new vw(null);
			var groupFields = new SortSpec<SortField>();
			bu<SortField> fields = this.q.ST().L();
			try {
				for (; fields.MoveNext(); ) {
					var field = fields.Current;
					bool isPlain = field.SI();
					SortField groupField;
					// Plain fields keep their m() name. Others get a name built by oFF.t from m(),
					// g(), the "," separator and t.b[0], which oFF.m then joins with "_".
					if (isPlain) {
						groupField = new CJ(field.m());
					}
					else {
						var parts = oFF.t(field.m(), field.g(), ",", t.b[0]);
						groupField = new CJ(oFF.m(parts, "_"));
					};
					groupFields.Add(groupField);
				};
			} finally {
				bool isNull = fields == null;
				if (!isNull) {
					fields.Dispose();
				};
			};
			query.aP(groupFields);
			query.aJ(this.q.Sy());
			var projection = oSd.Y(query);
			b = new oFn(t, selection.x, projection.bxv, projection.B);
			l.PP(this.q);
			bxj.bxq = l.Ph();
			bxj.m = l.Pz();
			Y = new RecordLookupProvider(this.n, x.dr());
			var lookupFields = new SortSpec<SortField>();
			fields = this.q.ST().L();
			try {
				for (; fields.MoveNext(); ) {
					var field = fields.Current;
					var lookupField = field;
					// MIN, MAX and SUM are replaced by their first argument, renamed with the
					// context's m(). COUNT, COUNT_DISTINCT and AVG are dropped because their
					// descriptors are built below. Any other field is kept unchanged.
					bool isContext = field is Context;
					if (isContext) {
						var context = (Context)field;
						bool isMinMaxSum = ExceptionText.Iw("MIN", field.g()) || ExceptionText.Iw("MAX", field.g()) || ExceptionText.Iw("SUM", field.g());
						if (isMinMaxSum) {
							var argument = (SortField)context.W().g(0);
							lookupField = new CJ(argument.g(), context.m());
						}
						else {
							bool isCount = ExceptionText.Iw("COUNT", field.g()) || ExceptionText.Iw("COUNT_DISTINCT", field.g());
							if (isCount) {
								lookupField = null;
							}
							else {
								bool isAverage = ExceptionText.Iw("AVG", field.g());
								if (isAverage) {
									lookupField = null;
								};
							};
						};
					};
					bool isNull = lookupField == null;
					if (!isNull) {
						lookupFields.Add(lookupField);
					};
				};
			} finally {
				bool isNull = fields == null;
				if (!isNull) {
					fields.Dispose();
				};
			};
			query.aP(lookupFields);
			// Starting from an empty array skips the fetch when nothing needs lookup, and the
			// matching loops below then find no candidates.
			var fetched = new Record[0];
			bool hasLookups = lookupFields.g() > 0;
			if (hasLookups) {
				fetched = Y.FetchRecordsFor(bxi, query);
			}
			// One descriptor is built per selected column, in column order, and each carries its
			// index.
			var records = new  Record[ this.q.ST().g()];
			for (int index = 0; index < records.Length; index++) {
				var column = this.q.ST().g(index);
				// Averages are typed Double and counts Int32, without any fetch. The only
				// difference between these two Record constructions is the type.
				bool isAverage = ExceptionText.Iw("AVG", column.g()) && column is Context;
				if (isAverage) {
					var typeInfo = qY.k(DbType.Double, null, null);
					var record = new Record(index, column.g(), x.dr(), bxi, this.q.O(), this.q.Sy().Fa(), column.g(), column.m(), DbType.Double, typeInfo[0], typeInfo[1], typeInfo[2], "double", false, false, false, false, true, false, false, null, null, null);
					records[index] = record;
				}
				else {
					bool isCount = (ExceptionText.Iw("COUNT", column.g()) || ExceptionText.Iw("COUNT_DISTINCT", column.g())) && column is Context;
					if (isCount) {
						var typeInfo = qY.k(DbType.Int32, null, null);
						var record = new Record(index, column.g(), x.dr(), bxi, this.q.O(), this.q.Sy().Fa(), column.g(), column.m(), DbType.Int32, typeInfo[0], typeInfo[1], typeInfo[2], "integer", false, false, false, false, true, false, false, null, null, null);
						records[index] = record;
					}
					else {
						bool isMinMaxSum = (ExceptionText.Iw("MIN", column.g()) || ExceptionText.Iw("MAX", column.g()) || ExceptionText.Iw("SUM", column.g())) && column is Context;
						if (isMinMaxSum) {
							var argument = (SortField)((Context)column).W().g(0);
							// The first fetched record wins when both its X() equals the
							// argument's g() and its L() equals the column's m(). With no match, a
							// bare Record is built from the column's own g() and m().
							Record match = null;
							Record[] candidates = fetched;
							for (int position = 0; position < candidates.Length; position++) {
								var candidate = candidates[position];
								bool same = ExceptionText.Iw(argument.g(), candidate.X()) && ExceptionText.Iw(column.m(), candidate.L());
								if (same) {
									match = candidate;
									break;
								};
							}
							bool found = match != null;
							if (!found) {
								records[index] = new Record(index, new Record(column.g(), column.m()));
							}
							else {
								records[index] = new Record(index, match);
							}
						}
						else {
							// Other columns match only on L() against m(), with the same bare
							// fallback.
							Record match = null;
							Record[] candidates = fetched;
							for (int position = 0; position < candidates.Length; position++) {
								var candidate = candidates[position];
								bool same = ExceptionText.Iw(column.m(), candidate.L());
								if (same) {
									match = candidate;
									break;
								};
							}
							bool found = match != null;
							if (!found) {
								records[index] = new Record(index, new Record(column.g(), column.m()));
							}
							else {
								records[index] = new Record(index, match);
							};
						};
					};
				};
			}
			Yp plan = new oFd(records, new oFI(this.n, bxj, b), x);
			Yp result = plan;
			return result;
		}
	}
}
