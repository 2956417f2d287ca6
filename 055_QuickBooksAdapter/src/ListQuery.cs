/*
 * Runs a list query for the entity named in the request context. ProcessRequest fills a QueryBatch
 * from context values through QueryBase.ApplyQueryFilters and the inherited Hz and fT steps,
 * executes it, writes a count, and ends with Vf. Any exception is held until the finally block,
 * where Vf runs before the error is rethrown as ProcessingException.
 */
using System;

namespace QuickBooksAdapter
{
	internal class ListQuery : QueryBase, IRequestHandler
	{
		public void ProcessRequest(RequestContext context)
		{
			System.Exception failure = null;
			QueryBatch query = new QueryBatch();
			query.pZ("WarningCodes=500");
			try
			{
				if (context.DZ("") != null)
					query.O(context.DZ(""));
				QueryBase.ApplyQueryFilters(context, query);
				// Runs after ApplyQueryFilters, so q(1) here replaces a q(0) that
				// ApplyQueryFilters sets for list-style special query types.
				if (!StringHelper2.uu(this.knownEntities, context.DZ("entityname"), true))
					query.q(1);
				this.Hz(context, query);
				this.fT(context, query);
				query.wb();
				this.m(query);
				this.Y(context, context.DZ("entityname") + "Query", query.f());
				// The parentheses make d() and u() combine before the result is appended to the
				// empty string.
				context.yw("count", "" + (query.d() + query.u()));
				context.FI();
				this.Vf(context, query);
			}
			catch (System.Exception ex)
			{
				failure = ex;
			}
			finally
			{
				// On failure Vf still runs before the rethrow; if the failure came from Vf itself
				// at the end of the try block, Vf runs a second time here.
				if (failure != null)
				{
					this.Vf(context, query);
					throw new ProcessingException(StringHelper2.gW(failure));
				}
			}
		}

		public string GetResponseSuffix()
		{
			string suffix = "";
			return suffix;
		}

		/// <summary>
		/// Entity names compared against entityname by StringHelper2.uu; an entity that uu does not
		/// match in this list leads to query.q(1).
		/// </summary>
		private string[] knownEntities = new string[]{"account", "class", "CompanyInfo", "CustomerMsg", "CustomerType", "DateDrivenTerms", "Employee", "Host", "JobType", "PaymentMethod", "PayrollItemWage", "Preferences", "PriceLevel", "SalesOrder", "SalesRep", "SalesTaxCode", "ShipMethod", "StandardTerms", "Template", "TimeTracking", "ToDo", "ARRefundCreditCard", "BuildAssembly", "Company", "DataExtDef", "VendorType", "ProfitAndLossDetail", "PayrollItemNonWage", "OtherName", "JournalEntry", "InventorySite"};
	}
}
