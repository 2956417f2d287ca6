/*
 * Gives the relational base its one relation rule: AllCalendars and AccessControlRules queries are
 * related from CalendarId to Calendars.Id, and condition collection follows AND branches only.
 */
namespace eg220n {
internal class GoogleCalendarDataSource : RelationalDataSource {

	public GoogleCalendarDataSource(cnP provider, cSc source) : base(provider, source) {
		// Makes CollectConditions skip every logical node that is not an AND.
		this.andConditionsOnly = true;
	}

	public override EDh<RelationalDataSource.RelationInfo> CreateRelations(string tableName) {
		EDh<RelationalDataSource.RelationInfo> relations = new EDh<RelationalDataSource.RelationInfo>();
		RelationalDataSource.RelationInfo relation;
		bool isAllCalendars = aKK.p(tableName, "AllCalendars");
		if (isAllCalendars) {
			relation = new RelationalDataSource.RelationInfo("CalendarId", "Calendars", "Id");
			relations.Add(relation);
		} else {
			bool isAccessRules = aKK.p(tableName, "AccessControlRules");
			if (isAccessRules) {
				relation = new RelationalDataSource.RelationInfo("CalendarId", "Calendars", "Id");
				relations.Add(relation);
			}
		}
		EDh<RelationalDataSource.RelationInfo> result = relations;
		return result;
	}
}}
