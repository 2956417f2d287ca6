/*
 * Sets up the connector's static configuration when the type is first used. It fills property
 * defaults, a map from command names to command classes, and a set of SQL function definitions
 * that each carry a return type and an alias flag. SalesforceSQLFunctionDefinition does not
 * compute anything itself: EvaluateFunction reads a value that is already on the result row, and
 * the alias flag decides which row attribute it reads. The field initializers run before the
 * static constructor body, so PROP_DICT and COMMAND_DICT already exist when the constructor adds
 * entries to them.
 */
namespace rfo150y {
	using System;
	using System.Data.Common;
	using System.Reflection.Emit;

	using evdefen .api ;
	using evdefen .data .helpers .v150y ;
	using evdefen .adonet .connection .v150y ;
	using evdefen .adonet .adapters .parameters .v150y ;
	using evdefen .adonet .adapters .exceptions .v150y ;
	using evdefen .adonet .adapters .querystructure .v150y ;
	using evdefen .adonet .adapters .language .core .v150y ;
	using evdefen .resourcebundlewrapper .v150y ;
	using evdefen .ssdl .v150y ;
	using evdefen .utilities .v150y ;
	using evdefen .logging .v150y ;
	using evdefen .attributes .v150y ;
	using evdefen .core .commandlineparser .v150y ;

	/// <summary>
	/// Holds process-wide settings as public static fields that other code can read or reassign.
	/// They are populated once, by the static constructor, before the first access to any member.
	/// </summary>
	internal class SalesforceOpsSysParams {
		public static bool SALESFORCE_OAUTH_USED = false;
		public static bool SALESFORCE_JOIN_SUPPORTED = true;
		/// <summary>
		/// The six aggregate names listed here are all registered as functions further down,
		/// together with the date functions.
		/// </summary>
		public static string[] SALESFORCE_AGGREGATE_COLFUNCS = new string[ 6 ] { "SUM", "COUNT", "AVG", "MIN", "MAX", "COUNT_DISTINCT" };
		public static string[] RSB_FILES = new string[1]{"CreateReportSchema.RSB"};
		public static GenericMap<string , System.Type> COMMAND_DICT = new  GenericMap<string , System.Type>();
		/// <summary>
		/// Starts as null and is not assigned anywhere in this class.
		/// </summary>
		public static GenericMap<string , System.Type> CONN_PROP_INFO = null;
		public static PropertyList PROP_DICT = new PropertyList();

		/// <summary>
		/// Each PROP_DICT entry is a single "key=value" string, and a value can itself be a
		/// comma-separated list.
		/// </summary>
		static SalesforceOpsSysParams() {
			PROP_DICT.Add("IsJoinSupport=true");
			PROP_DICT.Add("IsBulkModeSupport=true");
			PROP_DICT.Add("UndocumentedProperties=AccessToken");
			PROP_DICT.Add("PseudoColumns=SOQL,ExternalIdColumn,Type,SFRealtionshipType");
			PROP_DICT.Add("UseOAuth=*");
			PROP_DICT.Add("XAuthProperties=User,Password");
			PROP_DICT.Add("UseOAuthForSchemaQuery=true");
			// Lists several candidate column names in order for the replication time check.
			PROP_DICT.Add("ReplicationTimeCheckColumn=SystemModstamp,LastModifiedDate,CreatedDate,LoginTime");
			PROP_DICT.Add("ReplicationSupportDeleted=true");
			// Lists the table names that deleted-record retrieval skips, as the key states.
			PROP_DICT.Add("ReplicationSkipGetDeleted=CaseStatus,ChatterActivity,CollaborationGroup,CollaborationGroupMember,Community,ContentDocument,ContentVersion,ContractStatus,Dashboard,LeadStatus,NewsFeed,OpportunityStage,PartnerRole,ProcessInstance,ProcessInstanceStep,ProcessInstanceWorkitem,SolutionStatus,TaskPriority,TaskStatus,UserLicense");
			// MINDATE is registered as a function below with a datetime return type.
			PROP_DICT.Add("ReplicationMinFunction=MINDATE");
			// Adds an info extractor to the shared RSB map. Being in the static constructor means
			// this runs once per process.
			RSBContents.AddToRSBMap(new SalesforceOpsInfoExtractor());

			// Keys are upper-case, fully qualified command names. A command name is resolved to
			// the class that handles it by looking it up here.
			COMMAND_DICT.Set( "MELMETRO.SALESFORCEADOOPS.EXECUTEOPERATION" , typeof( SalesforceOpsCommand ) );
			COMMAND_DICT.Set( "MELMETRO.SALESFORCEADOOPS.CREATESCHEMA" , typeof( SalesforceOpsCreateSchemaCommand ) );
			COMMAND_DICT.Set( "MELMETRO.SALESFORCEADOOPS.LISTCOLUMNS" , typeof( SalesforceOpsListColumnsCommand ) );
			COMMAND_DICT.Set( "MELMETRO.SALESFORCEADOOPS.TESTCONNECTION" , typeof( SalesforceOpsTestConnectionCommand ) );
			COMMAND_DICT.Set( "MELMETRO.SALESFORCEADOOPS.SELECT" , typeof( SalesforceOpsSelectCommand ) );
			COMMAND_DICT.Set( "MELMETRO.SALESFORCEADOOPS.ADD" , typeof( SalesforceOpsAddCommand ) );
			COMMAND_DICT.Set( "MELMETRO.SALESFORCEADOOPS.UPDATE" , typeof( SalesforceOpsUpdateCommand ) );
			COMMAND_DICT.Set( "MELMETRO.SALESFORCEADOOPS.GETDELETED" , typeof( SalesforceOpsGetDeletedCommand ) );
			COMMAND_DICT.Set( "MELMETRO.SALESFORCEADOOPS.DELETE" , typeof( SalesforceOpsDeleteCommand ) );
			COMMAND_DICT.Set( "MELMETRO.SALESFORCEADOOPS.LISTTABLES" , typeof( SalesforceOpsListTablesCommand ) );
			COMMAND_DICT.Set( "MELMETRO.SALESFORCEADOOPS.UPLOADATTACHMENT" , typeof( SalesforceOpsUploadAttachmentCommand ) );
			COMMAND_DICT.Set( "MELMETRO.SALESFORCEADOOPS.CREATEREPORTSCHEMA" , typeof( SalesforceOpsCreateReportSchemaCommand ) );
			COMMAND_DICT.Set( "MELMETRO.SALESFORCEOPS.CLOSEHTTPCONNECTION" , typeof( SalesforceOpsCloseHTTPConnectionCommand ) );

			// Arguments are the name, return type, minimum and maximum argument count, and alias
			// flag. A minimum and maximum of 1 and 1 means exactly one argument. CONVERTCURRENCY
			// is the only registration here with the alias flag set to false.
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "CONVERTCURRENCY" , "double" , 1 , 1 , false ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "CALENDAR_MONTH" , "int" , 1 , 1, true) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "CALENDAR_QUARTER" , "int" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "CALENDAR_YEAR" , "int" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "DAY_IN_MONTH" , "int" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "DAY_IN_WEEK" , "int" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "DAY_IN_YEAR" , "int" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "DAY_ONLY" , "int" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "FISCAL_MONTH" , "int" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "FISCAL_QUARTER" , "int" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "FISCAL_YEAR" , "int" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "HOUR_IN_DAY" , "int" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "WEEK_IN_MONTH" , "int" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "WEEK_IN_YEAR" , "int" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "SUM" , "double" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "AVG" , "double" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "MIN" , "double" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "MINDATE" , "datetime" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "MAX" , "double" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "COUNT" , "int" , 1 , 1, true ) );
			FunctionRegistry.Register(
				new  SalesforceSQLFunctionDefinition( "COUNT_DISTINCT" , "int" , 1 , 1, true ) );
		}
	}

	/// <summary>
	/// Describes a function whose result is read from an already fetched row instead of being
	/// evaluated locally.
	/// </summary>
	sealed class SalesforceSQLFunctionDefinition : FunctionDefinition {
		/// <summary>
		/// Copied from aliasReq. It chooses the lookup path in EvaluateFunction and is also what
		/// RequiresAlias returns.
		/// </summary>
		private bool needsAlias;
		private string functionName;
		public SalesforceSQLFunctionDefinition( string name, string rettype, int minargcount, int maxargcount, bool aliasReq)
			: base( name, rettype, minargcount, maxargcount) {
			needsAlias = aliasReq;
			functionName = name;
		}

		/// <summary>
		/// Returns a row attribute chosen by one of three paths. With the alias flag set, the key
		/// comes from GetItemValueFromFunc. For CONVERTCURRENCY, the key is the column name of the
		/// first parameter, so CONVERTCURRENCY(Amount) reads "amount". Any other definition without
		/// the alias flag reads the function's own name. Every key is lower-cased before the
		/// lookup.
		/// </summary>
		public override string EvaluateFunction(MToken row,SQLFunc func,string[] cols ,string[] vals ) {
			string value;
			if ( needsAlias == true ) {
				string key = ExpressionUtil.GetItemValueFromFunc( func ).ToLower();
				value = row.GetAttr( key );
			} else {
				// string.Equals is case-sensitive, so only the exact upper-case name takes the
				// column-name path.
				if ( functionName.Equals( "CONVERTCURRENCY" ) ) {
					value = row.GetAttr( ( ( SQLFuncParam ) func.parms.GetItem( 0 ) ).selectItem.columnName.ToLower() );
				} else {
					value = row.GetAttr( func.name.ToLower() );
				}
			}
			return value;
		}
		/// <summary>
		/// Always returns true, for every function of this type.
		/// </summary>
		public override bool ProcessAsFirstarg() {
			bool result = true;
			return result;
		}
		public override bool RequiresAlias() {
			bool result = needsAlias;
			return result;
		}
	}

}
