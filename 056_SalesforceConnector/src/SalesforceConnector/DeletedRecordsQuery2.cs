/*
 * Lists deleted records for one object. Execute derives a start and end timestamp from the query
 * builder and connection settings. Without the range setting, it moves the start forward to a
 * 28-day limit and returns early when the end falls before that limit. It then widens ranges
 * shorter than 60. ContentDocument and ContentVersion are read with an IsDeleted SOQL query; every
 * other object goes through GetDeletedRequest, with this instance as the handler.
 * WriteDeletedRecord turns each record it receives into a row keyed for deletion by Id and
 * SystemModStamp.
 */
namespace SalesforceConnector
{
	internal class DeletedRecordsQuery2 : SalesforceCommand, IOperation, IQueryProgress
	{

		public void Execute(IExecutionContext executionContext) {
			Initialize(executionContext);
			string objectName = query.i().b();
			requestOptions.Ts("objectname", SalesforceCommand.ResolveConceptualName(useFriendlyNames, connection, query.i().b()));
			DateFormatter startDate = null;
			string startText = queryBuilder.v();
			DateFormatter endDate;
			string endText = queryBuilder.p();
			string rangeSetting = connection.sG("");
			DateFormatter earliestDate;
			string timestampText;
			long span;
			ExecutionResult contentQuery;
			// Explicit start text wins. A fixed fallback start is used only when there is no end
			// text and rangeSetting is present; otherwise startDate stays null.
			if (!SafeStringUtil.Pd(startText)) {
				startDate = DateFormatter.t(startText);
			} else if (SafeStringUtil.Pd(endText) && !SafeStringUtil.Pd(rangeSetting)) {
				startText = "2022-01-22T14:57:34 -04:00";
				startDate = DateFormatter.t(startText);
			}
			if (!SafeStringUtil.Pd(endText)) {
				endDate = DateFormatter.t(endText);
			} else if (!SafeStringUtil.Pd(rangeSetting)) {
				endDate = DateFormatter.t(startText);
				endDate.O(7);
			} else {
				endDate = DateFormatter.d();
			}
			timestampText = connection.sG("GetDeletedTimestamp");
			if (SafeStringUtil.Pd(timestampText)) {
				earliestDate = DateFormatter.d();
			} else {
				earliestDate = DateFormatter.t(timestampText);
			}
			earliestDate.O(-28);
			// Without rangeSetting, an end before earliestDate produces no rows. A null or earlier
			// start is replaced by earliestDate, after logging the change at level 3.
			if (SafeStringUtil.Pd(rangeSetting)) {
				if (endDate.qt(earliestDate) < 0) {
					return;
				}
				if (startDate == null || startDate.qt(earliestDate) < 0) {
					((ConfigProvider)connection).YN(SafeStringUtil.kB("The started SystemModstamp is changed to {0}, since, the GetDeleted operation can only get deleted data from the last {1} days.", new string[]{(startDate == null) ? "<NULL>" : startDate.ho(""), string.Concat(28)}), 3);
					startDate = earliestDate;
				}
			}
			span = endDate.Mr() - startDate.Mr();
			// A short span is raised by 60 - span; for example, a span of 20 gives qJ(40).
			if (span < 60L) {
				endDate.qJ(60L - span);
			}
			if (SafeStringUtil.yA(objectName, "ContentDocument") || SafeStringUtil.yA(objectName, "ContentVersion")) {
				contentQuery = ExecutionResult.S("SELECT Id FROM " + objectName + " WHERE IsDeleted=true");
				// The content query copies the original query's Ph() value before SoqlQueryCommand
				// runs.
				contentQuery.i().lq(query.i().Ph());
				executionContext.sP("query", contentQuery);
				executionContext.sC(new SoqlQueryCommand(), requestOptions);
			} else {
				requestOptions.Ts("startdate", startDate.ho(""));
				requestOptions.Ts("enddate", endDate.ho(""));
				resultRows.Clear();
				((IQueryRunner)executionContext).NM(new GetDeletedRequest(), requestOptions, this);
			}
		}
		public string GetWhereClause() {
			string whereClause = null;
			return whereClause;
		}
		public void WriteDeletedRecord(IOptionBag record) {
			context.su("DELETEBY", "Id,SystemModStamp");
			context.su("systemModStamp", record.Gk("deletedDate"));
			context.IM();
		}
	}
}
