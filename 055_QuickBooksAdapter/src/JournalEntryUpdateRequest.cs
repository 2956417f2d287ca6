/*
 * Updates a journal entry on one IRequestBuilder in two named rounds, "JournalEntryQuery" with the
 * id and then "JournalEntryMod". Header and line values are mapped in between, and AddCustomFields
 * and QueryRecords follow. Each round is bracketed by v with its tag and, in finally, v with null
 * and the builder's result, then Y with the tag.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;
using Microsoft.Win32;

namespace QuickBooksAdapter
{
	internal class JournalEntryUpdateRequest : JournalEntryRequestBase, IRequestHandler
	{
		public void Execute(RequestContext context)
		{
			IRequestBuilder entry = new IRequestBuilder();
			try {
				Es(context, entry);
				this.UpdateJournalEntry(context, entry);
			} catch (Exception ex) {
				// All failures, including the missing-id error, surface as ProcessingException.
				throw new ProcessingException(ex);
			}
		}

		public string GetRequestName()
		{
			string name = "";
			return name;
		}
	
		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
	
		private void UpdateJournalEntry(RequestContext context, IRequestBuilder entry)
		{
			if (!StringHelper2.No(context.DZ("includeretelements"))) {
				entry.Tc("IncludeRetElements=" + context.DZ("includeretelements"));
			}
			if (StringHelper2.No(context.DZ("id"))) {
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] {
					"JournalEntry"
				});
			}
			v(context, "JournalEntryQuery", null);
			try {
				entry.TH(context.DZ("id"));
				this.Hv(entry);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, entry.v());
			}
			Y(context, "JournalEntryQuery", entry.K());
			// Header fields are mapped before line items, and both are mapped after the query
			// round and before Xq starts the Mod round.
			this.MapHeaderFields(context, entry);
			MapLineItems(context, entry);
			v(context, "JournalEntryMod", null);
			try {
				entry.Xq();
				this.Hv(entry);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, entry.v());
			}
			Y(context, "JournalEntryMod", null);
			AddCustomFields(context, entry);
			QueryRecords(context, entry);
		}

	}
}
