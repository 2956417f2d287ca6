/*
 * Serves embedded script text and settings records per product from two static tables, which the
 * static constructor fills once under upper-cased product names. GetDatabase hands out an instance
 * that takes both tables' entries for one product, or keeps the empty collections from the private
 * constructor when the product is unknown. Instance lookups upper-case the script name first, so
 * callers may use any case. GetScript returns null for a missing or empty name, and HasScript and
 * GetScriptNames build on the same instance fields.
 */
using System;
using System.Collections.Generic;

namespace Aggregates
{

	/// <summary>
	/// This class contains base knowledgebase scripts.
	/// </summary>
	internal class ScriptCatalog
	{

		/// <summary>
		/// Shared by every instance: the outer key is an upper-cased product name and the inner
		/// collection maps upper-cased script names to script text. GetDatabase reads from it and
		/// never writes to it, so after the static constructor it is only read.
		/// </summary>
		private static KeyedCollection<string, KeyedCollection<string, string>> scriptsByProduct = new KeyedCollection<string, KeyedCollection<string, string>>();
		/// <summary>
		/// Holds settings records per upper-cased product name. It is filled in the same static
		/// constructor as the script table, and GetDatabase reads it under the same key.
		/// </summary>
		private static KeyedCollection<string, List<string[]>> settingsByProduct = new KeyedCollection<string, List<string[]>>();

		/// <summary>
		/// Starts empty from the private constructor. GetDatabase replaces it with the product's
		/// entry from the shared table when that product is known.
		/// </summary>
		private KeyedCollection<string, string> scripts;
		/// <summary>
		/// Same lifecycle as scripts. GetRecords returns this field itself, not a copy.
		/// </summary>
		private List<string[]> settings;

		/// <summary>
		/// Private so that GetDatabase and GetDefault are the only ways to get an instance. The
		/// empty defaults mean an unknown product still gives a usable catalog instead of null.
		/// </summary>
		private ScriptCatalog()
		{
			scripts = new KeyedCollection<string, string>();
			// ColumnList<string[]> is assigned to a List<string[]> field, so ColumnList must
			// derive from List<string[]>.
			settings = (new ColumnList<string[]>());
		}

		/// <summary>
		/// Runs once, before the first use of any member of the class. BuildSettings runs first, so
		/// the settings table is filled before any script is added for the product.
		/// </summary>
		static ScriptCatalog()
		{
			BuildSettings();

			// Builds the product's scripts
			KeyedCollection<string, string> gp = new KeyedCollection<string, string>();
			// The product key uses culture-sensitive ToUpper, matching HasDatabase and
			// GetDatabase, which upper-case their argument the same way before looking it up.
			scriptsByProduct.V("DynamicsGP".ToUpper(), gp);

			// Builds base/knowledgebase embedded scripts.
			gp.V("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\"></rsb:info><rsb:call op=\"dynamicsgpadoTestConnection\" /></rsb:script>");
			// Script names are written upper-case here because GetScript upper-cases the requested
			// name before the lookup. For example, GetScript("sys_data.rsd") becomes
			// "SYS_DATA.RSD" and matches this entry, while a key written in mixed case could never
			// be found.
			gp.V("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified OData service. Normally you do not use this table directly. It is used when you access data from custom lists.\"><attr name=\"Id\" desc=\"Name of the item being passed in.\" key=\"true\" /><input name=\"*\" desc=\"Input varies depending on the table.\" /><input name=\"Table\" desc=\"The name of the table.\" required=\"true\" /><input name=\"Filter\" desc=\"An optional custom filter that can be used instead of the one generated from the query.\" /><input name=\"QueryOptions\" desc=\"\" /><input name=\"InlineColumns\" desc=\"In-line columns to return. In-line columns are entities associated with the row.\" /><input name=\"InlineData\" desc=\"The content of the in-line data. If this parameter is set, the product will parse this data instead of getting data from the source.\" /><input name=\"DirectUrl\" desc=\"A direct URL to get data from. Overrides all other inputs other than InlineData and gets data from this URL.\" /></rsb:info><rsb:set attr=\"_input.PseudoColumns\" value=\"Filter,QueryOptions,InlineColumns,InlineData,DirectUrl\" /><rsb:script method=\"GET\"><rsb:call op=\"dynamicsgpadoExecuteSelect\"><rsb:push /></rsb:call></rsb:script><rsb:script method=\"POST\"><rsb:call op=\"dynamicsgpadoExecuteWrite\"><rsb:push /></rsb:call></rsb:script><rsb:script method=\"DELETE\"><rsb:call op=\"dynamicsgpadoExecuteWrite\"><rsb:push /></rsb:call></rsb:script><rsb:script method=\"MERGE\"><rsb:call op=\"dynamicsgpadoExecuteWrite\"><rsb:push /></rsb:call></rsb:script></rsb:script>");
			gp.V("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\" /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>");
			gp.V("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tablecolumns\" description=\"This script lists the table columns.\"><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" /><attr name=\"SystemDataType\" desc=\"The data type of the column.\" /><attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" /><attr name=\"Description\" desc=\"The description of the column.\" /><input name=\"TableName\" desc=\"The name of the table to describe.\" /></rsb:info><rsb:call op=\"dynamicsgpadoListColumns\"><rsb:push /></rsb:call></rsb:script>");
			gp.V("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tables\" description=\"This lists the available tables.\"><attr name=\"Id\" /><attr name=\"SchemaName\" /><attr name=\"CatalogName\" /><attr name=\"Type\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"TableType#\" desc=\"Determines if the resource is a TABLE or a VIEW\" /></rsb:info><rsb:call op=\"dynamicsgpadoListTables\" in=\"_input\"><rsb:push /></rsb:call></rsb:script>");
			// Names ending in .RSB and .RSD share one collection, so each full name, extension
			// included, must be unique within the product.
			gp.V("CREATESCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table or view.\"><input name=\"TableName\" desc=\"The name of the table or view.\" required=\"True\" /><input name=\"FileName\" desc=\"The full file path and name of the schema to generate. Ex : 'C:\\\\Users\\\\User\\\\Desktop\\\\Filters\\\\Filters.rsd'\" /><input name=\"FileStream\" desc=\"An instance of an output stream where file data is written to. Only used if LocalFolderPath is not set.\" streamoutput=\"true\" /><output name=\"Result\" desc=\"Returns Success or Failure.\" /><output name=\"FileData\" desc=\"If the FileName input is empty.\" /></rsb:info><rsb:set attr=\"_input.getop\" value=\"dynamicsgpadoExecuteSelect\" /><rsb:set attr=\"_input.postop\" value=\"dynamicsgpadoExecuteWrite\" /><rsb:set attr=\"_input.mergeop\" value=\"dynamicsgpadoExecuteWrite\" /><rsb:set attr=\"_input.deleteop\" value=\"dynamicsgpadoExecuteWrite\" /><rsb:call op=\"coreCreateSchema\"><rsb:push /></rsb:call></rsb:script>");
			gp.V("VOIDCASHRECEIPT.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"VoidCashReceipt\" desc=\"This stored procedure voids a cash receipt.\"><input name=\"Id\" desc=\"The receivables document key object that specifies the cash receipt to void.\" required=\"True\" /><output name=\"Result\" desc=\"Returns Success or Failure.\" /></rsb:info><rsb:set attr=\"Method\" value=\"VoidCashReceipt\" /><rsb:set attr=\"gpobject\" value=\"CashReceipt\" /><rsb:call op=\"dynamicsgpadoExecuteSP\"><rsb:push /></rsb:call></rsb:script>");
			gp.V("VOIDPURCHASEORDER.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"VoidPurchaseOrder\" desc=\"This stored procedure voids a purchase order document.\"><input name=\"Id\" desc=\"The purchase transaction key object that specifies the purchase order to void.\" required=\"True\" /><output name=\"Result\" desc=\"Returns Success or Failure.\" /></rsb:info><rsb:set attr=\"Method\" value=\"VoidPurchaseOrder\" /><rsb:set attr=\"gpobject\" value=\"PurchaseOrder\" /><rsb:call op=\"dynamicsgpadoExecuteSP\"><rsb:push /></rsb:call></rsb:script>");
			gp.V("VOIDRECEIVABLESCREDITMEMO.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"VoidReceivablesCreditMemo\" desc=\"This stored procedure voids a receivables credit memo.\"><input name=\"Id\" desc=\"The receivables document key object that specifies the receivables credit memo to void.\" required=\"True\" /><output name=\"Result\" desc=\"Returns Success or Failure.\" /></rsb:info><rsb:set attr=\"Method\" value=\"VoidReceivablesCreditMemo\" /><rsb:set attr=\"gpobject\" value=\"ReceivablesCreditMemo\" /><rsb:call op=\"dynamicsgpadoExecuteSP\"><rsb:push /></rsb:call></rsb:script>");
			gp.V("VOIDRECEIVABLESRETURN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"VoidReceivablesReturn\" desc=\"This stored procedure voids a receivables return.\"><input name=\"Id\" desc=\"The receivables document key object that specifies the receivables return to void.\" required=\"True\" /><output name=\"Result\" desc=\"Returns Success or Failure.\" /></rsb:info><rsb:set attr=\"Method\" value=\"VoidReceivablesReturn\" /><rsb:set attr=\"gpobject\" value=\"ReceivablesReturn\" /><rsb:call op=\"dynamicsgpadoExecuteSP\"><rsb:push /></rsb:call></rsb:script>");
			gp.V("VOIDSALESBACKORDER.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"VoidSalesBackorder\" desc=\"This stored procedure voids a sales backorder.\"><input name=\"Id\" desc=\"The sales document key object that specifies the sales backorder to void.\" required=\"True\" /><output name=\"Result\" desc=\"Returns Success or Failure.\" /></rsb:info><rsb:set attr=\"Method\" value=\"VoidSalesBackorder\" /><rsb:set attr=\"gpobject\" value=\"SalesBackorder\" /><rsb:call op=\"dynamicsgpadoExecuteSP\"><rsb:push /></rsb:call></rsb:script>");
			gp.V("VOIDSALESINVOICE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"VoidSalesInvoice\" desc=\"This stored procedure voids a sales invoice.\"><input name=\"Id\" desc=\"The sales document key object that specifies the sales invoice to void.\" required=\"True\" /><output name=\"Result\" desc=\"Returns Success or Failure.\" /></rsb:info><rsb:set attr=\"Method\" value=\"VoidSalesInvoice\" /><rsb:set attr=\"gpobject\" value=\"SalesInvoice\" /><rsb:call op=\"dynamicsgpadoExecuteSP\"><rsb:push /></rsb:call></rsb:script>");
			gp.V("VOIDSALESORDER.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"VoidSalesOrder\" desc=\"This stored procedure voids a sales order.\"><input name=\"Id\" desc=\"The sales document key object that specifies the sales order to void.\" required=\"True\" /><output name=\"Result\" desc=\"Returns Success or Failure.\" /></rsb:info><rsb:set attr=\"Method\" value=\"VoidSalesOrder\" /><rsb:set attr=\"gpobject\" value=\"SalesOrder\" /><rsb:call op=\"dynamicsgpadoExecuteSP\"><rsb:push /></rsb:call></rsb:script>");
			gp.V("VOIDSALESQUOTE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"VoidSalesQuote\" desc=\"This stored procedure voids a sales quote.\"><input name=\"Id\" desc=\"The sales document key object that specifies the sales quote to void.\" required=\"True\" /><output name=\"Result\" desc=\"Returns Success or Failure.\" /></rsb:info><rsb:set attr=\"Method\" value=\"VoidSalesQuote\" /><rsb:set attr=\"gpobject\" value=\"SalesQuote\" /><rsb:call op=\"dynamicsgpadoExecuteSP\"><rsb:push /></rsb:call></rsb:script>");
			gp.V("VOIDSALESRETURN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"VoidSalesReturn\" desc=\"This stored procedure voids a sales return.\"><input name=\"Id\" desc=\"The sales document key object that specifies the sales return to void.\" required=\"True\" /><output name=\"Result\" desc=\"Returns Success or Failure.\" /></rsb:info><rsb:set attr=\"Method\" value=\"VoidSalesReturn\" /><rsb:set attr=\"gpobject\" value=\"SalesReturn\" /><rsb:call op=\"dynamicsgpadoExecuteSP\"><rsb:push /></rsb:call></rsb:script>");
			gp.V("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			gp.V("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
			gp.V("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			gp.V("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
		}

		/// <summary>
		/// Gets an embedded script, or returns null if not found.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public string GetScript(string name)
		{
			// Stays null when the name is null, empty or not registered, so callers cannot tell
			// these cases apart from the return value alone.
			String result = null;
			if (!string.IsNullOrEmpty(name))
			{
				// Invariant upper-casing makes the lookup independent of the current culture.
				// Product names, by contrast, are upper-cased with the current culture.
				string key = name.ToUpperInvariant();
				// The key is checked before the read, so a missing name gives null rather than
				// whatever a failed read would do.
				if (scripts.ContainsKey(key))
				{
					result = scripts.H(key);
				}
			}
			return result;
		}

		/// <summary>
		/// Gets all embedded settings records.
		/// </summary>
		public List<string[]> GetRecords()
		{
			// The caller receives the catalog's own list. Adding or removing records through it
			// changes what this instance, and any other holder of the same list, sees.
			return settings;
		}

		/// <summary>
		/// Gets whether or not the catalog contains the specified embedded script.
		/// </summary>
		public bool HasScript(string name)
		{
			// Because it goes through GetScript, a null or empty name gives false instead of
			// throwing.
			return !(GetScript(name) == null);
		}

		/// <summary>
		/// Gets the names of all embedded scripts.
		/// </summary>
		public string[] GetScriptNames()
		{
			// Items come back in the iterator's order, which is not sorted here.
			TableTypeIterator iterator = scripts.k();
			// The array is sized from scripts before the loop. If the iterator yields more items
			// than this size, the write on the next lines throws IndexOutOfRangeException. If it
			// yields fewer, the trailing slots stay null.
			string[] result = new string[scripts.I()];
			int index = 0;
			while (iterator.Kl())
			{
				// Each iterator item is cast to string. An item of another type would throw
				// InvalidCastException.
				result[index++] = (string)iterator.CZ();
			}
			return result;
		}

		/// <summary>
		/// Gets embedded resources for the default product.
		/// </summary>
		public static ScriptCatalog GetDefault()
		{
			// Passes the same product name the static constructor passes to both tables, so this
			// looks up the built-in entry.
			ScriptCatalog ret = GetDatabase("DynamicsGP");
			return ret;
		}

		/// <summary>
		/// Gets whether or not a ScriptCatalog exists for the specified product.
		/// </summary>
		/// <param name="product">Name of the product</param>
		/// <returns>True if exists.</returns>
		public static bool HasDatabase(string product)
		{
			// A null product throws NullReferenceException at ToUpper. Upper-casing lets callers
			// use any case, so "gp" and "Gp" both check the key "GP".
			string sprod = product.ToUpper();
			bool ret = scriptsByProduct.ContainsKey(sprod);
			return ret;
		}

		/// <summary>
		/// Gets embedded resources for the specified product.
		/// </summary>
		/// <param name="product">Name of the product</param>
		public static ScriptCatalog GetDatabase(String product)
		{
			// As in HasDatabase, a null product throws here before any lookup.
			string sprod = product.ToUpper();
			// An instance is created for every call, even for an unknown product. The result is
			// never null, so callers that need to tell known from unknown products must call
			// HasDatabase.
			ScriptCatalog ret = new ScriptCatalog();
			// Only the scripts table is checked. The settings read that follows uses the same key,
			// and the static constructor passes that same key to both tables.
			if (scriptsByProduct.ContainsKey(sprod))
			{
				// The instance holds what the shared table yields for this product rather than
				// building its own collection, so repeated calls for one product draw on the same
				// shared data.
				ret.scripts = scriptsByProduct.H(sprod);
				ret.settings = (settingsByProduct.H(sprod));
			}
			return ret;
		}

		/// <summary>
		/// The list is passed to settingsByProduct before AddSettings runs. Any records added
		/// afterwards therefore go into the same list object that was handed to the table.
		/// </summary>
		private static void BuildSettings()
		{
			List<string[]> settings = (new ColumnList<string[]>());
			settingsByProduct.V("DynamicsGP".ToUpper(), settings);
			AddSettings(settings);
		}

		private static void AddSettings(List<string[]> settings)
		{
		}
	}
}
