/*
 * Maps each lowercase table name to the columns whose criteria values can split a query into
 * per-key detail queries. rKr.Hq calls jK after clearing u, and BuildDetailQueries tries the
 * columns in the order listed here, using the first one that yields keys.
 */
namespace ceo200D
{
	internal class rKn : rKr
	{
		public override void jK()
		{
			this.u.P("events", new string[]
			{
				"calendarId"
			});
			this.u.P("calendars", new string[]
			{
				"calendarGroupId",
				"userId"
			});
			this.u.P("messages", new string[]
			{
				"parentFolderId",
				"userId"
			});
			this.u.P("messageattachments", new string[]
			{
				"messageId"
			});
			this.u.P("eventattachments", new string[]
			{
				"eventId"
			});
			this.u.P("calendarview", new string[]
			{
				"calendarid"
			});
			this.u.P("extendedproperties", new string[]
			{
				"id"
			});
			this.u.P("calendargroups", new string[]
			{
				"userId"
			});
			this.u.P("contacts", new string[]
			{
				"userId"
			});
			this.u.P("mailfolders", new string[]
			{
				"userId"
			});
		}
	}
}
