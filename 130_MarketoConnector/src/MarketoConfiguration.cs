/*
 * Holds process-wide connector settings and the table that maps operation names to the action
 * classes that run them. The static constructor runs once, before the class is first used, filling
 * Settings with fixed feature flags and registering three operations.
 */
using          System;

namespace MarketoConnector
{
	internal class MarketoConfiguration
	{
		public static bool IsInitialized = false;

		public static bool IsRegistered = false;

		public static string[] CachedNames = null;

		public static string[] CachedValues = null;

		public static ParameterMap<string, Type> OperationTypes = new ParameterMap<string, Type>();

		public static ParameterMap<string, Type> FallbackTypes = null;

		public static ConnectionSettings Settings = new ConnectionSettings();

		static MarketoConfiguration()
		{
			Settings.X("UseOAuth=*");
			Settings.X("AllowUpdateWithoutKey=true");
			Settings.X("AllowNonKeyColumnInWhereClause=true");
			Settings.X("AllowMultipleSchemas=true");
			Settings.X("IsBulkModeSupport=true");
			Settings.X("ReplicationTimeCheckColumn=UpdatedAt,ActivityDate");
			Settings.X("ReplicationSupportDeleted=false");
			OperationHost.I(new FilterQueryFactory());
			// Each upper-case key names one operation and points at the action class run for it.
			OperationTypes.j("MELMETRO.MARKETOADOOPS.MARKETO", typeof(ServiceOperationAction));
			OperationTypes.j("MELMETRO.MARKETOADOOPS.GETACCESSTOKEN", typeof(AccessTokenOperation));
			OperationTypes.j("MELMETRO.MARKETOADOOPS.TESTCONNECTION", typeof(ConnectionTester));
		}
	}
}
