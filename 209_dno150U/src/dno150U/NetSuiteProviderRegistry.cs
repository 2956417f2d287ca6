/*
 * Sets up provider-wide static configuration once, when the type is first used. It seeds feature
 * flags, the aggregate and script lists, and capability settings. It also registers a data source
 * proxy and a COUNT column descriptor, and maps operation names to the types that run them.
 */
using System;

namespace dno150U {
	internal class NetSuiteProviderRegistry {
		public static bool PrimaryFlag;
		public static bool SecondaryFlag;
		public static string[] AggregateFunctions;
		public static string[] ScriptResources;
		public static PeZ<string, Type> OperationTypes;
		public static PeZ<string, Type> AlternateOperationTypes;
		public static gP Capabilities;

		/// <summary>
		/// Runs once, before any static member is read or an instance is made, so the proxy and
		/// descriptor registrations happen on first touch of this class.
		/// </summary>
		static NetSuiteProviderRegistry() {
			PrimaryFlag = false;
			SecondaryFlag = false;
			// Its one entry matches the name of the COUNT descriptor registered below.
			AggregateFunctions = new string[] { "COUNT" };
			ScriptResources = new string[] { "CreateSavedSearchSchema.RSB" };
			OperationTypes = new PeZ<string, Type>();
			// Stays null, so any reader of this map must check for null.
			AlternateOperationTypes = null;
			Capabilities = new gP();
			// Each capability is a "key=value" string, and a list value is comma-separated.
			Capabilities.r("IsJoinSupport=true");
			Capabilities.r("IsBulkModeSupport=true");
			Capabilities.r("PseudoColumns=SavedSearchId,PushExactNetSuiteAggregates");
			Capabilities.r("ReplicationTimeCheckColumn=LastModifiedDate,LastModified");
			Capabilities.r("ReplicationSupportDeleted=true");
			Capabilities.r("FlexibleSchema=true");
			vY.j(new NetSuiteDataSourceProxy());
			gc.r(new CountColumnDescriptor("COUNT", "int", 1, 1, true));
			// Keys are upper-case dotted operation names, and each maps to the type that handles
			// that operation.
			OperationTypes.X("MELMETRO.NETSUITEADOOPS.EXECUTESAVEDSEARCH", typeof(PgX));
			OperationTypes.X("MELMETRO.NETSUITEADOOPS.EXECUTEOPERATION", typeof(Pgc));
			OperationTypes.X("MELMETRO.NETSUITEADOOPS.CREATESAVEDSEARCHSCHEMA", typeof(Pge));
			OperationTypes.X("MELMETRO.NETSUITEADOOPS.ENUMERATIONVALUES", typeof(PgF));
			OperationTypes.X("MELMETRO.NETSUITEADOOPS.EXECUTELOGOUT", typeof(PgL));
			OperationTypes.X("MELMETRO.NETSUITEADOOPS.SELECT", typeof(PvO));
			OperationTypes.X("MELMETRO.NETSUITEADOOPS.INSERT", typeof(Pgs));
			OperationTypes.X("MELMETRO.NETSUITEADOOPS.UPDATE", typeof(Pve));
			OperationTypes.X("MELMETRO.NETSUITEADOOPS.GETDELETED", typeof(PgU));
			OperationTypes.X("MELMETRO.NETSUITEADOOPS.DELETE", typeof(PgH));
			OperationTypes.X("MELMETRO.NETSUITEADOOPS.LISTCOLUMNS", typeof(PgT));
			OperationTypes.X("MELMETRO.NETSUITEADOOPS.LISTTABLES", typeof(Pgv));
			OperationTypes.X("MELMETRO.NETSUITEADOOPS.GETCUSTOMRECORDINFORMATION", typeof(PgK));
			OperationTypes.X("MELMETRO.NETSUITEADOOPS.GETCUSTOMFIELDINFORMATION", typeof(PgY));
		}

		public NetSuiteProviderRegistry() {
		}
	}
}
