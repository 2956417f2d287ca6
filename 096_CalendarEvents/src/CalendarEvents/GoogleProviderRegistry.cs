/*
 * Keeps provider-wide settings in static fields, filled by the static constructor. The constructor
 * passes "UseOAuth=*" to ProviderOptions.K and hands a new GoogleExecutorFactory to
 * ProviderRegistry.E. It then maps upper-case operation names to the types that serve them; for
 * example, the name ending in OAUTH maps to GoogleOAuthHandler and the one ending in
 * CALENDAREVENTS maps to CalendarEvents2.
 */
using System;
using System.Windows.Forms;
using CalendarEvents;

namespace CalendarEvents {
	class GoogleProviderRegistry {
		public static bool IsInitialized = false;
		public static bool IsConfigured = false;
		public static string[] ExcludedColumns = null;
		public static string[] DefaultColumns = null;
		public static StringMap<string, System.Type> ProviderTypes = new StringMap<string, System.Type>();
		public static StringMap<string, System.Type> ProviderTypeCache = null;
		public static ConfigurationSet ProviderOptions = new ConfigurationSet();
		
		/// <summary>
		/// A static constructor runs once, before the first access to any static member, so
		/// ProviderTypes already holds every entry on its first read.
		/// </summary>
		static GoogleProviderRegistry() {
			ProviderOptions.K("UseOAuth=*");
			ProviderRegistry.E(new GoogleExecutorFactory());
			ProviderTypes.O("MELMETRO.GOOGLEADOOPS.STOREDPROCEDURES", typeof(StoredProcedureOperation));
			ProviderTypes.O("MELMETRO.GOOGLEADOOPS.CALENDAREVENTS", typeof(CalendarEvents2));
			ProviderTypes.O("MELMETRO.GOOGLEADOOPS.CALENDARS", typeof(CalendarsOperation));
			ProviderTypes.O("MELMETRO.GOOGLEADOOPS.CONTACTGROUPS", typeof(ContactGroupsOperation));
			ProviderTypes.O("MELMETRO.GOOGLEADOOPS.CONTACTS", typeof(ContactsOperation));
			ProviderTypes.O("MELMETRO.GOOGLEADOOPS.DIRECTIONS", typeof(DirectionsTable));
			ProviderTypes.O("MELMETRO.GOOGLEADOOPS.DOCUMENTS", typeof(GoogleDocsOperation));
			ProviderTypes.O("MELMETRO.GOOGLEADOOPS.DOCUMENTSACL", typeof(GoogleDocsAclOperation));
			ProviderTypes.O("MELMETRO.GOOGLEADOOPS.DOWNLOADDOCUMENT", typeof(DocumentExportOperation));
			ProviderTypes.O("MELMETRO.GOOGLEADOOPS.GDRIVE", typeof(GoogleDriveOperation));
			ProviderTypes.O("MELMETRO.GOOGLEADOOPS.GDRIVEACL", typeof(GoogleDriveAclOperation));
			ProviderTypes.O("MELMETRO.GOOGLEADOOPS.GETGEOCODE", typeof(LocationMapOperation));
			ProviderTypes.O("MELMETRO.GOOGLEADOOPS.OAUTH", typeof(GoogleOAuthHandler));
			ProviderTypes.O("MELMETRO.GOOGLEADOOPS.UPLOADDOCUMENT", typeof(DocumentMapper));
		}
	}
}
