/*
 * Fills a journal-entry-update request and describes its inputs. FillRequest runs xE on a
 * JournalEntryDeleter, adds IncludeRetElements when given, and requires an id. It then runs G, f,
 * N, the builder call Z, q and i in that order. Every exception, including the missing-id error,
 * is wrapped in a HandlerException.
 */
using System;
namespace QbXmlRequests
{
    class JournalEntryUpdate : DeleteJournalEntryBase, IRequestProcessor
    {
        public void FillRequest(RequestContext context)
        {
            JournalEntryDeleter input = new JournalEntryDeleter();
            try
            {
                // xE runs before the id check, so its changes are already applied when a missing
                // id is rejected.
                this.xE(context, input);
                if (!FlagHelper.rW(context.TF("includeretelements")))
                {
                    input.UW("IncludeRetElements=" + context.TF("includeretelements"));
                }
                // When rW is true for TF("id"), the 500 error naming JournalEntry is thrown and
                // then wrapped by the catch.
                if (!FlagHelper.rW(context.TF("id")))
                {
                    input.UG(context.TF("id"));
                }
                else
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to update.", "JournalEntry");
                G(context, input);
                f(context, input);
                N(context, input);
                // Z separates G, f and N from q and i.
                input.Z();
                this.q(context, input);
                i(context, input);

            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }
        }
        public string GetInfoXml()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                     desc='Updates a Journal Entry in QuickBooks.'>");
            // The inherited fragments I, t(), dmq and D surround the explicit id and outputitem
            // inputs.
            info.MP(I);
            info.MP("<input name=id                desc='The journal entry ID. The journal entry must exist in QuickBooks.' required=true/>");
            info.MP("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
            info.MP(t());
            info.MP(dmq);
            info.MP(D);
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
