/*
 * Fills a deposit-update request and describes its inputs. FillRequest first passes a version
 * value and 7.0 to Sm, then runs az, and then requires a non-empty id. After that it adds
 * IncludeRetElements and the id to a DepositDeleter and runs a fixed list of inherited steps
 * around the builder call Yh. No try/catch surrounds these steps, so the ErrorFactory error and
 * any failure from the inherited steps reach the caller unchanged. GetInfoXml builds the matching
 * rsb:info description, including a qbxmlversion input with a default of 7.0.
 */
using System;
namespace QbXmlRequests
{
    class DepositUpdate : DeleteDepositBase, IRequestProcessor
    {
        public void FillRequest(RequestContext context)
        {
            DepositDeleter input = new DepositDeleter();
            // The version value is read with an empty key. It goes to Sm together with 7.0 before
            // any other input is read, so Sm can reject the request before the builder is touched.
            string version = context.TF("");
            Sm(version, 7.0);
            az(context, input);
            string depositId = context.TF("id");
            // A null id and "" both fall through to the else branch, so only a non-empty id
            // continues. For example, id="" throws the 500 error naming Deposit.
            if (depositId != null && !depositId.Equals(""))
            {
            }
            else
            {
                throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to update.", "Deposit");
            }
            if (!FlagHelper.rW(context.TF("includeretelements")))
            {
                input.wo("IncludeRetElements=" + context.TF("includeretelements"));
            }
            // The id is set only after IncludeRetElements has been added.
            input.wF(depositId);
            t(context, input);
            j(context, input);
            // Yh is the only argument-free builder call here: t and j run before it, and w and S
            // run after it.
            input.Yh();
            w(context, input);
            S(context, input);
        }
        public string GetInfoXml()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                   desc='Updates a Deposit in QuickBooks.'>");
            // The two inherited fragments dmo and dmp are joined and appended as one string.
            info.MP(dmo + dmp);
            info.MP("<input name=qbxmlversion    desc='The version of QBXML used.  It is recommended that you set the QBXMLVersion property to correspond to the version of QuickBooks you are interacting with. The default value is 7.0.'  def='7.0' />");
            info.MP("<input name=id              desc='The Deposit ID. The Deposit must exist in QuickBooks.' required=true/>");
            info.MP("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: DepositLineItems.' />");
            info.MP("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
            info.MP(t());
            info.MP(p());
            info.MP(dmq);
            info.MP(o);
            info.MP(J);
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
