/*
 * Holds a fixed set of named script texts and a column list for each provider, built once in the
 * static constructor under upper-cased provider keys. Only the "AmazonDynamoDB" provider is
 * registered, with its script texts keyed by upper-cased names ending in .RSD or .RSB. Callers get
 * an instance from d (or w for the registered provider). That instance holds the provider's script
 * table and column list, or empty ones when the provider is unknown. Lookups on the instance
 * upper-case the script name, so callers may use any letter case.
 */
using os7;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;

namespace dds240O
{
	/// <summary>
	/// Private constructor means instances come only from d or w. Each call creates a new instance.
	/// </summary>
	internal class LI
	{
		/// <summary>
		/// Static table of script tables, keyed by the provider name upper-cased with ToUpper.
		/// Filled once in the static constructor and read by n and d.
		/// </summary>
		private static gUk<string, gUk<string, string>> scriptsByProvider = new gUk<string, gUk<string, string>>();

		/// <summary>
		/// Static table of column lists, keyed the same way as scriptsByProvider. d reads both
		/// tables with one key, so a provider needs an entry in each.
		/// </summary>
		private static gUk<string, List<string[]>> columnsByProvider = new gUk<string, List<string[]>>();

		/// <summary>
		/// Script texts for this instance, keyed by upper-cased script name. This stays an empty
		/// instance table unless d finds the provider.
		/// </summary>
		private gUk<string, string> scripts = new gUk<string, string>();

		/// <summary>
		/// Column list for this instance, replaced by d when the provider is known and returned
		/// as-is by T.
		/// </summary>
		private List<string[]> columns = new LCd<string[]>();

		private LI()
		{
		}

		/// <summary>
		/// Runs once before the class is first used. It fills both static tables for the single
		/// provider key "AMAZONDYNAMODB".
		/// </summary>
		static LI()
		{
			// Column lists are registered before the script tables. This is independent of the
			// script entries below.
			LI.InitializeColumns();
			gUk<string, string> tables = new gUk<string, string>();
			// The script table is registered under the provider key before its entries are added.
			// The same object then receives the entries below.
			LI.scriptsByProvider.F("AmazonDynamoDB".ToUpper(), tables);
			// Each entry key is an upper-cased script name. X upper-cases its argument, so a
			// lookup such as "sys_connect.rsd" finds this entry.
			tables.F("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\"></rsb:info><rsb:set attr=\"operationName\" value=\"testconnection\" /><rsb:push op=\"dynamodbadoProviderOperationCaller\" /></rsb:script>");
			tables.F("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Data\" description=\"This is a system table that provides data from the specified DynamoDB table.\"><input name=\"*\" desc=\"Input varies depending on the table.\" /><input name=\"Table\" desc=\"The name of the table.\" required=\"true\" /></rsb:info><rsb:script method=\"GET\"><rsb:push op=\"dynamodbadoProviderOperationCaller\" input=\"_input\" /></rsb:script><rsb:script method=\"POST\"><rsb:push op=\"dynamodbadoProviderOperationCaller\" input=\"_input\" /></rsb:script><rsb:script method=\"MERGE\"><rsb:push op=\"dynamodbadoProviderOperationCaller\" input=\"_input\" /></rsb:script><rsb:script method=\"GETDELETED\"><rsb:throw code=500 desc=\"GetDeleted has not been implemented yet!.\" /></rsb:script><rsb:script method=\"DELETE\"><rsb:push op=\"dynamodbadoProviderOperationCaller\" input=\"_input\" /></rsb:script></rsb:script>");
			tables.F("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\" /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>");
			tables.F("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_TableColumns\" description=\"This scripts lists the table columns.\"><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"ColumnSize\" desc=\"The size of the column.\" /><attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" /><attr name=\"SystemDataType\" desc=\"The data type of the column.\" /><attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" /><attr name=\"Description\" desc=\"The description of the column.\" /><input name=\"TableName\" desc=\"The name of the table to describe.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"listtablecolumns\" /><rsb:push op=\"dynamodbadoProviderOperationCaller\" /></rsb:script>");
			tables.F("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tables\" description=\"Lists the available tables.\"><attr name=\"Id\" /><attr name=\"SchemaName\" /><attr name=\"CatalogName\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"TableType#\" desc=\"The type of of the table.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"listtables\" /><rsb:push op=\"dynamodbadoProviderOperationCaller\" /></rsb:script>");
			// The .RSB entries declare inputs and outputs and call an operation, while the .RSD
			// entries above declare attributes for a table.
			tables.F("CREATESCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"CreateSchema\" desc=\"Generates a schema file for a specified table or view, detailing its structure and attributes for use in DynamoDB operations.\"><input name=\"TableName\" desc=\"Specifies the name of the table or view for which the schema is being created. This is a required input for schema generation.\" required=\"True\" /><input name=\"FileName\" desc=\"The full file path and name where the generated schema will be saved. If not provided, the schema will be returned in the FileData output instead. 'C:\\\\Users\\\\User\\\\Desktop\\\\table.rsd'\" /><input name=\"FileStream\" desc=\"A writable output stream where the schema data will be written if FileName is not set. This allows direct streaming of the schema data.\" streamoutput=\"true\" /><output name=\"Result\" desc=\"Indicates whether the schema creation was successful or failed. Possible values are 'Success' or 'Failure'.\" /><output name=\"FileData\" desc=\"The generated schema encoded in Base64 format. This output is only provided when FileName is not specified, allowing the schema to be handled programmatically.\" /></rsb:info><rsb:set attr=\"_input.getop\" value=\"dynamodbadoProviderOperationCaller\" /><rsb:set attr=\"_input.mergeop\" value=\"dynamodbadoProviderOperationCaller\" /><rsb:set attr=\"_input.postop\" value=\"dynamodbadoProviderOperationCaller\" /><rsb:set attr=\"_input.deleteop\" value=\"dynamodbadoProviderOperationCaller\" /><rsb:call op=\"coreCreateSchema\"><rsb:push /></rsb:call></rsb:script>");
			tables.F("CREATETABLE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"CreateTable\" description=\"Creates a new table in DynamoDB with specified partition and sort keys, along with optional billing mode and capacity settings.\"><input name=\"TableName\" required='true' desc=\"The name of the table to create, which must be between 3 and 255 characters. This is a required parameter for table creation.\" /><input name=\"PartitionKeyName\" required='true' desc=\"Specifies the name of the partition key, which is mandatory for uniquely identifying items in the table.\" /><input name=\"PartitionKeyType\" required='true' values='S,N,B' desc=\"Defines the data type of the partition key, such as 'String', 'Number', or 'Binary'. This determines how the partition key will be stored and indexed.\" /><input name=\"SortKeyName\" desc=\"Specifies the name of the sort key, which is optional and used for secondary organization of data within a partition.\" /><input name=\"SortKeyType\" values='S,N,B' desc=\"Defines the data type of the sort key, such as 'String', 'Number', or 'Binary', if a sort key is provided.\" /><input name=\"BillingMode\" default='PROVISIONED' values='PROVISIONED,PAY_PER_REQUEST' desc=\"Specifies how you are billed for throughput capacity. Options include 'PROVISIONED' for manual capacity management or 'PAY_PER_REQUEST' for on-demand scaling.\" /><input name=\"ReadCapacityUnits\" default='5' desc=\"Defines the maximum number of strongly consistent read operations per second, applicable only when 'BillingMode' is set to 'PROVISIONED'.\" /><input name=\"WriteCapacityUnits\" default='5' desc=\"Defines the maximum number of write operations per second, applicable only when 'BillingMode' is set to 'PROVISIONED'.\" /><output name=\"Success\" desc=\"Indicates the outcome of the operation. Returns 'True' if the table was created successfully, otherwise 'False'.\" /></rsb:info><rsb:set attr=\"_input.operationname\" value=\"DynamoDBCreateTable\" /><rsb:call op=\"dynamodbadoProviderOperationCaller\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");

			// Entries marked other:ishidden="true" are stored and returned like any other. The
			// hidden flag lives only inside the script text.
			tables.F("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");

			tables.F("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");

			tables.F("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");

			// This entry declares an extension column and has no push or call step.
			tables.F("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
		}

		/// <summary>
		/// Creates the provider's column list, registers it under the upper-cased provider key,
		/// then passes that same list to LoadColumns.
		/// </summary>
		private static void InitializeColumns()
		{
			List<string[]> list = new LCd<string[]>();
			LI.columnsByProvider.F("AmazonDynamoDB".ToUpper(), list);
			LI.LoadColumns(list);
		}

		/// <summary>
		/// Receives the list already registered for the provider. Anything added here becomes
		/// visible to instances obtained from d.
		/// </summary>
		private static void LoadColumns(List<string[]> columnList)
		{
		}

		/// <summary>
		/// Returns the script text for a name, or null in two cases: the name is null or empty, or
		/// its upper-cased form is not a key. For example, "Sys_Tables.rsd" becomes
		/// "SYS_TABLES.RSD" and returns that script.
		/// </summary>
		public string X(string name)
		{
			string text = null;
			bool flag = !string.IsNullOrEmpty(name);
			string result;
			if (flag)
			{
				// ToUpperInvariant keeps the lookup independent of the current culture, to match
				// the upper-case keys.
				string key = name.ToUpperInvariant();
				// The key is checked before T is called, so a missing name leaves text null rather
				// than reaching T.
				bool flag2 = !this.scripts.ContainsKey(key);
				if (!flag2)
				{
					text = this.scripts.T(key);
				}
				result = text;
			}
			else
			{
				result = text;
			}
			return result;
		}

		/// <summary>
		/// Returns the instance's column list itself, not a copy. Changes a caller makes to it stay
		/// in this instance's list.
		/// </summary>
		public List<string[]> T()
		{
			return this.columns;
		}

		/// <summary>
		/// True only when X finds a script. A null, empty or unknown name gives false.
		/// </summary>
		public bool A(string name)
		{
			return this.X(name) != null;
		}

		/// <summary>
		/// Builds an array sized by k and fills it, in enumeration order, with each item the
		/// enumerator from l yields. The cast to string requires each item to be a string.
		/// </summary>
		public string[] m()
		{
			Oke enumerator = this.scripts.l();
			string[] array = new string[this.scripts.k()];
			int num = 0;
			while (enumerator.GO())
			{
				array[num++] = (string)enumerator.GX();
			}
			return array;
		}

		/// <summary>
		/// Shortcut for d with the one provider name that the static constructor registers.
		/// </summary>
		public static LI w()
		{
			return LI.d("AmazonDynamoDB");
		}

		/// <summary>
		/// Reports whether a provider has script texts. It upper-cases the name first, so letter
		/// case does not matter. A null providerName throws NullReferenceException from ToUpper.
		/// </summary>
		public static bool n(string providerName)
		{
			string key = providerName.ToUpper();
			return LI.scriptsByProvider.ContainsKey(key);
		}

		/// <summary>
		/// Always returns a new instance and never null. For a known provider, the instance takes
		/// the script table and column list stored under the upper-cased name. For an unknown
		/// provider, it keeps its own empty collections, so X returns null for every name. A null
		/// providerName throws NullReferenceException.
		/// </summary>
		public static LI d(string providerName)
		{
			string key = providerName.ToUpper();
			LI loader = new LI();
			bool flag = LI.scriptsByProvider.ContainsKey(key);
			if (flag)
			{
				// Both tables are read with the same key. This relies on the static constructor
				// having registered the provider in each table.
				loader.scripts = LI.scriptsByProvider.T(key);
				loader.columns = LI.columnsByProvider.T(key);
			}
			return loader;
		}
	}
}
