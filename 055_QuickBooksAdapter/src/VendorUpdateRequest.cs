/*
 * Updates a vendor using one VendorLookupQuery for both named rounds, "VendorQuery" with the id
 * and then "VendorMod". ReadInputFields runs between the rounds, and ReadCustomFields and
 * WriteAllOutputFields follow. Each round is bracketed by v with its tag and, in finally, v with
 * null and pL's result, then Y with the tag.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;
using Microsoft.Win32;

namespace QuickBooksAdapter
{
	internal class VendorUpdateRequest : VendorRequestBase, IRequestHandler
	{
		public void Execute(RequestContext context)
		{
			VendorLookupQuery vendor = new VendorLookupQuery();
			try {
				this.EO(context, vendor);
				this.UpdateVendor(context, vendor);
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
	
		private void UpdateVendor(RequestContext context, VendorLookupQuery vendor)
		{
			string id = context.DZ("id");
			if (!StringHelper2.No(context.DZ("includeretelements"))) {
				vendor.sm("IncludeRetElements=" + context.DZ("includeretelements"));
			}
			// A missing id throws before v is called. The id read once above is reused for sA.
			if (StringHelper2.No(id)) {
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] {
					"Vendor"
				});
			}
			v(context, "VendorQuery", null);
			try {
				vendor.sA(id);
				this.Hz(vendor);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, vendor.pL());
			}
			Y(context, "VendorQuery", vendor.pa());
			// Input fields are read after the query round and before pE starts the Mod round.
			this.ReadInputFields(context, vendor);
			v(context, "VendorMod", null);
			try {
				vendor.pE();
				this.Hz(vendor);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, vendor.pL());
			}
			Y(context, "VendorMod", null);
			ReadCustomFields(context, vendor);
			WriteAllOutputFields(context, vendor);
		}

	}
}
