/*
 * Holds process-wide provider settings in static fields and fills them once in the static
 * constructor. It sets connection option strings, registers a handler, and builds a table from
 * operation names to the activity types that run them. Because all of these are statics, every
 * caller sees the same settings, and changing a key string here changes which name selects an
 * operation.
 */
using System;
using System.Security.Principal;
using System.Security.Cryptography;

namespace Inventory.Records
{	
	internal class ProviderConfig
	{
		
		public static bool DebugEnabled = false;
		
		public static bool CacheEnabled = true;
		
		public static string[] SelectedColumns = null;

		public static string[] ExcludedColumns = null;

		/// <summary>
		/// Keys are written here in upper case, and each maps to the activity type that handles
		/// that operation, for example EXECUTESELECT to ExecuteSelectOperation.
		/// </summary>
		public static ColumnIndexMap<string, System.Type> OperationTypes = new ColumnIndexMap<string, System.Type>();
		public static ColumnIndexMap<string, System.Type> ExtraOperationTypes = null;

		public static ConnectionOptions Options;
		
		static ProviderConfig()
		{			
			ProviderConfig.Options = new ConnectionOptions();
			// CAMLQuery and QueryOptions in this list are the values ExecuteSelectOperation reads
			// from the context as filter and queryoptions.
			Options.f("PseudoColumns=Subfolder,CAMLQuery,QueryOptions,ViewId");
			Options.f("IsBulkModeSupport=true");
			Options.f("ReplicationTimeCheckColumn=Modified");
			Options.f("ReplicationSupportDeleted=false");
			
			// Registration sits in the static constructor, so it runs once, on first use of the
			// class.
			ProviderRegistry.a(new ProviderRegistrationHandler());
			ProviderConfig.OperationTypes.p("MELMETRO.SHAREPOINTADOOPS.EXECUTEOPERATION", typeof(ListOperation));
			ProviderConfig.OperationTypes.p("MELMETRO.SHAREPOINTADOOPS.CREATESCHEMA", typeof(CreateSchemaOperation));
			ProviderConfig.OperationTypes.p("MELMETRO.SHAREPOINTADOOPS.GETVALIDTERMS", typeof(GetValidTermsOperation));
			ProviderConfig.OperationTypes.p("MELMETRO.SHAREPOINTADOOPS.EXECUTESELECT", typeof(ExecuteSelectOperation));
			ProviderConfig.OperationTypes.p("MELMETRO.SHAREPOINTADOOPS.EXECUTEINSERT", typeof(InsertItemOperation));
			ProviderConfig.OperationTypes.p("MELMETRO.SHAREPOINTADOOPS.EXECUTEUPDATE", typeof(ExecuteUpdateOperation));
			ProviderConfig.OperationTypes.p("MELMETRO.SHAREPOINTADOOPS.EXECUTEDELETE", typeof(DeleteItemOperation));
			ProviderConfig.OperationTypes.p("MELMETRO.SHAREPOINTADOOPS.SYSCOLUMNS", typeof(SysColumnsOperation));
			ProviderConfig.OperationTypes.p("MELMETRO.SHAREPOINTADOOPS.SYSTABLES", typeof(SysTablesOperation));
			ProviderConfig.OperationTypes.p("MELMETRO.SHAREPOINTADOOPS.EXECUTEVIEWOP", typeof(ExecuteViewOperation));
		}
	}
}
