/*
 * Deletes one vendor. Execute applies the EO setup, then DeleteVendor validates the id and runs
 * sA(id) with Hz under "VendorQuery", followed by pb with Hz under "ListDel". Unlike the
 * transaction deletes, this one uses "ListDel". Execute rewraps every exception in
 * ProcessingException.
 */
using System;
using System.Data.OleDb;
namespace QuickBooksAdapter
{
	internal class VendorDeleteHandler: VendorRequestBase, IRequestHandler
	{
		public void Execute(RequestContext context) {
			VendorLookupQuery request = new VendorLookupQuery();
			try {
				this.EO(context, request);
				DeleteVendor(context, request);
			} catch (Exception ex) 
			{
				throw new ProcessingException(ex);
			}
		}
		
		public string GetCategory() {
			string category = "";
			return (category);
		}
		
		private void DeleteVendor(RequestContext context, VendorLookupQuery request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (!hasId) {
				string code = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = { "Vendor" };
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			v(context, "VendorQuery",null);
			try {
				try {
					request.sA(id);
					this.Hz(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.pL());
			}
			Y(context, "VendorQuery", request.pa());
			// The list delete is reached only when the lookup did not throw. pb takes no arguments
			// and acts on the same request that sA(id) set. The id and success=true are written
			// only after both calls finish.
			v(context, "ListDel",null);
			try {
				try {
					request.pb();
					this.Hz(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.pL());
			}
			Y(context, "ListDel", request.pa());
			context.yw("id", id);
			context.yw("success", "true");
			context.FI();
		}
	}
}
