/*
 * Adds a vendor. ProcessRequest builds a VendorLookupQuery, runs EO and then AddVendor, and
 * rethrows any exception as a ProcessingException. AddVendor requires a "name" value and fills the
 * query from the request. It then either runs the query and writes the results back, or, when
 * StringHelper2.No is false for "writetofile", passes pL() on to fd.
 */
using System;

namespace QuickBooksAdapter
{
	internal class VendorAddRequest : VendorRequestBase, IRequestHandler
	{
		public void ProcessRequest(RequestContext context)
		{
			VendorLookupQuery query = new VendorLookupQuery();
			query.m((string)null);
			try
			{
				this.EO(context, query);
				this.AddVendor(context, query);
			}
			catch (Exception ex)
			{
				throw new ProcessingException(ex);
			}
		}

		public string GetBodyXml()
		{
			string result = "";
			return result;
		}

		private void AddVendor(RequestContext context, VendorLookupQuery query)
		{
			bool flag = !StringHelper2.No(context.DZ("name"));
			if (!flag)
			{
				throw QueryErrorFactory.CreateBadRequest("500", "Vendor name is missing.", new object[0]);
			}
			this.ReadInputFields(context, query);
			this.v(context, "VendorAdd", null);
			flag = !StringHelper2.No(context.DZ("writetofile"));
			if (!flag)
			{
				try
				{
					query.ps();
					this.Hz(query);
				}
				catch (Exception ex)
				{
					throw new ProcessingException(ex);
				}
				finally
				{
					this.v(context, null, query.pL());
				}
				this.Y(context, "VendorAdd", null);
				this.ReadCustomFields(context, query);
				this.WriteAllOutputFields(context, query);
			}
			else
			{
				query.sm("FullRequest=True");
				this.fd(context, query.pL());
			}
		}

		protected internal override int GetRequiredVersion()
		{
			int result = 0;
			return result;
		}
	}
}
