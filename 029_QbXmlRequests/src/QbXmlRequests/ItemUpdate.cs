/*
 * Fills an item-update request and describes its inputs. FillRequest runs xx on an ItemDeleter,
 * adds IncludeRetElements when given, and requires an id. It passes newname to S whenever TF
 * returns a non-null value, then runs S, h, the builder call ls, p and R. Every exception is
 * wrapped in a HandlerException. GetInfoXml lists id, newname, account, outputitem, type and the
 * cogsaccount and assetaccount inputs, together with inherited fragments.
 */
using System;
namespace QbXmlRequests
{
    class ItemUpdate : DeleteItemBase, IRequestProcessor
    {
        public void FillRequest(RequestContext context)
        {
            ItemDeleter input = new ItemDeleter();
            try
            {
                this.xx(context, input);
                if (!FlagHelper.rW(context.TF("includeretelements")))
                {
                    input.LR("IncludeRetElements=" + context.TF("includeretelements"));
                }
                // The id is set only when rW is false for it. Otherwise the 500 error naming Item
                // is thrown and then wrapped by the catch.
                if (!FlagHelper.rW(context.TF("id")))
                {
                    input.Lo(context.TF("id"));
                }
                else
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to update.", "Item");
                // This test is a plain null check rather than rW, so any non-null value from
                // TF("newname"), including an empty string, is passed to input.S.
                if (context.TF("newname") != null)
                {
                    input.S(context.TF("newname"));
                }
                // S(context, input) is the inherited method and is different from input.S above.
                // It runs after the new name has been set.
                S(context, input);
                h(context, input);
                // ls separates S and h from p and R.
                input.ls();
                p(context, input);
                R(context, input);
            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }
        }
        public string GetInfoXml()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                      desc='Updates an Item in QuickBooks.'>");
            // The inherited fragments I, r, dmq and C are placed between the explicit input lines
            // in this order.
            info.MP(I);
            info.MP("<input name=id                 desc='The item ID. The item must exist in QuickBooks Item list.' required=true/>");
            info.MP("<input name=newname            desc='The new item new name if you want to change this as well.'/>");
            info.MP("<input name=account            desc='Account name this item is associated with.'/>");
            info.MP("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,lineitem,salestaxitem'/>");
            info.MP(r);
            info.MP(dmq);
            info.MP("<input name=type               desc='Item type to update.' />");
            info.MP("<input name=cogsaccount        desc='Cost of Goods Sold account for this item.' />");
            info.MP("<input name=assetaccount       desc='Inventory asset account for this item (if this is an inventory item).'/>");
            info.MP(C);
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
