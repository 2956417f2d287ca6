/*
 * Handles a purchase order add. Process creates the builder and passes it to Ej, then
 * InsertPurchaseOrder looks up the vendor, fills the ship-to address, header fields and line
 * items, and takes one of two branches depending on writetofile. Any exception from these steps
 * reaches the caller wrapped in ProcessingException. The vendor query result is set on the builder
 * before any other field is filled.
 */
using System;
using BKr;
using EvdeFen.Raldebex.Reckon;
using System.Diagnostics;
using OpenQB.QuickBooksDE;
using System.Windows.Forms;

namespace QuickBooksAdapter
{
    /// <summary>
    /// QuickBooks Purchase Order Data Access Extensions.
    /// </summary>
    internal class PurchaseOrderAddRequest : PurchaseOrderAdapter, IRequestHandler
    {
		/**
         * Insert the purchase order.
         */
        public void Process(RequestContext context)
        {
            BillRequestBuilder poadd = new BillRequestBuilder();

            try
            {
                // Ej runs on the same builder before InsertPurchaseOrder, so the vendor, address,
                // header and line steps all add to that one builder.
                Ej(context, poadd);

                InsertPurchaseOrder(context, poadd);
            }
            catch (Exception e)
            {
                throw new ProcessingException(e);
            }
        }

        public string GetRequestTypeName()
        {
            string message = "";

            return message;
        }

        private void InsertPurchaseOrder(RequestContext context, BillRequestBuilder builder)
        {
            VendorLookupQuery vendorQuery = new VendorLookupQuery();

            EO(context, vendorQuery);

            string veren = context.DZ("vendorname");
            string veid = context.DZ("vendorid");

            // A request must carry at least one of vendorname and vendorid; when both are given,
            // the branch below uses the name and ignores the id.
            if (StringHelper2.No(veren) && StringHelper2.No(veid)) {
                throw QueryErrorFactory.CreateBadRequest("500", "Vendor name or id is missing.", new object[0]);
            }

            v(context, "VendorQuery", null);

            try
            {

                if (!StringHelper2.No(veren))
                {
                    vendorQuery.sq(veren);
                    builder.lX(veren);
                }
                else
                {
                    vendorQuery.sA(veid);
                    builder.lt(veid);
                }

                Hz(vendorQuery);
            }
            catch (Exception e)
            {
                throw new ProcessingException(e);
            }
            finally
            {
                // This sits in finally, so the call with vendorQuery.pL() happens whether the
                // lookup succeeds or throws.
                v(context, null, vendorQuery.pL());
            }
			
            Y(context, "VendorQuery", vendorQuery.pa());
			
            builder.lV(s(context, "vendor", vendorQuery.W()));

            SetShipToAddress(context, builder, "add");

            base.SetHeaderFields(context, builder);
            SetLineItems(context, builder);

            v(context, "PurchaseOrderAdd", null);

            // An empty writetofile value takes the sg/HY path, where custom fields and the export
            // run only after that call returns; any other value adds FullRequest=True and skips
            // sg/HY, the custom fields and the export.
            if (StringHelper2.No(context.DZ("writetofile")))
            {
                try
                {
                    builder.sg();

                    HY(builder);
                }
                catch (Exception e)
                {
                    throw new ProcessingException(e);
                }
                finally
                {
                    v(context, null, builder.R());
                }

                Y(context, "PurchaseOrderAdd", null);
				
				SetCustomFields(context, builder);

                this.ExportDefault(context, builder);
            }
            else
            {
                builder.lr("FullRequest=True");
                fd(context, builder.R());
            }

        }

        protected internal override int GetVersionLevel()
        {
            int kind = 0;
            return kind;
        }
    }
}
