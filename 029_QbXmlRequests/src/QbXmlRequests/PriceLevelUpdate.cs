/*
 * Fills a price-level-update request and describes its inputs. FillRequest passes a version value
 * and 4 to Sm, runs xp on a PriceLevelDeleter, adds IncludeRetElements when given, and requires an
 * id. It then runs N, c, e, the builder call KX, and finally i with an extra empty-string
 * argument. Every exception is wrapped in a HandlerException.
 */
using System;
namespace QbXmlRequests
{
    class PriceLevelUpdate : DeletePriceLevelBase, IRequestProcessor
    {
        public void FillRequest(RequestContext context)
        {
            PriceLevelDeleter input = new PriceLevelDeleter();
            try
            {
                // The version is read with an empty key and checked by Sm against 4 before the
                // builder is touched, so a rejection here leaves the builder unused.
                string version = context.TF("");
                Sm(version, 4);
                xp(context, input);
                if (!FlagHelper.rW(context.TF("includeretelements")))
                {
                    input.t("IncludeRetElements=" + context.TF("includeretelements"));
                }
                // When rW is true for TF("id"), the 500 error naming PriceLevel is thrown and then
                // wrapped.
                if (!FlagHelper.rW(context.TF("id")))
                {
                    input.q(context.TF("id"));
                }
                else
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to update.", "PriceLevel");
                N(context, input);
                c(context, input);
                e(context, input);
                // KX separates N, c and e from the final i step.
                input.KX();
                i(context, input, "");
            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }
        }
        public string GetInfoXml()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                  desc='Updates a Price Level in QuickBooks. Only works with versions which support QB XML 6.0 or higher. Not supported when using QuickBooks Online Edition.'>");
            // dmo and dmp are joined and appended as one string, followed by qbxmlversion, the
            // required id, and the fragments S and m.
            info.MP(dmo + dmp);
            info.MP("<input name=qbxmlversion   desc='The version of QBXML used.  It is recommended that you set the QBXMLVersion property to correspond to the version of QuickBooks you are interacting with. The default value is 6.0.'  def='6.0' />");
            info.MP("<input name=id      \t\t    desc='The price level ID.' required='true' />");
            info.MP(S);
            info.MP(m);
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
