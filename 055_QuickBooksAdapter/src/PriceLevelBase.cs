/*
 * Shared base for price-level requests that copies named inputs from a RequestContext onto a
 * PriceLevelBuilder and writes the builder's data back as output fields. LoadFields copies the
 * header values and turns the type text into 1 or 2. LoadItemLines reads numbered per-item lines,
 * gets their count by the mode RequestMode reports, and matches each one against lines already in
 * the builder by list id or full name. WriteResponse then emits either one record per item line or
 * all item lines followed by a single record. In InputSpec and OutputSpec, the names ending in #
 * are the per-item fields that are read and written by line index.
 */
using System;

namespace QuickBooksAdapter
{
    internal class PriceLevelBase : BaseRequestBuilder
    {
        /// <summary>
        /// Accepted input fields, given as one concatenated string of input elements, each with a
        /// name and a desc.
        /// </summary>
        public static string InputSpec =
"<input name=name           \t\t                          desc='The name of the PriceLevel.'/>" +
"<input name=priceleveltype                              desc='The type of the PriceLevel.  Either FixedPercentage or PerItem.'/>" +
"<input name=isactive                                    desc='This property indicates whether the object is currently enabled for use by QuickBooks.'/>" +
"<input name=pricelevelfixedpercentage                   desc='A fixed discount percentage for the price level.'/>" +
"<input name=pricelevelperitemret_itemref_listId#        desc='A fixed discount percentage for the price level.'/>" +
"<input name=pricelevelperitemret_itemref_fullname#      desc='A reference to the Id of the item. Either the Id or FullName property of the item is required on insertion.'/>" +
"<input name=pricelevelperitemret_customprice#           desc='A reference to the name of the item. Either the Id or FullName property of the item is required on insertion.'/>" +
"<input name=pricelevelperitemret_custompricepercent#    desc='A fixed amount for the price.'/>" +
"<input name=pricelevelperitemret_currencyref_listid     desc='A reference to the list id of the currency.'/>" +
"<input name=pricelevelperitemret_currencyref_fullname   desc='A reference to the FullName of the currency.'/>";

        /// <summary>
        /// Output fields: the inputs plus id, editsequence, timecreated and timemodified.
        /// </summary>
        public static string OutputSpec =
"<output name=id           \t\t                           desc='The id of the PriceLevel.'/>" +
"<output name=name           \t\t                         desc='The name of the PriceLevel.'/>" +
"<output name=priceleveltype                              desc='The type of the PriceLevel.  Either FixedPercentage or PerItem.'/>" +
"<output name=isactive                                    desc='This property indicates whether the object is currently enabled for use by QuickBooks.'/>" +
"<output name=pricelevelfixedpercentage                   desc='A fixed discount percentage for the price level.'/>" +
"<output name=pricelevelperitemret_itemref_listId#        desc='A reference to the Id of the item. Either the Id or FullName property of the item is required on insertion.'/>" +
"<output name=pricelevelperitemret_itemref_fullname#      desc='A reference to the name of the item. Either the Id or FullName property of the item is required on insertion.'/>" +
"<output name=pricelevelperitemret_customprice#           desc='A fixed amount for the price.'/>" +
"<output name=pricelevelperitemret_custompricepercent#    desc='A fixed discount percentage.'/>" +
"<output name=pricelevelperitemret_currencyref_fullname   desc='A reference to the FullName of the currency.'/>" +
"<output name=pricelevelperitemret_currencyref_listid     desc='A reference to the list id of the currency.'/>" +
"<output name=editsequence                                desc='An identifier for this copy of the object, used for versioning.'/>" +
"<output name=timecreated                                 desc='The time the PriceLevel was created.'/>" +
"<output name=timemodified                                desc='The time the PriceLevel was modified.'/>";

        #region Build_Returns
        protected internal void LoadFields(RequestContext context, PriceLevelBuilder priceLevel)
        {
            try
            {
                // Each field is set only when DZ returns non-null, so an absent input leaves the
                // builder's value unchanged.
                if (context.DZ("name") != null) priceLevel.g(context.DZ("name"));
                
                if (context.DZ("priceleveltype") != null)
                {
                    // The comparison is case-insensitive: "PerItem" and "PERITEM" both give 2, and
                    // any other text, such as "percent", throws a bad-request error.
                    string priceleveltype = context.DZ("priceleveltype").ToLower();
                    if (priceleveltype.Equals("fixedpercentage")){
                        priceLevel.W(1);
                    }
                    else if (priceleveltype.Equals("peritem"))
                    {
                        priceLevel.W(2);
                    }
                    else
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "Unknown {0}. Please set one of the following: {1}.", "PriceLevelType", "FixedPercentage, PerItem");
                    }
                }
                
                // Unlike the fields around it, isactive is skipped by the same StringHelper2.No
                // test that guards the required name, not by a null check.
                if (!StringHelper2.No(context.DZ("isactive")))
                {
                    priceLevel.c(BoolFormatter.f(context.DZ("isactive")));
                }
                if (context.DZ("pricelevelfixedpercentage") != null) priceLevel.J(fB(context.DZ("pricelevelfixedpercentage")));
                // The currency values are passed to Y as name=value text, and WriteRecord later
                // queries Y with the same names, CurrencyName and CurrencyId.
                if (context.DZ("pricelevelperitemret_currencyref_fullname") != null) priceLevel.Y("CurrencyName="+context.DZ("pricelevelperitemret_currencyref_fullname"));
                if (context.DZ("pricelevelperitemret_currencyref_listid") != null) priceLevel.Y("CurrencyId=" + context.DZ("pricelevelperitemret_currencyref_listid"));

            }
            catch (Exception ex)
            {
                throw new ProcessingException(ex);
            }
        }

        protected internal void LoadItemLines(RequestContext context, PriceLevelBuilder priceLevel)
        {
            int nLinesCount = 0;
            int i;

            if (RequestMode() == 1)
            { // update
                // In update mode the line count comes directly from the item_behavior input.
                nLinesCount = context.DV("item_behavior");
            }
            else if (RequestMode() == 0)
            { // add
                // get max id
                IStringStore g = context.Fa();
                // In add mode the count is the largest bN value over all stored keys matching
                // pricelevelperitemret_itemref*. For example, values 1 and 3 give 3 lines, and no
                // matching keys give 0, which skips the loop below.
                string[] itemsIds = g.bU("pricelevelperitemret_itemref*");
                nLinesCount = 0;
                for (i = 0; i < itemsIds.Length; i++)
                {
                    if (g.bN(itemsIds[i]) > nLinesCount)
                        nLinesCount = g.bN(itemsIds[i]);
                }
            }

            for (i = 0; i < nLinesCount; i++)
            {

                // Each per-line value is fetched by index i and may be null when that line omits
                // it.
                String pricelevelperitemret_itemref_listId = context.yb("pricelevelperitemret_itemref_listId", i);
                String pricelevelperitemret_itemref_fullname = context.yb("pricelevelperitemret_itemref_fullname", i);
                String pricelevelperitemret_customprice = context.yb("pricelevelperitemret_customprice", i);
                String pricelevelperitemret_custompricepercent = context.yb("pricelevelperitemret_custompricepercent", i);

                // try to defind mode: add or update
                String itemRequestType = "ADD";
                // An item that matches no existing line is written at index O(), the line count
                // taken before c() runs.
                int itemIdx = priceLevel.O();
                for (int j = 0; j < priceLevel.O(); j++)
                {
                    // An item matches an existing line when its list id or its full name equals
                    // that line's value, ignoring case. The first match wins and switches the item
                    // to UPDATE at that index.
                    if ((pricelevelperitemret_itemref_listId != null && priceLevel.f(j).ToLower().Equals(pricelevelperitemret_itemref_listId.ToLower()))
                            || (pricelevelperitemret_itemref_fullname != null && priceLevel.s(j).ToLower().Equals(pricelevelperitemret_itemref_fullname.ToLower())))
                    {
                        itemIdx = j;
                        itemRequestType = "UPDATE";
                        break;
                    }
                }

                if (RequestMode() == 1)
                { // update operation
                    if (itemRequestType.ToUpper().Equals("ADD"))
                    {
                        priceLevel.c();
                    }
                    else if (itemRequestType.ToUpper().Equals("UPDATE"))
                    {
                        // When a matched line is updated, a missing name or id is taken from the
                        // existing line, so the setters below rewrite it with its current value.
                        if (pricelevelperitemret_itemref_fullname == null) pricelevelperitemret_itemref_fullname = priceLevel.s(itemIdx);
                        if (pricelevelperitemret_itemref_listId == null) pricelevelperitemret_itemref_listId = priceLevel.f(itemIdx);
                    }
                }
                else if (RequestMode() == 0)
                { // add operation
                    priceLevel.c();
                }
                // A list id of "-1" is never passed to m.
                if (pricelevelperitemret_itemref_listId != null && pricelevelperitemret_itemref_listId != "-1") priceLevel.m(itemIdx, pricelevelperitemret_itemref_listId);
                if (pricelevelperitemret_itemref_fullname != null) priceLevel.h(itemIdx, pricelevelperitemret_itemref_fullname);
                // Price and percent are skipped when StringHelper2.No reports them empty;
                // otherwise fB converts them before storing.
                if (!StringHelper2.No(pricelevelperitemret_customprice)) priceLevel.u(itemIdx, fB(pricelevelperitemret_customprice));
                if (!StringHelper2.No(pricelevelperitemret_custompricepercent)) priceLevel.q(itemIdx, fB(pricelevelperitemret_custompricepercent));
            }
    }
        protected internal void AppendLineItems(RequestContext context, PriceLevelBuilder priceLevel, string iterator)
        {
            // A new empty StringSet is passed as the set of names that WriteRecord consults.
            WriteResponse(context, priceLevel, iterator, new StringSet<String>());
        }

        protected internal void WriteResponse(RequestContext context, PriceLevelBuilder priceLevel, string iterator,StringSet<String> debugBook)
        {
            // This Y call runs before any record or line output.
            Y(context, null, priceLevel.t());

            string it = context.DZ("outputitem");
            // Only an exact, case-sensitive "lineitem" selects one record per item line, and with
            // zero lines nothing more is written. Any other value writes all lines into one
            // record, then the header fields, then a single FI call.
            if (!StringHelper2.No(it) && it.Equals("lineitem"))
            {
                if (priceLevel.O() > 0)
                {
                    WriteItemLines(context, priceLevel, true, iterator, debugBook);
                }
            }
            else
            {
                WriteItemLines(context, priceLevel, false, "", debugBook);
                WriteRecord(context, priceLevel, debugBook);
                context.FI();
            }
        }

        private void WriteRecord(RequestContext context, PriceLevelBuilder priceLevel, StringSet<String> rsBook)
        {

            // When l() is 0, every guarded field is written. When it is positive, a field is
            // written only if its name is in rsBook, and the fixed percentage also needs a
            // non-empty value.
            int nullCount = rsBook.l();
            if (!(nullCount > 0 && !rsBook.Contains("ListID")))
            {
                context.yw("id", priceLevel.m());
            }
            if (!(nullCount > 0 && !rsBook.Contains("Name")))
            {
                context.yw("name", priceLevel.u());
            }
            if (!(nullCount > 0 && !rsBook.Contains("IsActive")))
            {
                context.yw("isactive", "" + priceLevel.h());
            }
            if (!(nullCount > 0 && !rsBook.Contains("EditSequence")))
            {
                context.yw("editsequence", priceLevel.Y("EditSequence"));
            }
            if (!(nullCount > 0 && (!rsBook.Contains("PriceLevelFixedPercentage") || StringHelper2.No(priceLevel.n()))))
            {
                context.yw("pricelevelfixedpercentage", priceLevel.n());
            }
            if (!(nullCount > 0 && !rsBook.Contains("CurrencyRef")))
            {
                context.yw("pricelevelperitemret_currencyref_fullname", priceLevel.Y("CurrencyName"));
            }
            if (!(nullCount > 0 && !rsBook.Contains("Currency.ListId")))
            {
                context.yw("pricelevelperitemret_currencyref_listid", priceLevel.Y("CurrencyId"));
            }
            // The timestamps ignore rsBook and are written whenever they are non-empty.
            if (!StringHelper2.No(priceLevel.Y("TimeCreated")))
            {
                context.yw("timecreated", priceLevel.Y("TimeCreated"));
            }
            if (!StringHelper2.No(priceLevel.Y("TimeModified")))
            {
                context.yw("timemodified", priceLevel.Y("TimeModified"));
            }
            // Types 1 and 2 reverse the mapping in LoadFields; any other value writes no
            // priceleveltype.
            int pltype=priceLevel.J();
            if (pltype==1) {
                context.yw("priceleveltype", "FixedPercentage");
            }else if(pltype==2) {
                context.yw("priceleveltype", "PerItem");
            }

        }

        private void WriteItemLines(RequestContext context, PriceLevelBuilder priceLevel, Boolean applyColumn, String iterator, StringSet<String> debugBook)
        {
            // In column mode every line uses row 0 and is followed by its own record and FI call.
            // Otherwise rows count up from 0, so three lines use rows 0, 1 and 2.
            int recLine = -1;
            for (int i = 0; i < priceLevel.O(); i++)
            {
                if (applyColumn)
                {
                    recLine = 0;
                }
                else
                {
                    recLine++;
                }

                context.Xy("pricelevelperitemret_itemref_listId", priceLevel.f(i), recLine);
                context.Xy("pricelevelperitemret_itemref_fullname", priceLevel.s(i), recLine);
                // Custom price is written only when non-empty, while the other three fields are
                // always written.
                if (!StringHelper2.No(priceLevel.A(i))) context.Xy("pricelevelperitemret_customprice", priceLevel.A(i), recLine);
                context.Xy("pricelevelperitemret_custompricepercent", priceLevel.x(i), recLine);

                if (applyColumn)
                {
                    WriteRecord(context, priceLevel, debugBook);
                    context.FI();
                }

            }
        }

        #endregion Build_returns

    }
}
