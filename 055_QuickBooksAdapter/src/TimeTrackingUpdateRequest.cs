/*
 * Updates a time-tracking entry on one TimeTrackingRequestBuilder in two named rounds,
 * "TimeTrackingQuery" with the id and then "TimeTrackingMod". MapRequestFields runs between the
 * rounds, and AddCustomFields and WriteResponse follow. Each round is bracketed by v with its tag
 * and, in finally, v with null and the builder's result, then Y with the tag.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;
using Microsoft.Win32;

namespace QuickBooksAdapter
{
	internal class TimeTrackingUpdateRequest : TimeTrackingMapper, IRequestHandler
	{
		public void Execute(RequestContext context)
		{
			TimeTrackingRequestBuilder timeEntry = new TimeTrackingRequestBuilder();
			try {
				this.EX(context, timeEntry);
				UpdateTimeTracking(context, timeEntry);
			} catch (Exception ex) {
				// Every failure, including the missing-id error, is wrapped in
				// ProcessingException.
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
	
		private void UpdateTimeTracking(RequestContext context, TimeTrackingRequestBuilder timeEntry)
		{
			string id = context.DZ("id");
			if (!StringHelper2.No(context.DZ("includeretelements"))) {
				timeEntry.pa("IncludeRetElements=" + context.DZ("includeretelements"));
			}
			// The id is read once and reused. A missing id throws before v is ever called.
			if (StringHelper2.No(id)) {
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] {
					"TimeTracking"
				});
			}
			v(context, "TimeTrackingQuery", null);
			try {
				timeEntry.pU(id);
				this.dC(timeEntry);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, timeEntry.ww());
			}
			Y(context, "TimeTrackingQuery", timeEntry.wl());
			// Request fields are mapped after the query round and before wH starts the Mod round.
			this.MapRequestFields(context, timeEntry);
			v(context, "TimeTrackingMod", null);
			try {
				timeEntry.wH();
				this.dC(timeEntry);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, timeEntry.ww());
			}
			Y(context, "TimeTrackingMod", null);
			AddCustomFields(context, timeEntry);
			WriteResponse(context, timeEntry);
		}

	}
}
