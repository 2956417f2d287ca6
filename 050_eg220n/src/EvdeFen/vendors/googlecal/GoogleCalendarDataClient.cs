/*
 * Supplies injection definitions for two data tables and sets supportsFetchPagesOnExec, so
 * CollectFilters follows only AND branches. When RZl.a matches AllCalendars or AccessControlRules,
 * one definition is returned: CalendarId is constrained by Id of Calendars, which getKind
 * classifies as Subquery. Any other table gets an empty list, which ends AddSubqueries early.
 */
using JCNS;

using evdefen.driver;
using evdefen.hive;
using evdefen.jdbc;
using evdefen.jdbc.attunity;
using evdefen.jdbc.jdbc4;
using evdefen.util;
using evdefen.ssh;


namespace evdefen.vendors.googlecal {
	internal class GoogleCalendarDataClient : GoogleCalendarClient {

		public GoogleCalendarDataClient(JwA conn, Jhy nativeConn) : base(conn, nativeConn) {
			supportsFetchPagesOnExec = true;
		}

		public override gTR<HiveDataDefinition> GetTableSubqueryDefinitions(string tableName) {
			gTR<HiveDataDefinition> retVal = new gTR<HiveDataDefinition>();
			if (RZl.a(tableName, "AllCalendars")) {
				HiveDataDefinition col1 = new HiveDataDefinition("CalendarId", "Calendars", "Id");
				retVal.Add(col1);
			} else if (RZl.a(tableName, "AccessControlRules")) {
				HiveDataDefinition col1 = new HiveDataDefinition("CalendarId", "Calendars", "Id");
				retVal.Add(col1);
			}
			return retVal;
		}
	}

}
