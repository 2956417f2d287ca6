/*
 * Supplies a fixed list of view descriptors for the catalog and an abstract base class for
 * database commands. AddViewDescriptors appends one flat string array per view to the list it is
 * given. Each array holds a kind marker followed by key and value pairs. DbCommandBase declares
 * the hooks a concrete command must supply and owns disposal: an explicit Dispose runs Close, then
 * the base Dispose, then suppresses finalization. The finalizer instead calls Dispose(false),
 * which skips Close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace NetSuiteConnector {
	internal partial class TableViewCatalog {
		/// <summary>
		/// Adds 11 arrays after any entries already in the list, without clearing or checking for
		/// duplicates. Each array has five elements: index 0 is "VIEW", then keys alternate with
		/// values, so index 2 holds the title and index 4 the description. A null list throws at
		/// the first Add.
		/// </summary>
		static private void AddViewDescriptors(List<string[]> a) {
			a.Add(new string[] {
				"VIEW",
				"title",
				"BudgetExchangeRate",
				"description",
				"Retrieves the budget expense rate from NetSuite."
			} );
			a.Add(new string[] {
				"VIEW",
				"title",
				"CustomFields",
				"description",
				"Returns information about the custom fields in NetSuite. CustomFields may be retrieved by CustomFieldType, or by a combination of CustomFieldType and InternalId. If no CustomFieldType is specified, all custom fields will be returned."
			} );
			a.Add(new string[] {
				"VIEW",
				"title",
				"CustomRecords",
				"description",
				"Returns information about the custom records in NetSuite."
			} );
			a.Add(new string[] {
				"VIEW",
				"title",
				"CustomSegments",
				"description",
				"Returns information about the custom segments in NetSuite."
			} );
			a.Add(new string[] {
				"VIEW",
				"title",
				"CustomTransactions",
				"description",
				"Returns information about the custom fields in NetSuite. CustomFields may be retrieved by CustomFieldType, or by a combination of CustomFieldType and InternalId. If no CustomFieldType is specified, all custom fields will be returned."
			} );
			a.Add(new string[] {
				"VIEW",
				"title",
				"EnumerationValues",
				"description",
				"Retrieves enumeration values for a given table. Will only return values if the TableName is specified. Only available for native tables within NetSuite and not Custom tables."
			} );
			a.Add(new string[] {
				"VIEW",
				"title",
				"MyRoles",
				"description",
				"Returns the roles available for the authenticated user. This may include information for additional accounts the user is authorized to access."
			} );
			a.Add(new string[] {
				"VIEW",
				"title",
				"PostingTransactionSummary",
				"description",
				"Retrieves a posting transaction summary from NetSuite. This is the reporting mechanism available from NetSuite. All record reference columns may be used in filter using either either the = or IN operator. Other operator types are not available. For NetSuite OneWorld customers, ConvertToSubsidiary may also be specified as the subsidiary all response values should be converted to."
			} );
			a.Add(new string[] {
				"VIEW",
				"title",
				"SavedSearches",
				"description",
				"Returns the saved searches in NetSuite. A SearchType must be specified in order to retrieve saved searches."
			} );
			a.Add(new string[] {
				"VIEW",
				"title",
				"SavedSearchRawXML",
				"description",
				"Returns the raw XML from a saved search."
			} );
			a.Add(new string[] {
				"VIEW",
				"title",
				"Transactions",
				"description",
				"A view for transactions on NetSuite. The transactions view is designed to provide a simple listing of commonly available values for transactions. Many fields may be null depending on the specific transaction type retrieved. It is recommended to use individual transaction tables such as JournalEntry, PurchaseOrder, or Invoice for more granular details."
			} );
        }
	}

    public abstract class DbCommandBase : System.Data.Common.DbCommand {
		/// <summary>
		/// Internal, so code anywhere in the assembly can reach it; nothing in this class sets or
		/// reads it.
		/// </summary>
		internal DbDataReader Reader;

		/// <summary>
		/// A concrete command must implement these four members; this class declares them but never
		/// calls them.
		/// </summary>
		internal abstract ParameterCache DeriveParameters();

		internal abstract SqlParser GetSqlParser(string A);

		internal abstract QueryStatement GetEvdeFenStatement();

		internal abstract Hashtable GetContextVariables();

		/// <summary>
		/// Runs only if no earlier Dispose reached SuppressFinalize.
		/// </summary>
		~DbCommandBase()
		{
			try
			{
				Dispose(false);
			}
			catch
			{
				/* prevent threads from throwing inside the finalizer */
			}
		}

		/// <summary>
		/// Sealed, so subclasses hook cleanup through Close instead. Close runs only on an explicit
		/// Dispose; the finalizer passes false and skips it.
		/// </summary>
		protected sealed override void Dispose(bool a)
		{
			// Any exception from Close is swallowed, so base.Dispose and SuppressFinalize still
			// run, and a failing Close leaves no trace.
			try
			{
				if (a) Close();
			}
			catch
			{
			}
			base.Dispose(a);
			// Keeps the finalizer from running after an explicit Dispose; if base.Dispose throws,
			// this line is skipped and finalization stays pending.
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Override point for releasing command resources. It runs only on an explicit Dispose,
		/// never from the finalizer thread.
		/// </summary>
		protected virtual void Close()
		{
		}

		protected DbCommandBase()
		{
		}
	}
}
