/*
 * Static registry that is filled once, by the static constructor, before any of its members is
 * first used: it registers a QueryBuilderFactory through LH.l, gives Engine the
 * ReplicationTimeCheckColumn=Modified_Time default, and maps each command name to the operation
 * type that handles it.
 */
using System;
using rsbip150F;
using evdefen.driverdev;

namespace App.Items
{
	/// <summary>
	/// Registers the default settings and the operations of the connector.
	/// </summary>
	internal class ConnectorRegistry
	{
		public static bool IsInitialized = false;
		public static bool IsConfigured = false;

		public static string[] ReservedNames = new string[0];
		public static string[] ActiveNames = null;

		public static fqT<string, System.Type> OperationTypes =
			new fqT<string, System.Type>();
		public static fqT<string, System.Type> OperationTypesAlt = null;

		public static KZ Engine = new KZ();

		static ConnectorRegistry()
		{
			LH.l(new QueryBuilderFactory());

			// these are the default settings for 
			// ReplicationTimeCheckColumn
			Engine.W("ReplicationTimeCheckColumn=Modified_Time");

			// Keys are full upper-case command names, with one entry per operation; TESTCONNECTION
			// maps to TestConnectionOperation, which reuses the ListTables request.
			OperationTypes.m("MELMETRO.ZOHOCRMADOOPS.LISTTABLES", typeof(ListTablesOperation));
			OperationTypes.m("MELMETRO.ZOHOCRMADOOPS.LISTCOLUMNS", typeof(ListColumnsOperation));
			OperationTypes.m("MELMETRO.ZOHOCRMADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
			OperationTypes.m("MELMETRO.ZOHOCRMADOOPS.SELECT", typeof(SelectOperation));
			OperationTypes.m("MELMETRO.ZOHOCRMADOOPS.INSERT", typeof(fKn));
			OperationTypes.m("MELMETRO.ZOHOCRMADOOPS.UPDATE", typeof(UpdateOperation));
			OperationTypes.m("MELMETRO.ZOHOCRMADOOPS.DELETE", typeof(fKs));
			OperationTypes.m("MELMETRO.ZOHOCRMADOOPS.GETAUTHTOKEN", typeof(fKg));
		}
	}
}
