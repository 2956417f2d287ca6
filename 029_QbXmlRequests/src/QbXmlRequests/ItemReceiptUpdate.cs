/*
 * Fills an item-receipt-update request and describes its inputs. FillRequest runs xo on an
 * ItemReceiptDeleter and adds IncludeRetElements when given. It then proceeds only with a
 * non-null, non-empty id, setting it and running e, D, the builder call cY, b and h. No try/catch
 * surrounds these steps, so errors are not wrapped. GetInfoXml appends explicit inputs and several
 * inherited fragments in a fixed order.
 */
using System;
namespace QbXmlRequests
{
    class ItemReceiptUpdate : DeleteItemReceiptBase, IRequestProcessor
    {
        public void FillRequest(RequestContext context)
        {
            ItemReceiptDeleter input = new ItemReceiptDeleter();
            this.xo(context, input);
            // The id is read once and kept, so the same value is used both in the check and in rQ.
            string id = context.TF("id");
            // IncludeRetElements is added before the id check, so it is on the builder even when
            // the request is rejected.
            if (!FlagHelper.rW(context.TF("includeretelements")))
            {
                input.rb("IncludeRetElements=" + context.TF("includeretelements"));
            }
            // Only a non-null, non-empty id runs the update steps. For example, id="" skips every
            // step and throws the 500 error naming ItemReceipt.
            if (id != null && !id.Equals(""))
            {
                input.rQ(id);
                e(context, input);
                D(context, input);
                // cY runs between the e/D steps and the b/h steps.
                input.cY();
                this.b(context, input);
                h(context, input);
            }
            else
            {
                throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to update.", "ItemReceipt");
            }
        }
        public string GetInfoXml()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                   desc='Updates a ItemReceipt in QuickBooks.'>");
            info.MP(I);
            info.MP("<input name=id              desc='The ItemReceipt ID. The ItemReceipt must exist in QuickBooks.' required=true/>");
            info.MP("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem,linkedtxn'/>");
            info.MP("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: ItemReceiptLineItems, ItemReceiptExpenseItems.' />");
            // The inherited fragments e(), dmq, G(), w(), dnb, dnc, n and dnd follow the explicit
            // inputs in this order.
            info.MP(e());
            info.MP(dmq);
            info.MP(G());
            info.MP(w());
            info.MP(dnb);
            info.MP(dnc);
            info.MP(n);
            info.MP(dnd);
            info.MP("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        protected override internal int ProcessingPriority()
        {
            return 1;
        }
    }
}
