/*
 * Handles an add request for a price level. Execute creates one PriceLevelBuilder, passes it
 * through Vn and then BuildRequest, and wraps any exception in ProcessingException. BuildRequest
 * requires a name and fills the builder from the context through the base-class loaders. It then
 * either submits the builder and writes the response rows, or, when writetofile is set, marks the
 * builder as a full request and hands its v() text to fd.
 */
using System;

namespace QuickBooksAdapter
{
    internal class PriceLevelAddRequest : PriceLevelBase, IRequestHandler
    {
        public void Execute(RequestContext context)
        {
            PriceLevelBuilder knPriceLevel = new PriceLevelBuilder();
            try
            {
                Vn(context, knPriceLevel);
                BuildRequest(context, knPriceLevel);
            }
            catch (Exception ex)
            {
                throw new ProcessingException(ex);
            }
        }
        public string GetRequestTag()
        {
            string sSql = "";
            return sSql;
        }
        #region Build_request

        private void BuildRequest(RequestContext context, PriceLevelBuilder knPriceLevel)
        {
            // When StringHelper2.No reports the name as absent, the request fails before any field
            // or item line is loaded.
            if (StringHelper2.No(context.DZ("name")))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "PriceLevel name is missing.");
            }

            LoadFields(context, knPriceLevel);
            LoadItemLines(context, knPriceLevel);

            v(context, "PriceLevelAdd");

            if (StringHelper2.No(context.DZ("writetofile")))
            {
                try
                {
                    knPriceLevel.s();
                    db(knPriceLevel);
                }
                catch (Exception ex)
                {
                    throw new ProcessingException(ex);
                }
                finally
                {
                    // Being in finally, this call runs whether s() and db() succeed or throw.
                    v(context, null, knPriceLevel.v());
                }
                // Output is written only after a successful submit, because a caught exception is
                // rethrown as ProcessingException.
                Y(context, "PriceLevelAdd");
                AppendLineItems(context, knPriceLevel,"");

            }
            else
            {
                knPriceLevel.Y("FullRequest=True");
                fd(context, knPriceLevel.v());
            }
        }
        #endregion Build_request

        #region Vars_setting
        internal protected override int RequestMode()
        {
            // The value 0 selects the add branches in LoadItemLines.
            int nRequestType = 0; // add operation
            return nRequestType;
        }
        #endregion Vars_setting
    }
}
