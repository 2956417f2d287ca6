/*
 * Decides whether WHERE conditions can be handled for a query, marking CalendarId list filters on
 * AllCalendars and AccessControlRules as supported. lR loads table info and columns through JkR
 * into a new MhP evaluator before the base lR runs, and loading errors are ignored. lE first marks
 * the CalendarId filters and then asks the evaluator. When the answer is no, the Where-phase
 * filters are passed to e.
 */
using System;

using JCNS;

using evdefen.driver;
using evdefen.hive;
using evdefen.jdbc;
using evdefen.jdbc.attunity;
using evdefen.jdbc.jdbc4;
using evdefen.util;
using evdefen.ssh;


namespace evdefen.vendors.googlecal {

	internal class GoogleCalendarFilterValidator : ggw {

		protected internal MhP filterEvaluator;
		protected internal JBv tableColumns;
		protected internal gAh tableInfo;

		protected internal override ggO lR(gvh query) {
			try {
				tableInfo = JkR.a(dpq, query.QG(), true);
				tableColumns = JkR.p(dpq, query.QG());
				filterEvaluator = new MhP();
				filterEvaluator.I(tableColumns);
				filterEvaluator.B(tableInfo);
			} catch (System.Exception) {
			}
			return base.lR(query);
		}

		/// <summary>
		/// Returns false when no evaluator has been created, or when marking or evaluation throws.
		/// </summary>
		protected internal override bool lE(guM expression) {
			bool supported = false;
			try {
				if (filterEvaluator != null) {
					markCalendarFilters(expression);
					supported = filterEvaluator.k(expression);
					if (!supported) {
						this.ProcessUnsupportedFilters();
					}
				}
			} catch (System.Exception) {
				return false;
			}
			return supported;
		}

		protected internal void ProcessUnsupportedFilters() {
			using (RZF<MQe> filterEnum = filterEvaluator.s().c()) {
				while (filterEnum.MoveNext()) {
					MQe filter = filterEnum.Current;
					if (filter.q == gCD.Where) {
						if (filter.u is guw) {
							guw comparison = (guw) filter.u;
							// For a guO, or a comparison whose right side is a guA, the right-hand
							// operand replaces the comparison before it is passed to e.
							if (comparison is guO || comparison.g() is guA) {
								filter.u = comparison.g();
							}
						}
						e(filter.u, gCD.Where);
					}
				}
			}
		}

		private void markCalendarFilters(guM expression) {
			if (expression is guF) {
				guF binary = (guF) expression;
				markCalendarFilters(binary.I());
				markCalendarFilters(binary.w());
			} else if (expression is guu) {
				guu group = (guu) expression;
				markCalendarFilters(group.QO());
			} else if (expression is guw) {
				guw comparison = (guw) expression;
				// Operator precedence makes this (In with a guA right side) or any guO; the left
				// side must also be a gPJ column.
				bool isListFilter = comparison.d() == gwk.In && comparison.g() is guA || expression is guO;
				if (isListFilter && comparison.s() is gPJ) {
					if (IsCalendarIdFilter(comparison)) {
						Y(expression, new RPI(RPI.jQ.Supported, -1));
					}
				}
			}
		}

		/// <summary>
		/// The table comes from the column's J(), falling back through JhI.Jg to tableInfo.c().
		/// tableInfo must have been set by lR, and a failure here is caught in lE.
		/// </summary>
		public bool IsCalendarIdFilter(guw comparison) {
			string columnName = ((gPJ) comparison.s()).X();
			string tableName = JhI.Jg(((gPJ) comparison.s()).J(), tableInfo.c());
			if (RZl.a(columnName, "calendarid")) {
				return JhI.I(new string[] { "AllCalendars", "AccessControlRules" }, tableName, true);
			}
			return false;
		}
	}

}
