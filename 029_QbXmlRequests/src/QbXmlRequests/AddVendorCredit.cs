/*
 * Handles the add-vendor-credit action. Handle fills one QbMessage through three base-class steps
 * in a fixed order, then takes one of two finishing paths chosen by the "writetofile" input.
 * GetDescription assembles the action's description markup from shared InfoSections and
 * XmlRequestBase fragments plus this action's own tag, and GetPriority reports 0.
 */
using System;
using System.Data.SqlTypes;


using INT_SYSInt32 = System.Int32;
using INT_SYSString = System.String;

namespace QbXmlRequests
{
    internal class AddVendorCredit : XmlRequestBase, IRequestProcessor
    {
        #region cliente
        #region IRequestProcessor Members

        public void Handle(RequestContext output)
        {

            QbMessage request = new QbMessage();
            // xH, y and t run in this order on the same message before the branch, so both
            // finishing paths start from what all three left on it.
            xH(output, request);
            y(output, request);
            t(output, request);
            bool sendRequest = FlagHelper.rW(output.TF("writetofile"));

            if (sendRequest)
            {
                request.PI();
                c(output, request);
                U(output, request);
            }
            else
            {
                // tg receives the literal "FullRequest=True" before PP is called on the next line,
                // so that call has already happened when PP's result is handed to SQ.
                request.tg("FullRequest=True");
                this.SQ(output, request.PP());
            }



        }

        public string GetDescription()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                   desc='Adds a VendorCredit in QuickBooks.'>");
            info.MP(InfoSections.I);
            info.MP(InfoSections.O);
            info.MP(o());
            info.MP(InfoSections.dmq);
            info.MP(k());
            info.MP(w());
            info.MP(XmlRequestBase.dnf);
            info.MP(XmlRequestBase.m);

            info.MP(XmlRequestBase.dng);

            info.MP(XmlRequestBase.J);

            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }


        #endregion IRequestProcessor Members
        #region cuerpo
        /// <summary>
        /// Fixed at 0 for this action, whatever the input.
        /// </summary>
        protected internal override Int32 GetPriority()
        {
            INT_SYSInt32 depth = 0;
            return depth;
        }


        #endregion
        #endregion
    }
}
