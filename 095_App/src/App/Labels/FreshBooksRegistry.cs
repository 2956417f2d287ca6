/*
 * Sets up the FreshBooks connector the first time the class is used. The static constructor adds
 * three OAuth-related connection settings, registers a FreshBooksFactory with ProviderRegistry and
 * pairs seven operation names with their command types.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Security;
using EvdeFen.ADOSchema;
using EvdeFen.Cloud;
using System.Xml.XPath;

namespace App.Labels
{
	internal class FreshBooksRegistry
	{
		public static bool initialized = false;
		public static bool enabled = false;
		public static string[] columnNames = null;
		public static string[] fieldNames = null;
		public static TypedMap<string, System.Type> commandTypes = new TypedMap<string, System.Type>();
		public static TypedMap<string, System.Type> cachedTypes = null;
		public static ConnectionSettings settings = new ConnectionSettings();

		static FreshBooksRegistry()
		{
			settings.gM("UseOAuth=*");
			settings.gM("XAuthProperties=Token");
			settings.gM("UseOAuthForSchemaQuery=false");
			ProviderRegistry.J(new FreshBooksFactory());
			commandTypes.c("MELMETRO.FRESHBOOKSADOOPS.SELECT", typeof(FreshBooksSelectCommand));
			commandTypes.c("MELMETRO.FRESHBOOKSADOOPS.INSERT", typeof(FreshBooksInsertCommand));
			commandTypes.c("MELMETRO.FRESHBOOKSADOOPS.UPDATE", typeof(FreshBooksUpdateCommand));
			// DELETE is the only name paired with a type that lacks the FreshBooks prefix; the
			// other six map to this connector's own commands.
			commandTypes.c("MELMETRO.FRESHBOOKSADOOPS.DELETE", typeof(DeleteCommand));
			commandTypes.c("MELMETRO.FRESHBOOKSADOOPS.OAUTH", typeof(FreshBooksOAuthCommand));
			commandTypes.c("MELMETRO.FRESHBOOKSADOOPS.TESTCONNECTION", typeof(FreshBooksTestConnectionCommand));
			commandTypes.c("MELMETRO.FRESHBOOKSADOOPS.GETREPORT", typeof(FreshBooksReportCommand));
		}
	}
}
