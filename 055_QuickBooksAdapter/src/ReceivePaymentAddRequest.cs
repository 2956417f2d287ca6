/*
 * Handles a receive-payment add. Process creates the builder and passes it to EW, then
 * InsertReceivePayment copies the request fields and applied-to lines onto it. When writetofile is
 * empty the builder goes through JM/dg, then custom fields are applied and the payment is read
 * back into the context; otherwise FullRequest=True is added instead.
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
    /// QuickBooks ReceivePayment Data Access Extensions.
    /// </summary>
    internal class ReceivePaymentAddRequest : ReceivePaymentResponseBase, IRequestHandler
    {
        /**
         * Insert the/a ReceivePayment.
         */
        public void Process(RequestContext context)
        {
            ReceivePaymentRequestBuilder rpt = new ReceivePaymentRequestBuilder();

            try
            {
                EW(context, rpt);

                InsertReceivePayment(context, rpt);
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

        private void InsertReceivePayment(RequestContext context, ReceivePaymentRequestBuilder builder)
        {
            ApplyRequestFields(context, builder);

            v(context, "ReceivePaymentAdd",null);

            if (StringHelper2.No(context.DZ("writetofile"))) {

                try
                {
                    builder.JM();

                    dg(builder);
                }
                catch (Exception e)
                {
                    throw new ProcessingException(e);
                }
                finally
                {
                    v(context, null, builder.JY());
                }

                Y(context, "ReceivePaymentAdd", null);

                ApplyCustomFields(context, builder);

                this.ReadPayments(context, builder, "Add ReceivePayment Success.");
            }
            else
            {
                builder.ye("FullRequest=True");
                fd(context, builder.JY());
            }
        }

        /// <summary>
        /// Level 0 sends ApplyAppliedToLines down its insert path, where appliedto_behavior is not
        /// used and autoapply must be Custom when lines are given. It also leaves the
        /// appliedto_behavior entry out of GetInputFieldsXml.
        /// </summary>
        protected internal override int GetVersionLevel()
        {
            int kind = 0;
            return kind;
        }
    }
}
