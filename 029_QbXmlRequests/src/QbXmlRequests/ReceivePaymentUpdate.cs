/*
 * Fills a receive-payment-update request and describes its inputs. FillRequest passes a version
 * value and 6 to Sm, runs xW on a ReceivePaymentDeleter, adds IncludeRetElements when given, and
 * requires an id. It then runs b, c, the builder call vJ, e, and finally y with a fixed success
 * message. Every exception is wrapped in a HandlerException. GetInfoXml lists the qbxmlversion,
 * id, amount, outputitem and deleteabsentlines inputs together with inherited fragments.
 */
using System;
namespace QbXmlRequests
{
    class ReceivePaymentUpdate : DeleteReceivePaymentBase, IRequestProcessor
    {
        public string GetInfoXml()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                   desc='Updates a ReceivePayment in QuickBooks. Only works with versions which support QB XML 6.0 or higher. Not supported when using QuickBooks Online Edition.'>");
            // dmo and dmp are joined and appended as one string, directly after the opening
            // rsb:info tag.
            info.MP(dmo + dmp);
            info.MP("<input name=qbxmlversion    desc='The version of QBXML used. It is recommended that you set the QBXMLVersion property to correspond to the version of QuickBooks you are interacting with. The default value is 6.0.'  def='6.0' />");
            info.MP("<input name='id'      \t\t   desc='The ReceivePayment ID.' required='true' />");
            info.MP("<input name='amount'        desc='The amount of the payment received from the Customer. This property is required.' />");
            info.MP("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,applyto'/>");
            info.MP("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: ReceivePaymentsAppliedTo.' />");
            info.MP(S());
            info.MP(dmq);
            info.MP(dne);
            info.MP("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        public void FillRequest(RequestContext context)
        {
            ReceivePaymentDeleter input = new ReceivePaymentDeleter();
            try
            {
                // The version is read with an empty key and checked by Sm against 6 before xW or
                // any builder call runs.
                string version = context.TF("");
                Sm(version, 6);
                xW(context, input);
                if (!FlagHelper.rW(context.TF("includeretelements")))
                {
                    input.Sv("IncludeRetElements=" + context.TF("includeretelements"));
                }
                // When rW is true for TF("id"), the 500 error naming ReceivePayment is thrown and
                // then wrapped by the catch.
                if (!FlagHelper.rW(context.TF("id")))
                {
                    input.SF(context.TF("id"));
                }
                else
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to update.", "ReceivePayment");
                this.b(context, input);
                c(context, input);
                // vJ separates b and c from e and y.
                input.vJ();
                e(context, input);
                // y is the last step and receives the literal "Update ReceivePayment Success." as
                // its third argument.
                this.y(context, input, "Update ReceivePayment Success.");
            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }
        }
        protected override internal int ProcessingPriority()
        {
            return 1;
        }
    }
}
