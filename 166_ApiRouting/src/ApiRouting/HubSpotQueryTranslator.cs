/*
 * Turns a parsed SELECT query into HubSpot request text, handed out one named value at a time
 * through GetParameterValue. Resolving "HubSpotFilter" resets the operation and contactOffset
 * fields and rejects unsupported query shapes. It then walks the WHERE tree through AppendFilter
 * or applies the single-ORDER-BY rule, picks an ApiOperation for the table and builds the URL
 * text. "UrlType" and "HubSpotOffset" only read what that resolution left in the two fields, so
 * they describe the current query only when asked after "HubSpotFilter". "HubSpotSelect" builds a
 * column list with AppendSelectColumns, and a name that resolves to empty text falls back to the
 * base class.
 */
namespace ApiRouting
{
    using System;

    /// <summary>
    /// Instances keep state between calls. operation and contactOffset are written while
    /// "HubSpotFilter" is resolved and are read by later "UrlType" and "HubSpotOffset" lookups.
    /// Resolving the filter for a second query on the same instance replaces the first query's
    /// values, so lookups for two queries must not be interleaved on one instance. Rejected query
    /// shapes surface as ConnectorException, with text meant for the person who wrote the query.
    /// </summary>
    internal class HubSpotQueryTranslator : ProviderBase
    {
        /// <summary>
        /// Converts a date string to a count of milliseconds since 1970-01-01. That number is what
        /// the CreatedAt, TriggerAt and datetime-typed filter branches below put into the URL. The
        /// text goes through DateFormatter.S and p(), and only the Ticks of the result are used.
        /// The epoch comes from DateTime.Parse with no Kind set, so the two tick counts are
        /// subtracted as they stand and no time-zone adjustment happens in this method.
        /// </summary>
        private long ToUnixMilliseconds(string text)
        {
            DateFormatter date = DateFormatter.S(text);
            // A tick is 100 nanoseconds, so dividing the tick difference by 0x2710 (10,000) gives
            // milliseconds, and long integer division drops any fraction, truncating toward zero.
            // Example: a moment exactly one day after the epoch differs by 864,000,000,000 ticks
            // and yields 86,400,000. "1/1/1970" reads the same whether the culture puts month or
            // day first, so the epoch does not depend on that order. Instants before the epoch
            // give negative results.
            long milliseconds = (date.p().Ticks - DateTime.Parse("1/1/1970").Ticks) / 0x2710L;
            return milliseconds;
        }

        /// <summary>
        /// Paging offset taken from a "VID &gt; value" condition on Contacts, and returned when
        /// "HubSpotOffset" is resolved. It holds the raw condition value, not passed through
        /// StringHelper.Pi. It is cleared to empty at the start of each "HubSpotFilter" resolution.
        /// While it is empty, GetParameterValue treats the answer as missing and asks the base
        /// class instead.
        /// </summary>
        private string contactOffset = "";
        /// <summary>
        /// The endpoint chosen for the query being translated, where None means no choice has been
        /// made yet. AppendFilter branches test for None to decide whether a condition may start an
        /// endpoint or must agree with the one already picked. ResolveParameter falls back to a
        /// table-based choice when operation is still None after the WHERE tree. The value outlives
        /// the call that set it, and "UrlType" reads it later.
        /// </summary>
        private RequestRouter.ApiOperation operation = RequestRouter.ApiOperation.None;

        /// <summary>
        /// Returns a list of reserved query parameter variables.
        /// </summary>
        /// <returns>A list of reserved query parameter variables.</returns>
        public override ItemList<string> GetExtraPropertyNames()
        {
            // Starts from the base class's reserved names and adds the four names that
            // ResolveParameter answers itself. "HubSpotIsSelect" is also answered there, but it is
            // not added to this list.
            ItemList<string> names = base.GetExtraPropertyNames();
            names.Add("UrlType");
            names.Add("HubSpotOffset");
            names.Add("HubSpotSelect");
            names.Add("HubSpotFilter");
            return names;
        }

        /// <summary>
        /// Lets the HubSpot names win over the base class: ResolveParameter is tried first, and its
        /// answer is kept unless it is null or empty. Resolving a name can have side effects.
        /// Asking for "HubSpotFilter" rewrites operation and contactOffset, so the order in which a
        /// caller requests names changes what "UrlType" and "HubSpotOffset" return.
        /// </summary>
        public override string GetParameterValue(string name, QueryContext context)
        {
            string value = ResolveParameter(name, context);
            // Empty counts as missing. A name that passes none of ResolveParameter's tests reaches
            // its final else and yields "", so the base class answers it. The same happens for
            // "HubSpotOffset" when the last filter resolution saw no "VID >" condition, and for
            // "UrlType" when GetOperationName returns null.
            bool flag = (value != null) && (value.Length > 0);
            if (!flag)
            {
                value = base.GetParameterValue(name, context);
            }
            return value;
        }

        /// <summary>
        /// Dispatches on the requested name through a chain of TextUtil.L tests and returns "" for
        /// names it does not handle. The "HubSpotFilter" branch does the real work. It checks the
        /// query shape, sends the WHERE tree through AppendFilter or the single ORDER BY through
        /// the Contacts-only rule, falls back to a table-name lookup when no operation was chosen,
        /// and returns the builder's text. The other branches only read the query object or the
        /// fields that the filter branch fills.
        /// </summary>
        private string ResolveParameter(string name, QueryContext context)
        {
            // Metadata rows for the table's columns, read through md. AppendSelectColumns reads
            // their "other:selectname" and "columnname" entries. AppendFilter reads "ColumnName",
            // "systemdatatype", "other:filters" and "other:outputname" from the same rows.
            ItemList<PropertyBag> columns = context.S;
            string result;
            bool flag = TextUtil.L(name, "HubSpotOffset");
            if (flag)
            {
                // Returns whatever the most recent "HubSpotFilter" resolution stored. If asked
                // before the filter has been resolved for the current query, it returns the
                // previous query's offset, or "" on a fresh instance. An empty offset hands the
                // lookup to the base class.
                result = contactOffset ?? "";
            }
            else
            {
                flag = TextUtil.L(name, "HubSpotIsSelect");
                if (flag)
                {
                    // Reports whether context.V.E() returned a query object. The answer is always
                    // "true" or "false" and never empty, so this name never falls through to the
                    // base class.
                    result = ((context.V.E() != null) ? "true" : "false");
                }
                else
                {
                    flag = TextUtil.L(name, "UrlType");
                    if (flag)
                    {
                        // Names the ApiOperation left by the most recent "HubSpotFilter"
                        // resolution. Before any filter resolution the field holds None. A null
                        // name from GetOperationName becomes "" and so defers to the base class.
                        result = (RequestRouter.GetOperationName(operation) ?? "");
                    }
                    else
                    {
                        flag = TextUtil.L(name, "HubSpotSelect");
                        if (flag)
                        {
                            // The select list is built only when there is a query object. Without
                            // one, control drops to the "HubSpotFilter" test below with the name
                            // still "HubSpotSelect", and the result is "" unless that test passes.
                            flag = context.V.E() != null;
                            if (flag)
                            {
                                var selectBuilder = new XmlBuilder();
                                // The cast throws InvalidCastException when the query object is
                                // not a SelectQuery. Its L is passed as the select list, which
                                // AppendSelectColumns matches against the metadata rows. The early
                                // return skips the filter branch entirely, so asking for the
                                // select list never changes operation or contactOffset.
                                AppendSelectColumns(selectBuilder, columns, ((SelectQuery)context.V.E()).L);
                                result = selectBuilder.ToString();
                                return result;
                            }
                        }
                        flag = TextUtil.L(name, "HubSpotFilter");
                        if (flag)
                        {
                            // Each "HubSpotFilter" request rebuilds the request URL from scratch.
                            // The operation and the contact offset are reset here so that a choice
                            // made for a previous query cannot leak into this one.
                            var builder = new XmlBuilder();
                            operation = RequestRouter.ApiOperation.None;
                            contactOffset = "";
                            // These two lines read the query before the null check just below, and
                            // yield null when there is none. The cast also requires the query
                            // object to be a SelectQuery.
                            var fromColumns = ((SelectQuery)context.V.E())?.L;
                            // The table name drives both the ORDER BY rule and the
                            // table-to-operation fallback below. Like fromColumns, it is null when
                            // there is no query object.
                            string fromTable = context.V.E()?.t;
                            // With no query object, all validation and URL building are skipped.
                            // operation stays None, contactOffset stays empty, and the method
                            // returns the text of a builder that was only constructed.
                            flag = context.V.E() != null;
                            if (flag)
                            {
                                // A query is rejected before any URL text is produced when Q is
                                // present with a positive H(); this raises the joins message.
                                // Because operation and contactOffset were already reset above, a
                                // rejected query leaves them at None and empty for any later
                                // "UrlType" or "HubSpotOffset" lookup.
                                flag = context.V.E().Q != null && context.V.E().Q.H() > 0;
                                if (flag)
                                {
                                    throw new ConnectorException("Joins are not currently supported.");
                                }
                                // The same early rejection applies to a non-empty B, with the
                                // Group By message. The remaining checks run only once both of
                                // these have passed.
                                flag = context.V.E().B != null && (context.V.E().B.H() > 0);
                                if (flag)
                                {
                                    throw new ConnectorException("Group By is not currently supported.");
                                }
                                // X, the FilterNode handed to AppendFilter below, and a non-empty
                                // s, whose entries are OrderByClause objects, may not both be
                                // present. Example: "SELECT * FROM Contacts WHERE VID > 10 ORDER
                                // BY CreatedDate DESC" throws here before either part is
                                // translated.
                                flag = ((SelectQuery)context.V.E()).X != null && context.V.E().s != null && context.V.E().s.H() > 0;
                                if (flag)
                                {
                                    throw new ConnectorException("Only a WHERE clause or the ORDER BY clause may be used when querying data from HubSpot. Not both at the same time.");
                                }
                                flag = ((SelectQuery)context.V.E()).X != null;
                                if (flag)
                                {
                                    // A fresh ValueCollection is created for each resolution, so
                                    // the duplicate checks inside AppendFilter compare only the
                                    // conditions of the current query. The filter walk may set
                                    // operation and pass URL text to the builder. If it leaves
                                    // operation at None, for example with a lone Contacts "VID >
                                    // 100", the table fallback below still runs.
                                    AppendFilter(((SelectQuery)context.V.E()).X, context.V.E().t, context.B, columns, fromColumns, builder, new ValueCollection());
                                }
                                else
                                {
                                    // Reached only when there is no WHERE tree. An empty s skips
                                    // this block, so a plain "SELECT ... FROM table" goes straight
                                    // to the table fallback.
                                    flag = context.V.E().s != null && context.V.E().s.H() > 0;
                                    if (flag)
                                    {
                                        // Exactly one sort key is accepted. Two keys, such as
                                        // "ORDER BY CreatedDate DESC, Email", throw before the
                                        // column is even inspected.
                                        flag = context.V.E().s.H() > 1;
                                        if (flag)
                                        {
                                            throw new ConnectorException("Unable to understand the query. Only one Order By statement may be specified when selecting data from HubSpot.");
                                        }
                                        // Only the clause's F, used as the column name, and its k,
                                        // compared with SortDirection.Descending below, are read.
                                        OrderByClause orderByClause = context.V.E().s.O(0);
                                        string column = orderByClause.F;
                                        var direction = orderByClause.k;
                                        // Maps the ORDER BY name onto the select list. For each
                                        // select column that is not a ComputedColumn, if its J
                                        // equals the name after both are lower-cased, the name is
                                        // replaced by that column's I. The loop has no break, so
                                        // when several columns match, the last one wins. When none
                                        // match, the name stays as written.
                                        using (var enumerator = fromColumns.L())
                                        {
                                            while (enumerator.MoveNext())
                                            {
                                                var current = enumerator.Current;
                                                flag = current is ComputedColumn;
                                                if (flag)
                                                {
                                                    continue;
                                                }
                                                flag = current.J.ToLower().Equals(column.ToLower());
                                                if (flag)
                                                {
                                                    column = current.I;
                                                }
                                            }
                                        }
                                        // ORDER BY is honoured only on Contacts, and any other
                                        // table throws with its name in the message. The check
                                        // below uses the name after the mapping above, so a select
                                        // column whose J maps to LastModifiedDate or CreatedDate
                                        // also qualifies.
                                        flag = TextUtil.L(fromTable, "Contacts");
                                        if (flag)
                                        {
                                            // Only a descending sort on LastModifiedDate or
                                            // CreatedDate passes, and both choose RecentContacts.
                                            // Example: "ORDER BY CreatedDate DESC" passes the
                                            // RecentContacts endpoint followed by "?" to the
                                            // builder. "ORDER BY CreatedDate ASC" or "ORDER BY
                                            // Email DESC" throws.
                                            flag = (TextUtil.L(column, "LastModifiedDate") || TextUtil.L(column, "CreatedDate")) && direction == SortDirection.Descending;
                                            if (flag)
                                            {
                                                operation = RequestRouter.ApiOperation.RecentContacts;
                                                builder.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                            }
                                            else
                                            {
                                                throw new ConnectorException("Unable to understand the query. When querying Contacts, only LastModifiedDate DESC and CreatedDate DESC may be used in the ORDER BY.");
                                            }
                                        }
                                        else
                                        {
                                            throw new ConnectorException("ORDER BY is not supproted for the " + fromTable + " table.");
                                        }
                                    }
                                }
                                // Fallback used when neither the filter walk nor the ORDER BY rule
                                // picked an operation; the table name alone decides. It also runs
                                // after a WHERE tree whose conditions set no operation. Example: a
                                // lone "VID > 100" on Contacts gets the Contacts endpoint here,
                                // while the offset itself travels separately through
                                // "HubSpotOffset".
                                flag = operation == RequestRouter.ApiOperation.None;
                                if (flag)
                                {
                                    // Each table name in this chain maps to its list operation.
                                    // Names the chain does not mention leave operation at None. So
                                    // do the three names whose test only negates the rest of the
                                    // chain: ContactsInList, EmailCampaignEvents and
                                    // EmailSubscriptions.
                                    flag = TextUtil.L(fromTable, "Blogs");
                                    if (flag)
                                    {
                                        operation = RequestRouter.ApiOperation.Blogs;
                                    }
                                    else
                                    {
                                        flag = TextUtil.L(fromTable, "BlogAuthors");
                                        if (flag)
                                        {
                                            operation = RequestRouter.ApiOperation.BlogAuthors;
                                        }
                                        else
                                        {
                                            flag = TextUtil.L(fromTable, "BlogPosts");
                                            if (flag)
                                            {
                                                operation = RequestRouter.ApiOperation.BlogPosts;
                                            }
                                            else
                                            {
                                                flag = TextUtil.L(fromTable, "BlogTopics");
                                                if (flag)
                                                {
                                                    operation = RequestRouter.ApiOperation.BlogTopics;
                                                }
                                                else
                                                {
                                                    flag = TextUtil.L(fromTable, "Comments");
                                                    if (flag)
                                                    {
                                                        operation = RequestRouter.ApiOperation.Comments;
                                                    }
                                                    else
                                                    {
                                                        flag = TextUtil.L(fromTable, "Contacts");
                                                        if (flag)
                                                        {
                                                            operation = RequestRouter.ApiOperation.Contacts;
                                                        }
                                                        else
                                                        {
                                                            flag = TextUtil.L(fromTable, "Companies");
                                                            if (flag)
                                                            {
                                                                operation = RequestRouter.ApiOperation.Companies;
                                                            }
                                                            else
                                                            {
                                                                flag = TextUtil.L(fromTable, "ContactLists");
                                                                if (flag)
                                                                {
                                                                    operation = RequestRouter.ApiOperation.ContactLists;
                                                                }
                                                                else
                                                                {
                                                                    flag = TextUtil.L(fromTable, "CompanyProperties");
                                                                    if (flag)
                                                                    {
                                                                        operation = RequestRouter.ApiOperation.CompanyProperties;
                                                                    }
                                                                    else
                                                                    {
                                                                        flag = TextUtil.L(fromTable, "CompanyPropertyGroups");
                                                                        if (flag)
                                                                        {
                                                                            operation = RequestRouter.ApiOperation.CompanyPropertyGroups;
                                                                        }
                                                                        else
                                                                        {
                                                                            flag = TextUtil.L(fromTable, "ContactProperties");
                                                                            if (flag)
                                                                            {
                                                                                operation = RequestRouter.ApiOperation.ContactProperties;
                                                                            }
                                                                            else
                                                                            {
                                                                                flag = TextUtil.L(fromTable, "ContactPropertyGroups");
                                                                                if (flag)
                                                                                {
                                                                                    operation = RequestRouter.ApiOperation.ContactPropertyGroups;
                                                                                }
                                                                                else
                                                                                {
                                                                                    flag = TextUtil.L(fromTable, "Deals");
                                                                                    if (flag)
                                                                                    {
                                                                                        operation = RequestRouter.ApiOperation.Deals;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        flag = TextUtil.L(fromTable, "DealProperties");
                                                                                        if (flag)
                                                                                        {
                                                                                            operation = RequestRouter.ApiOperation.DealProperties;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            flag = TextUtil.L(fromTable, "DealPropertyGroups");
                                                                                            if (flag)
                                                                                            {
                                                                                                operation = RequestRouter.ApiOperation.DealPropertyGroups;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // A match on "ContactsInList" ends the chain with
                                                                                                // operation still None. That table gets an operation
                                                                                                // only from a "ListId =" condition in AppendFilter.
                                                                                                flag = TextUtil.L(fromTable, "ContactsInList");
                                                                                                if (!flag)
                                                                                                {
                                                                                                    flag = TextUtil.L(fromTable, "Domains");
                                                                                                    if (flag)
                                                                                                    {
                                                                                                        operation = RequestRouter.ApiOperation.Domains;
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        flag = TextUtil.L(fromTable, "EmailCampaigns");
                                                                                                        if (flag)
                                                                                                        {
                                                                                                            operation = RequestRouter.ApiOperation.EmailCampaigns;
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            // EmailCampaignEvents and, just below,
                                                                                                            // EmailSubscriptions behave the same way. Without a
                                                                                                            // WHERE condition they keep None, so the endpoint
                                                                                                            // passed to the builder below is
                                                                                                            // GetEndpointUrl(None).
                                                                                                            flag = TextUtil.L(fromTable, "EmailCampaignEvents");
                                                                                                            if (!flag)
                                                                                                            {
                                                                                                                flag = TextUtil.L(fromTable, "EmailSubscriptions");
                                                                                                                if (!flag)
                                                                                                                {
                                                                                                                    flag = TextUtil.L(fromTable, "EmailSubscriptionTypes");
                                                                                                                    if (flag)
                                                                                                                    {
                                                                                                                        operation = RequestRouter.ApiOperation.EmailSubscriptionTypes;
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        flag = TextUtil.L(fromTable, "Files");
                                                                                                                        if (flag)
                                                                                                                        {
                                                                                                                            operation = RequestRouter.ApiOperation.Files;
                                                                                                                        }
                                                                                                                        else
                                                                                                                        {
                                                                                                                            flag = TextUtil.L(fromTable, "Folders");
                                                                                                                            if (flag)
                                                                                                                            {
                                                                                                                                operation = RequestRouter.ApiOperation.Folders;
                                                                                                                            }
                                                                                                                            else
                                                                                                                            {
                                                                                                                                flag = TextUtil.L(fromTable, "Forms");
                                                                                                                                if (flag)
                                                                                                                                {
                                                                                                                                    operation = RequestRouter.ApiOperation.Forms;
                                                                                                                                }
                                                                                                                                else
                                                                                                                                {
                                                                                                                                    flag = TextUtil.L(fromTable, "Pages");
                                                                                                                                    if (flag)
                                                                                                                                    {
                                                                                                                                        operation = RequestRouter.ApiOperation.Pages;
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                    {
                                                                                                                                        flag = TextUtil.L(fromTable, "Settings");
                                                                                                                                        if (flag)
                                                                                                                                        {
                                                                                                                                            operation = RequestRouter.ApiOperation.Settings;
                                                                                                                                        }
                                                                                                                                        else
                                                                                                                                        {
                                                                                                                                            flag = TextUtil.L(fromTable, "SocialMediaChannels");
                                                                                                                                            if (flag)
                                                                                                                                            {
                                                                                                                                                operation = RequestRouter.ApiOperation.SocialMediaChannels;
                                                                                                                                            }
                                                                                                                                            else
                                                                                                                                            {
                                                                                                                                                flag = TextUtil.L(fromTable, "SocialMediaMessages");
                                                                                                                                                if (flag)
                                                                                                                                                {
                                                                                                                                                    operation = RequestRouter.ApiOperation.SocialMediaMessages;
                                                                                                                                                }
                                                                                                                                                else
                                                                                                                                                {
                                                                                                                                                    flag = TextUtil.L(fromTable, "Templates");
                                                                                                                                                    if (flag)
                                                                                                                                                    {
                                                                                                                                                        operation = RequestRouter.ApiOperation.Templates;
                                                                                                                                                    }
                                                                                                                                                    else
                                                                                                                                                    {
                                                                                                                                                        flag = TextUtil.L(fromTable, "UrlMappings");
                                                                                                                                                        if (flag)
                                                                                                                                                        {
                                                                                                                                                            operation = RequestRouter.ApiOperation.UrlMappings;
                                                                                                                                                        }
                                                                                                                                                        else
                                                                                                                                                        {
                                                                                                                                                            flag = TextUtil.L(fromTable, "Workflows");
                                                                                                                                                            if (flag)
                                                                                                                                                            {
                                                                                                                                                                operation = RequestRouter.ApiOperation.Workflows;
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Runs for every query that reaches the fallback, including
                                    // tables that left operation at None, and in that case
                                    // GetEndpointUrl(None) is what is passed. Unlike the paths in
                                    // AppendFilter, this path does not attach "?" directly to the
                                    // endpoint text. Whether "?" follows depends on builder.y()
                                    // after the endpoint has been handed over.
                                    builder.mk(RequestRouter.GetEndpointUrl(operation));
                                    flag = builder.y() > 0;
                                    if (flag)
                                    {
                                        builder.mk("?");
                                    }
                                }
                            }
                            // The builder's text is the result for both the normal path and the
                            // no-query path. operation and contactOffset keep their values after
                            // this returns, for the "UrlType" and "HubSpotOffset" lookups that
                            // follow.
                            result = builder.ToString();
                        }
                        else
                        {
                            // A name that passes none of the tests produces "", which
                            // GetParameterValue replaces with the base class's value.
                            result = "";
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Produces the column list for "HubSpotSelect" from the metadata rows, not from the query
        /// text. Each accepted row contributes its "other:selectname" value, in row order. A lone
        /// "*" considers every row; otherwise only rows whose "columnname" was requested are used.
        /// The query's own names act only as a filter, so reordering the SELECT list does not
        /// reorder the output.
        /// </summary>
        private static void AppendSelectColumns(XmlBuilder builder, ItemList<PropertyBag> columns, ItemList<ColumnExpression> selectColumns)
        {
            var selectedNames = new ObjectList();
            var requestedColumns = new ObjectList();

            bool flag = selectColumns.H() == 1 && selectColumns.O(0).I.Equals("*");
            if (flag)
            {
                using (var enumerator = columns.L())
                {
                    while (enumerator.MoveNext())
                    {
                        var current = enumerator.Current;
                        // A row for which StringHelper.Pc holds on its "other:selectname" value is
                        // skipped, and it contributes neither a name nor a separator.
                        flag = StringHelper.Pc(current.md("other:selectname")) || selectedNames.Contains("other:selectname");
                        if (!flag)
                        {
                            // The comma is passed to mk only when builder.y() is above zero. On a
                            // builder whose y() is still zero, the first name therefore has no
                            // comma passed before it.
                            flag = builder.y() > 0;
                            if (flag)
                            {
                                builder.mk(",");
                            }
                            // The same md lookup is made for the value passed to mk and for the
                            // entry added to selectedNames, so both receive the same select name.
                            builder.mk(current.md("other:selectname"));
                            selectedNames.Add(current.md("other:selectname"));
                        }
                    }
                }
            }
            else
            {
                using (var enumerator2 = selectColumns.L())
                {
                    while (enumerator2.MoveNext())
                    {
                        var current2 = enumerator2.Current;
                        flag = current2.I.Equals("*");
                        if (!flag)
                        {
                            requestedColumns.Add(current2.I.ToLower());
                        }
                    }
                }
                // The rows are walked in their own order, not in the order the query listed its
                // columns. Example: "SELECT Id, Name" over rows ordered Name then Id lists Name's
                // select name first.
                using (var enumerator3 = columns.L())
                {
                    while (enumerator3.MoveNext())
                    {
                        var current3 = enumerator3.Current;
                        // A row passes when nothing was requested explicitly or when its
                        // lower-cased "columnname" is in the requested set. The set is empty when
                        // the select list has no entries other than "*", for example "SELECT *,
                        // *", and every row is then considered, as in the star branch. The
                        // "columnname" lookup is evaluated only when the set is non-empty.
                        flag = (requestedColumns.y() == 0 || requestedColumns.Contains(current3.md("columnname").ToLower()));
                        if (flag)
                        {
                            flag = StringHelper.Pc(current3.md("other:selectname")) || selectedNames.Contains("other:selectname");
                            if (!flag)
                            {
                                flag = builder.y() > 0;
                                if (flag)
                                {
                                    builder.mk(",");
                                }
                                builder.mk(current3.md("other:selectname"));
                                selectedNames.Add(current3.md("other:selectname"));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks one node of the filter tree and turns it into operation changes, URL text in url,
        /// and entries in values. url and values are shared by the whole walk, so earlier
        /// conditions decide what later ones may do. Many branches accept a condition only while
        /// operation is None or already equals the operation that condition would pick, and throw
        /// otherwise. Column names are mapped through the select list before matching.
        /// </summary>
        private void AppendFilter(FilterNode filter, string table, ItemList<ParameterValue> parameters, ItemList<PropertyBag> columns, ItemList<ColumnExpression> selectColumns, XmlBuilder url, ValueCollection values)
        {
            // A binary node is not translated itself. Its P is walked first and its k second, each
            // only when non-null. No other member of the node is read, so how two conditions are
            // joined plays no part in the translation; only their order in the tree does.
            var binary = filter as BinaryFilter;
            if (binary != null)
            {
                if (binary.P != null)
                {
                    AppendFilter(binary.P, table, parameters, columns, selectColumns, url, values);
                }
                if (binary.k != null)
                {
                    AppendFilter(binary.k, table, parameters, columns, selectColumns, url, values);
                }
            }
            else
            {
                // Any node that is not a BinaryFilter is cast to ComparisonFilter, so any other
                // FilterNode subtype throws InvalidCastException here. The column name comes from
                // its k.F.
                var comparison = (ComparisonFilter)filter;
                string column = comparison.k.F;
                // Same mapping as for ORDER BY in ResolveParameter: a non-computed select column
                // whose J matches the name, ignoring case, replaces the name with its I, and the
                // last match wins. The table dispatch below sees the mapped name.
                using (var enumerator = selectColumns.L())
                {
                    while (enumerator.MoveNext())
                    {
                        var current = enumerator.Current;
                        if (current is ComputedColumn)
                        {
                            continue;
                        }
                        if (current.J.ToLower().Equals(column.ToLower()))
                        {
                            column = current.I;
                        }
                    }
                }
                // The comparison value starts as "". It stays "" when bgf.S() holds but the lookup
                // finds no entry, or finds one whose g is null. Later branches then build their
                // URL text from the empty string.
                var value = "";
                // When bgf.S() holds and parameters is non-null, the value comes from the
                // ParameterValue found by ValueLookup.g, converted with ToString on its g. In
                // every other case, including bgf.S() holding while parameters is null, bgf.F is
                // used as written.
                bool flag = comparison.bgf.S() && (parameters != null);
                if (flag)
                {
                    var parameter = ValueLookup.g(parameters, comparison.bgf.F);
                    flag = ((parameter != null) && (parameter.g != null));
                    if (flag)
                    {
                        value = parameter.g.ToString();
                    }
                }
                else
                {
                    value = comparison.bgf.F;
                }
                // Upper-casing lets "like" and "LIKE" reach the same branches and leaves the
                // symbolic operators unchanged. Every later operator check is an exact string
                // comparison, such as with "=", ">=" or "<>".
                string oper = comparison.h.ToUpper();
                // A condition on ExtraUrlParameters is skipped entirely. It picks no operation,
                // writes no URL text and never reaches the filter-parameter step at the end.
                flag = TextUtil.L(column, "ExtraUrlParameters");
                if (flag)
                {
                    return;
                }
                else
                {
                    // Blogs, BlogAuthors, BlogPosts, BlogTopics, Comments, Domains, Files,
                    // Folders, Pages, Templates and UrlMappings share one pattern. "Id = x" always
                    // switches to the ById operation, calls url.c(0), then passes the ById
                    // endpoint, "/", the value and "?" to mk, whatever came before. Any other
                    // condition starts the list endpoint only while operation is None, and leaves
                    // the rest to the filter-parameter step at the end.
                    flag = TextUtil.L(table, "Blogs");
                    if (flag)
                    {
                        flag = TextUtil.L(column, "Id") && oper.Equals("=");
                        if (flag)
                        {
                            operation = RequestRouter.ApiOperation.BlogById;
                            // Only the ById path calls c(0) before its URL text; the list path
                            // below never calls it.
                            url.c(0);
                            url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                        }
                        else
                        {
                            // Example: "Name = 'x' AND Id = 5" on Blogs first picks Blogs and
                            // passes its list endpoint with "?", then the Id condition switches to
                            // BlogById. In the reverse order, the Name condition finds BlogById
                            // already set and writes nothing here. The filter-parameter step then
                            // ignores it, because BlogById is not a list operation.
                            flag = operation == RequestRouter.ApiOperation.None;
                            if (flag)
                            {
                                operation = RequestRouter.ApiOperation.Blogs;
                                url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                            }
                        }
                    }
                    else
                    {
                        // BlogAuthors follows the Blogs pattern, with BlogAuthorById and
                        // BlogAuthors.
                        flag = TextUtil.L(table, "BlogAuthors");
                        if (flag)
                        {
                            flag = TextUtil.L(column, "Id") && oper.Equals("=");
                            if (flag)
                            {
                                operation = RequestRouter.ApiOperation.BlogAuthorById;
                                url.c(0);
                                url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                            }
                            else
                            {
                                flag = operation == RequestRouter.ApiOperation.None;
                                if (flag)
                                {
                                    operation = RequestRouter.ApiOperation.BlogAuthors;
                                    url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                }
                            }
                        }
                        else
                        {
                            // BlogPosts follows the Blogs pattern, with BlogPostById and
                            // BlogPosts.
                            flag = TextUtil.L(table, "BlogPosts");
                            if (flag)
                            {
                                flag = TextUtil.L(column, "Id") && oper.Equals("=");
                                if (flag)
                                {
                                    operation = RequestRouter.ApiOperation.BlogPostById;
                                    url.c(0);
                                    url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                }
                                else
                                {
                                    flag = operation == RequestRouter.ApiOperation.None;
                                    if (flag)
                                    {
                                        operation = RequestRouter.ApiOperation.BlogPosts;
                                        url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                    }
                                }
                            }
                            else
                            {
                                // BlogTopics follows the Blogs pattern, with BlogTopicById and
                                // BlogTopics.
                                flag = TextUtil.L(table, "BlogTopics");
                                if (flag)
                                {
                                    flag = TextUtil.L(column, "Id") && oper.Equals("=");
                                    if (flag)
                                    {
                                        operation = RequestRouter.ApiOperation.BlogTopicById;
                                        url.c(0);
                                        url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                    }
                                    else
                                    {
                                        flag = operation == RequestRouter.ApiOperation.None;
                                        if (flag)
                                        {
                                            operation = RequestRouter.ApiOperation.BlogTopics;
                                            url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                        }
                                    }
                                }
                                else
                                {
                                    // Comments follow the Blogs pattern, with CommentById and
                                    // Comments. The filter-parameter step has one special case for
                                    // this table's LIKE conditions.
                                    flag = TextUtil.L(table, "Comments");
                                    if (flag)
                                    {
                                        flag = TextUtil.L(column, "Id") && oper.Equals("=");
                                        if (flag)
                                        {
                                            operation = RequestRouter.ApiOperation.CommentById;
                                            url.c(0);
                                            url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                        }
                                        else
                                        {
                                            flag = operation == RequestRouter.ApiOperation.None;
                                            if (flag)
                                            {
                                                operation = RequestRouter.ApiOperation.Comments;
                                                url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Domains follow the Blogs pattern, with DomainById and
                                        // Domains.
                                        flag = TextUtil.L(table, "Domains");
                                        if (flag)
                                        {
                                            flag = TextUtil.L(column, "Id") && oper.Equals("=");
                                            if (flag)
                                            {
                                                operation = RequestRouter.ApiOperation.DomainById;
                                                url.c(0);
                                                url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                            }
                                            else
                                            {
                                                flag = operation == RequestRouter.ApiOperation.None;
                                                if (flag)
                                                {
                                                    operation = RequestRouter.ApiOperation.Domains;
                                                    url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // EmailCampaigns accepts one "Id =" condition, and it
                                            // must be the only condition apart from
                                            // ExtraUrlParameters ones. operation has to be None,
                                            // so a second condition of any kind throws. Unlike the
                                            // Blogs pattern, no c(0) call is made before the URL
                                            // text.
                                            flag = TextUtil.L(table, "EmailCampaigns");
                                            if (flag)
                                            {
                                                flag = TextUtil.L(column, "Id") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                if (flag)
                                                {
                                                    operation = RequestRouter.ApiOperation.EmailCampaignById;
                                                    url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                }
                                                else
                                                {
                                                    throw new ConnectorException("Unable to understand the query. When querying EmailCampaigns, data may only be filtered by Id. Please consult the help to see what queries are valid.");
                                                }
                                            }
                                            else
                                            {
                                                // EmailCampaignEvents has two groups of conditions
                                                // that cannot be mixed. "Id =" and "CreatedAt ="
                                                // together address one event under
                                                // EmailCampaignEventById. RecipientEmail, AppId,
                                                // CampaignId, Type and CreatedAt ranges become query
                                                // parameters of the EmailCampaignEvents endpoint. A
                                                // condition from one group after the other group has
                                                // set operation fails the operation check and
                                                // throws.
                                                flag = TextUtil.L(table, "EmailCampaignEvents");
                                                if (flag)
                                                {
                                                    flag = (TextUtil.L(column, "Id") || TextUtil.L(column, "CreatedAt")) && oper.Equals("=");
                                                    if (flag)
                                                    {
                                                        // A repeated key throws. The second "Id =" finds
                                                        // operation already EmailCampaignEventById and Id
                                                        // already in values, so this test fails and the else
                                                        // branch throws.
                                                        flag = operation == RequestRouter.ApiOperation.None || (operation == RequestRouter.ApiOperation.EmailCampaignEventById && !values.ContainsKey(column));
                                                        if (flag)
                                                        {
                                                            operation = RequestRouter.ApiOperation.EmailCampaignEventById;
                                                            flag = values.ContainsKey(column);
                                                            if (flag)
                                                            {
                                                                throw new ConnectorException("Unable to understand the query. Please consult the help to see what queries are valid.");
                                                            }
                                                            // values records each key that has been seen, so the
                                                            // two halves of the address can arrive in either
                                                            // order and be combined once both are present.
                                                            values.T(column, value);
                                                            // The URL is written only once both keys are known,
                                                            // whichever comes first in the tree, and only while
                                                            // url.y() is zero. With only one of the two,
                                                            // operation is EmailCampaignEventById but nothing is
                                                            // written here. ResolveParameter's table fallback
                                                            // does not run either, because operation is no
                                                            // longer None.
                                                            flag = values.ContainsKey("Id") && values.ContainsKey("CreatedAt") && url.y() == 0;
                                                            if (flag)
                                                            {
                                                                string id = (string)values.w("Id");
                                                                string createdAt = (string)values.w("CreatedAt");
                                                                // The CreatedAt value becomes a millisecond path
                                                                // segment, followed by the Id. Example: Id = 'abc'
                                                                // with a CreatedAt that ToUnixMilliseconds turns
                                                                // into 86400000 passes the ById endpoint,
                                                                // "/86400000/", the Id after StringHelper.Pi, then
                                                                // "?".
                                                                url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + ToUnixMilliseconds(createdAt) + "/" + StringHelper.Pi(id) + "?");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            throw new ConnectorException("Unable to understand the query. Please consult the help to see what queries are valid.");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Operator precedence matters here. The "="
                                                        // requirement applies only to the four equality
                                                        // columns, while CreatedAt passes this test with any
                                                        // operator. CreatedAt with "=" was already taken by
                                                        // the branch above, so CreatedAt arrives here only
                                                        // with other operators, and the checks below accept
                                                        // only <, <=, > and >=.
                                                        flag = ((TextUtil.L(column, "RecipientEmail") || TextUtil.L(column, "AppId") || TextUtil.L(column, "CampaignId") || TextUtil.L(column, "Type")) && oper.Equals("=")) || TextUtil.L(column, "CreatedAt");
                                                        if (flag)
                                                        {
                                                            flag = operation == RequestRouter.ApiOperation.None || operation == RequestRouter.ApiOperation.EmailCampaignEvents;
                                                            if (flag)
                                                            {
                                                                operation = RequestRouter.ApiOperation.EmailCampaignEvents;
                                                                string parameterName = column;
                                                                flag = TextUtil.L(column, "CreatedAt");
                                                                if (flag)
                                                                {
                                                                    // Upper bounds become endTimeStamp and lower bounds
                                                                    // startTimestamp, with the value replaced by its
                                                                    // millisecond count. Strict and inclusive bounds are
                                                                    // treated alike. Example: CreatedAt >= '1970-01-02',
                                                                    // which ToUnixMilliseconds turns into 86400000,
                                                                    // gives startTimestamp with the value "86400000".
                                                                    flag = oper.Equals("<") || oper.Equals("<=");
                                                                    if (flag)
                                                                    {
                                                                        parameterName = "endTimeStamp";
                                                                        value = ToUnixMilliseconds(value) + "";
                                                                    }
                                                                    else
                                                                    {
                                                                        // Any other operator on CreatedAt, such as "<>" or
                                                                        // "LIKE", throws.
                                                                        flag = oper.Equals(">") || oper.Equals(">=");
                                                                        if (flag)
                                                                        {
                                                                            parameterName = "startTimestamp";
                                                                            value = ToUnixMilliseconds(value) + "";
                                                                        }
                                                                        else
                                                                        {
                                                                            throw new ConnectorException("Unable to understand the query. Please consult the help to see what queries are valid.");
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // The four equality columns get fixed parameter
                                                                    // names. The branch test admits only these four
                                                                    // besides CreatedAt, so parameterName is always
                                                                    // replaced before it is used.
                                                                    flag = TextUtil.L(column, "RecipientEmail");
                                                                    if (flag)
                                                                    {
                                                                        parameterName = "recipient";
                                                                    }
                                                                    else
                                                                    {
                                                                        flag = TextUtil.L(column, "AppId");
                                                                        if (flag)
                                                                        {
                                                                            parameterName = "appId";
                                                                        }
                                                                        else
                                                                        {
                                                                            flag = TextUtil.L(column, "CampaignId");
                                                                            if (flag)
                                                                            {
                                                                                parameterName = "campaignId";
                                                                            }
                                                                            else
                                                                            {
                                                                                flag = TextUtil.L(column, "Type");
                                                                                if (flag)
                                                                                {
                                                                                    parameterName = "eventType";
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                // Each parameter name may appear only once per
                                                                // query. Two lower bounds, such as "CreatedAt > a
                                                                // AND CreatedAt >= b", both map to startTimestamp,
                                                                // so the second one throws. One lower bound together
                                                                // with one upper bound is accepted.
                                                                flag = values.ContainsKey(parameterName);
                                                                if (flag)
                                                                {
                                                                    throw new ConnectorException("Unable to understand the query. Please consult the help to see what queries are valid.");
                                                                }
                                                                values.T(parameterName, value);
                                                                // The endpoint and "?" are passed to mk only for the
                                                                // first parameter, judged by url.y() being zero.
                                                                // Every accepted condition, including the first,
                                                                // then passes its own "name=value&".
                                                                flag = url.y() == 0;
                                                                if (flag)
                                                                {
                                                                    url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                                                }
                                                                // Example: "AppId = 7 AND Type = 'OPEN'" passes the
                                                                // EmailCampaignEvents endpoint with "?", then
                                                                // "appId=7&" and "eventType=OPEN&", provided
                                                                // StringHelper.Pi leaves those values unchanged.
                                                                url.mk(string.Concat(parameterName, "=", StringHelper.Pi(value), "&"));
                                                            }
                                                            else
                                                            {
                                                                throw new ConnectorException("Unable to understand the query. Please consult the help to see what queries are valid.");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            throw new ConnectorException("Unable to understand the query. When querying Forms, data may only be filtered by Id. Please consult the help to see what queries are valid.");
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Companies accepts one "CompanyId =" condition, and
                                                    // it must be the only condition apart from
                                                    // ExtraUrlParameters ones. Anything else, including
                                                    // a second CompanyId condition, throws. The value
                                                    // becomes a path segment after "/".
                                                    flag = TextUtil.L(table, "Companies");
                                                    if (flag)
                                                    {
                                                        flag = TextUtil.L(column, "CompanyId") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                        if (flag)
                                                        {
                                                            operation = RequestRouter.ApiOperation.CompanyById;
                                                            url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                        }
                                                        else
                                                        {
                                                            throw new ConnectorException("Unable to understand the query. When querying Companies, data may only be filtered by Id. Please consult the help to see what queries are valid.");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Contacts supports several lookups, each tied to
                                                        // its own operation. "VID >" only sets the paging
                                                        // offset. "VID =", "Email =" and "UserToken =" may
                                                        // repeat, adding one query parameter per condition.
                                                        // SearchTerms gives a search. ListId or
                                                        // AssociatedCompanyId fill a formatted endpoint.
                                                        // Conditions that belong to different operations
                                                        // cannot be combined, except "VID >" alongside the
                                                        // operations listed in its check.
                                                        flag = TextUtil.L(table, "Contacts");
                                                        if (flag)
                                                        {
                                                            flag = TextUtil.L(column, "VID") && oper.Equals(">");
                                                            if (flag)
                                                            {
                                                                // The offset condition is allowed while operation is
                                                                // None, Contacts, RecentContacts, SearchContacts,
                                                                // ContactsInList or RecentlyCreatedContacts. Order
                                                                // matters: "Email = 'a' AND VID > 100" throws,
                                                                // because ContactByEmail is set first and is not
                                                                // listed. "VID > 100 AND Email = 'a'" passes,
                                                                // because operation is still None when the offset is
                                                                // taken.
                                                                flag = (operation == RequestRouter.ApiOperation.None || operation == RequestRouter.ApiOperation.Contacts || operation == RequestRouter.ApiOperation.RecentContacts || operation == RequestRouter.ApiOperation.SearchContacts || operation == RequestRouter.ApiOperation.ContactsInList || operation == RequestRouter.ApiOperation.RecentlyCreatedContacts);
                                                                if (flag)
                                                                {
                                                                    // The raw value is kept, and a later "VID >"
                                                                    // condition overwrites an earlier one. No URL text
                                                                    // is written here; the offset reaches the caller
                                                                    // only through "HubSpotOffset".
                                                                    contactOffset = value;
                                                                }
                                                                else
                                                                {
                                                                    throw new ConnectorException("Unable to understand the query. When querying Contacts, data may be filtered by VID, Email, UserToken, ListId, or AssociatedCompanyId. Please consult the help to see what queries are valid.");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // The first "VID =" picks ContactsByVid and passes
                                                                // its endpoint followed by "/?". Every "VID ="
                                                                // condition, including the first, then passes
                                                                // "vid=value&". Example: "VID = 1 OR VID = 2" gives
                                                                // the endpoint with "/?", then "vid=1&" and "vid=2&"
                                                                // after StringHelper.Pi.
                                                                flag = TextUtil.L(column, "VID") && oper.Equals("=");
                                                                if (flag)
                                                                {
                                                                    flag = operation == RequestRouter.ApiOperation.None;
                                                                    if (flag)
                                                                    {
                                                                        operation = RequestRouter.ApiOperation.ContactsByVid;
                                                                        url.mk(RequestRouter.GetEndpointUrl(operation) + "/?");
                                                                    }
                                                                    // This check rejects a "VID =" that arrives after
                                                                    // another condition has set a different operation,
                                                                    // such as an Email or SearchTerms lookup.
                                                                    flag = operation == RequestRouter.ApiOperation.ContactsByVid;
                                                                    if (!flag)
                                                                    {
                                                                        throw new ConnectorException("Unable to understand the query. When querying Contacts, data may be filtered by VID, Email, UserToken, ListId, or AssociatedCompanyId. Please consult the help to see what queries are valid.");
                                                                    }
                                                                    url.mk("vid=" + StringHelper.Pi(value) + "&");
                                                                }
                                                                else
                                                                {
                                                                    // Email follows the VID pattern under
                                                                    // ContactByEmail, with one "email=" parameter per
                                                                    // condition. Its first condition passes the endpoint
                                                                    // followed by "?", not "/?".
                                                                    flag = TextUtil.L(column, "Email") && oper.Equals("=");
                                                                    if (flag)
                                                                    {
                                                                        flag = operation == RequestRouter.ApiOperation.None;
                                                                        if (flag)
                                                                        {
                                                                            operation = RequestRouter.ApiOperation.ContactByEmail;
                                                                            url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                                                        }
                                                                        flag = operation == RequestRouter.ApiOperation.ContactByEmail;
                                                                        if (!flag)
                                                                        {
                                                                            throw new ConnectorException("Unable to understand the query. When querying Contacts, data may be filtered by VID, Email, UserToken, ListId, or AssociatedCompanyId. Please consult the help to see what queries are valid.");
                                                                        }
                                                                        url.mk("email=" + StringHelper.Pi(value) + "&");
                                                                    }
                                                                    else
                                                                    {
                                                                        // UserToken follows the same pattern under
                                                                        // ContactByUserToken, with one "utk=" parameter per
                                                                        // condition.
                                                                        flag = TextUtil.L(column, "UserToken") && oper.Equals("=");
                                                                        if (flag)
                                                                        {
                                                                            flag = operation == RequestRouter.ApiOperation.None;
                                                                            if (flag)
                                                                            {
                                                                                operation = RequestRouter.ApiOperation.ContactByUserToken;
                                                                                url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                                                            }
                                                                            flag = operation == RequestRouter.ApiOperation.ContactByUserToken;
                                                                            if (!flag)
                                                                            {
                                                                                throw new ConnectorException("Unable to understand the query. When querying Contacts, data may be filtered by VID, Email, UserToken, ListId, or AssociatedCompanyId. Please consult the help to see what queries are valid.");
                                                                            }
                                                                            url.mk("utk=" + StringHelper.Pi(value) + "&");
                                                                        }
                                                                        else
                                                                        {
                                                                            // SearchTerms is matched by lower-casing the column
                                                                            // rather than with TextUtil.L, and it accepts both
                                                                            // "=" and "LIKE". Repeated conditions each add a
                                                                            // "q=" parameter under SearchContacts.
                                                                            flag = column.ToLower().Equals("searchterms") && (oper.Equals("LIKE") || oper.Equals("="));
                                                                            if (flag)
                                                                            {
                                                                                flag = operation == RequestRouter.ApiOperation.None;
                                                                                if (flag)
                                                                                {
                                                                                    operation = RequestRouter.ApiOperation.SearchContacts;
                                                                                    url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                                                                }
                                                                                flag = operation == RequestRouter.ApiOperation.SearchContacts;
                                                                                if (!flag)
                                                                                {
                                                                                    throw new ConnectorException("Unable to understand the query. When querying Contacts, data may be filtered by VID, Email, UserToken, ListId, or AssociatedCompanyId. Please consult the help to see what queries are valid.");
                                                                                }
                                                                                flag = oper.Equals("LIKE");
                                                                                if (flag)
                                                                                {
                                                                                    // Every "%" is removed, not just leading and
                                                                                    // trailing ones. Example: SearchTerms LIKE
                                                                                    // '%smi%th%' sends "smith" as q. No other wildcard
                                                                                    // character is touched.
                                                                                    value = value.Replace("%", "");
                                                                                }
                                                                                url.mk("q=" + StringHelper.Pi(value) + "&");
                                                                            }
                                                                            else
                                                                            {
                                                                                // ListId accepts any operator, since no oper test is
                                                                                // made here, and it must be the first condition that
                                                                                // sets an operation. The endpoint text from
                                                                                // GetEndpointUrl is used as a composite format
                                                                                // string, with the processed value as argument 0.
                                                                                // The value therefore appears only where that text
                                                                                // has a {0} placeholder.
                                                                                flag = TextUtil.L(column, "ListId") && operation == RequestRouter.ApiOperation.None;
                                                                                if (flag)
                                                                                {
                                                                                    operation = RequestRouter.ApiOperation.ContactsInList;
                                                                                    url.mk(string.Format(RequestRouter.GetEndpointUrl(operation), StringHelper.Pi(value)) + "?");
                                                                                }
                                                                                else
                                                                                {
                                                                                    // AssociatedCompanyId works like ListId under
                                                                                    // ContactsByCompany. A second ListId or
                                                                                    // AssociatedCompanyId condition, or any Contacts
                                                                                    // column not handled above, reaches the final throw.
                                                                                    flag = TextUtil.L(column, "AssociatedCompanyId") && operation == RequestRouter.ApiOperation.None;
                                                                                    if (flag)
                                                                                    {
                                                                                        operation = RequestRouter.ApiOperation.ContactsByCompany;
                                                                                        url.mk(string.Format(RequestRouter.GetEndpointUrl(operation), StringHelper.Pi(value)) + "?");
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        throw new ConnectorException("Unable to understand the query. When querying Contacts, data may be filtered by VID, Email, UserToken, ListId, or AssociatedCompanyId. Please consult the help to see what queries are valid.");
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // CompanyProperties takes one "Name =" condition as
                                                            // its sole filter, picks CompanyPropertyByName, and
                                                            // places the value as a path segment after "/".
                                                            flag = TextUtil.L(table, "CompanyProperties");
                                                            if (flag)
                                                            {
                                                                flag = TextUtil.L(column, "Name") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                                if (flag)
                                                                {
                                                                    operation = RequestRouter.ApiOperation.CompanyPropertyByName;
                                                                    url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                }
                                                                else
                                                                {
                                                                    throw new ConnectorException("Unable to understand the query. When querying CompanyProperties, data may only be filtered by Name. Please consult the help to see what queries are valid.");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // CompanyPropertyGroups follows the same single
                                                                // "Name =" rule, under CompanyPropertyGroupByName.
                                                                flag = TextUtil.L(table, "CompanyPropertyGroups");
                                                                if (flag)
                                                                {
                                                                    flag = TextUtil.L(column, "Name") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                                    if (flag)
                                                                    {
                                                                        operation = RequestRouter.ApiOperation.CompanyPropertyGroupByName;
                                                                        url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                    }
                                                                    else
                                                                    {
                                                                        throw new ConnectorException("Unable to understand the query. When querying CompanyPropertyGroups, data may only be filtered by Name. Please consult the help to see what queries are valid.");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // ContactProperties accepts either "GroupName ="
                                                                    // under ContactPropertiesByGroup or "Name =" under
                                                                    // ContactPropertyByName, but only one condition in
                                                                    // total. A second condition finds operation already
                                                                    // set, fails both tests and throws.
                                                                    flag = TextUtil.L(table, "ContactProperties");
                                                                    if (flag)
                                                                    {
                                                                        flag = TextUtil.L(column, "GroupName") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                                        if (flag)
                                                                        {
                                                                            operation = RequestRouter.ApiOperation.ContactPropertiesByGroup;
                                                                            url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                        }
                                                                        else
                                                                        {
                                                                            flag = TextUtil.L(column, "Name") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                                            if (flag)
                                                                            {
                                                                                operation = RequestRouter.ApiOperation.ContactPropertyByName;
                                                                                url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                            }
                                                                            else
                                                                            {
                                                                                throw new ConnectorException("Unable to understand the query. When querying ContactProperties, data may only be filtered by GroupName or Name. Please consult the help to see what queries are valid.");
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // ContactPropertyGroups follows the single "Name ="
                                                                        // rule, under ContactPropertyGroupByName.
                                                                        flag = TextUtil.L(table, "ContactPropertyGroups");
                                                                        if (flag)
                                                                        {
                                                                            flag = TextUtil.L(column, "Name") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                                            if (flag)
                                                                            {
                                                                                operation = RequestRouter.ApiOperation.ContactPropertyGroupByName;
                                                                                url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                            }
                                                                            else
                                                                            {
                                                                                throw new ConnectorException("Unable to understand the query. When querying ContactPropertyGroups, data may only be filtered by Name. Please consult the help to see what queries are valid.");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // ContactsInList as a table accepts only "ListId =",
                                                                            // and formats the value into the endpoint as the
                                                                            // Contacts ListId branch does. Here "=" is required,
                                                                            // whereas on Contacts any operator passes.
                                                                            flag = TextUtil.L(table, "ContactsInList");
                                                                            if (flag)
                                                                            {
                                                                                flag = TextUtil.L(column, "ListId") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                                                if (flag)
                                                                                {
                                                                                    operation = RequestRouter.ApiOperation.ContactsInList;
                                                                                    url.mk(string.Format(RequestRouter.GetEndpointUrl(operation), StringHelper.Pi(value)) + "?");
                                                                                }
                                                                                else
                                                                                {
                                                                                    throw new ConnectorException("Unable to understand the query. When querying ContactsInList, data may only be filtered by ListId. Please consult the help to see what queries are valid.");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                flag = TextUtil.L(table, "ContactLists");
                                                                                if (flag)
                                                                                {
                                                                                    // ListId conditions may repeat under
                                                                                    // ContactListById. Each passes "listId=value&" after
                                                                                    // the endpoint and "?" written by the first. A
                                                                                    // ListId condition after an IsDynamic one throws,
                                                                                    // because operation is then DynamicContactLists or
                                                                                    // StaticContactLists.
                                                                                    flag = TextUtil.L(column, "ListId") && oper.Equals("=");
                                                                                    if (flag)
                                                                                    {
                                                                                        flag = operation == RequestRouter.ApiOperation.None;
                                                                                        if (flag)
                                                                                        {
                                                                                            operation = RequestRouter.ApiOperation.ContactListById;
                                                                                            url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                                                                        }
                                                                                        flag = operation == RequestRouter.ApiOperation.ContactListById;
                                                                                        if (!flag)
                                                                                        {
                                                                                            throw new ConnectorException("Unable to understand the query. When querying ContactLists, data may be filtered by ListId or IsDynamic. Please consult the help to see what queries are valid.");
                                                                                        }
                                                                                        url.mk("listId=" + StringHelper.Pi(value) + "&");
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // IsDynamic must be the first condition that sets an
                                                                                        // operation, so a second IsDynamic, or one after a
                                                                                        // ListId condition, throws.
                                                                                        flag = TextUtil.L(column, "IsDynamic") && oper.Equals("=");
                                                                                        if (flag)
                                                                                        {
                                                                                            flag = operation == RequestRouter.ApiOperation.None;
                                                                                            if (flag)
                                                                                            {
                                                                                                // StringHelper.D(value, false) chooses
                                                                                                // DynamicContactLists when it holds and
                                                                                                // StaticContactLists otherwise. In both cases only
                                                                                                // the endpoint and "?" are written; the value itself
                                                                                                // does not appear in the URL.
                                                                                                flag = StringHelper.D(value, false);
                                                                                                if (flag)
                                                                                                {
                                                                                                    operation = RequestRouter.ApiOperation.DynamicContactLists;
                                                                                                    url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    operation = RequestRouter.ApiOperation.StaticContactLists;
                                                                                                    url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                throw new ConnectorException("Unable to understand the query. When querying ContactLists, data may be filtered by ListId or IsDynamic. Please consult the help to see what queries are valid.");
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // Any other ContactLists column or operator throws.
                                                                                            throw new ConnectorException("Unable to understand the query. When querying ContactLists, data may be filtered by ListId. Please consult the help to see what queries are valid.");
                                                                                        }
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Deals takes one "DealId =" condition, with the
                                                                                    // value as a path segment under DealById. A second
                                                                                    // condition of any kind throws.
                                                                                    flag = TextUtil.L(table, "Deals");
                                                                                    if (flag)
                                                                                    {
                                                                                        flag = TextUtil.L(column, "DealId") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                                                        if (flag)
                                                                                        {
                                                                                            operation = RequestRouter.ApiOperation.DealById;
                                                                                            url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            throw new ConnectorException("Unable to understand the query. When querying Deals, data may only be filtered by the DealId. Please consult the help to see what queries are valid.");
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // DealProperties mirrors ContactProperties, using
                                                                                        // DealPropertiesByGroup and DealPropertyByName, and
                                                                                        // allows only one condition.
                                                                                        flag = TextUtil.L(table, "DealProperties");
                                                                                        if (flag)
                                                                                        {
                                                                                            flag = TextUtil.L(column, "GroupName") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                                                            if (flag)
                                                                                            {
                                                                                                operation = RequestRouter.ApiOperation.DealPropertiesByGroup;
                                                                                                url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                flag = TextUtil.L(column, "Name") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                                                                if (flag)
                                                                                                {
                                                                                                    operation = RequestRouter.ApiOperation.DealPropertyByName;
                                                                                                    url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    throw new ConnectorException("Unable to understand the query. When querying DealProperties, data may only be filtered by GroupName or Name. Please consult the help to see what queries are valid.");
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // DealPropertyGroups follows the single "Name ="
                                                                                            // rule, under DealPropertyGroupByName.
                                                                                            flag = TextUtil.L(table, "DealPropertyGroups");
                                                                                            if (flag)
                                                                                            {
                                                                                                flag = TextUtil.L(column, "Name") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                                                                if (flag)
                                                                                                {
                                                                                                    operation = RequestRouter.ApiOperation.DealPropertyGroupByName;
                                                                                                    url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    throw new ConnectorException("Unable to understand the query. When querying DealPropertyGroups, data may only be filtered by Name. Please consult the help to see what queries are valid.");
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // EmailSubscriptions takes one "Email =" condition
                                                                                                // and picks EmailSubscriptionStatus, with the
                                                                                                // address as a path segment. Without any condition,
                                                                                                // the table fallback in ResolveParameter leaves this
                                                                                                // table at None.
                                                                                                flag = TextUtil.L(table, "EmailSubscriptions");
                                                                                                if (flag)
                                                                                                {
                                                                                                    flag = TextUtil.L(column, "Email") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                                                                    if (flag)
                                                                                                    {
                                                                                                        operation = RequestRouter.ApiOperation.EmailSubscriptionStatus;
                                                                                                        url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        throw new ConnectorException("Unable to understand the query. When querying EmailSubscriptions, data may only be filtered by Email. Please consult the help to see what queries are valid.");
                                                                                                    }
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    // Files follows the Blogs pattern. "Id =" switches
                                                                                                    // to FileById after url.c(0); other conditions start
                                                                                                    // the list endpoint and go on to the
                                                                                                    // filter-parameter step.
                                                                                                    flag = TextUtil.L(table, "Files");
                                                                                                    if (flag)
                                                                                                    {
                                                                                                        flag = TextUtil.L(column, "Id") && oper.Equals("=");
                                                                                                        if (flag)
                                                                                                        {
                                                                                                            operation = RequestRouter.ApiOperation.FileById;
                                                                                                            url.c(0);
                                                                                                            url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            flag = operation == RequestRouter.ApiOperation.None;
                                                                                                            if (flag)
                                                                                                            {
                                                                                                                operation = RequestRouter.ApiOperation.Files;
                                                                                                                url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        // Folders follows the Blogs pattern, with FolderById
                                                                                                        // and Folders.
                                                                                                        flag = TextUtil.L(table, "Folders");
                                                                                                        if (flag)
                                                                                                        {
                                                                                                            flag = TextUtil.L(column, "Id") && oper.Equals("=");
                                                                                                            if (flag)
                                                                                                            {
                                                                                                                operation = RequestRouter.ApiOperation.FolderById;
                                                                                                                url.c(0);
                                                                                                                url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                flag = operation == RequestRouter.ApiOperation.None;
                                                                                                                if (flag)
                                                                                                                {
                                                                                                                    operation = RequestRouter.ApiOperation.Folders;
                                                                                                                    url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            // Forms accepts only "GUID =". The first such
                                                                                                            // condition picks FormByGuid and writes the endpoint
                                                                                                            // with the GUID as a path segment.
                                                                                                            flag = TextUtil.L(table, "Forms");
                                                                                                            if (flag)
                                                                                                            {
                                                                                                                flag = TextUtil.L(column, "GUID") && oper.Equals("=");
                                                                                                                if (flag)
                                                                                                                {
                                                                                                                    flag = operation == RequestRouter.ApiOperation.None;
                                                                                                                    if (flag)
                                                                                                                    {
                                                                                                                        operation = RequestRouter.ApiOperation.FormByGuid;
                                                                                                                        url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                                                                    }
                                                                                                                    // A repeated GUID condition passes this check but
                                                                                                                    // writes nothing, so only the first GUID in the tree
                                                                                                                    // is used.
                                                                                                                    flag = operation == RequestRouter.ApiOperation.FormByGuid;
                                                                                                                    if (!flag)
                                                                                                                    {
                                                                                                                        throw new ConnectorException("Unable to understand the query. When querying Forms, data may be filtered by Id. Please consult the help to see what queries are valid.");
                                                                                                                    }
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    throw new ConnectorException("Unable to understand the query. When querying Forms, data may only be filtered by Id. Please consult the help to see what queries are valid.");
                                                                                                                }
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                // Pages follows the Blogs pattern, with PageById and
                                                                                                                // Pages.
                                                                                                                flag = TextUtil.L(table, "Pages");
                                                                                                                if (flag)
                                                                                                                {
                                                                                                                    flag = TextUtil.L(column, "Id") && oper.Equals("=");
                                                                                                                    if (flag)
                                                                                                                    {
                                                                                                                        operation = RequestRouter.ApiOperation.PageById;
                                                                                                                        url.c(0);
                                                                                                                        url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        flag = operation == RequestRouter.ApiOperation.None;
                                                                                                                        if (flag)
                                                                                                                        {
                                                                                                                            operation = RequestRouter.ApiOperation.Pages;
                                                                                                                            url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    // SocialMediaChannels takes one "ChannelGuid ="
                                                                                                                    // condition as its sole filter, and the value
                                                                                                                    // becomes a path segment. On SocialMediaMessages, by
                                                                                                                    // contrast, ChannelGuid becomes a query parameter.
                                                                                                                    flag = TextUtil.L(table, "SocialMediaChannels");
                                                                                                                    if (flag)
                                                                                                                    {
                                                                                                                        flag = TextUtil.L(column, "ChannelGuid") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                                                                                        if (flag)
                                                                                                                        {
                                                                                                                            operation = RequestRouter.ApiOperation.SocialMediaChannelByGuid;
                                                                                                                            url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                                                                        }
                                                                                                                        else
                                                                                                                        {
                                                                                                                            throw new ConnectorException("Unable to understand the query. When querying SocialMediaChannels, data may only be filtered by ChannelGuid. Please consult the help to see what queries are valid.");
                                                                                                                        }
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        // On SocialMediaMessages, "MessageGuid =" must be
                                                                                                                        // the first condition that sets an operation, and it
                                                                                                                        // writes a path segment under
                                                                                                                        // SocialMediaMessageByGuid. Other message conditions
                                                                                                                        // go through the test below.
                                                                                                                        flag = TextUtil.L(table, "SocialMediaMessages");
                                                                                                                        if (flag)
                                                                                                                        {
                                                                                                                            flag = TextUtil.L(column, "MessageGuid") && oper.Equals("=") && operation == RequestRouter.ApiOperation.None;
                                                                                                                            if (flag)
                                                                                                                            {
                                                                                                                                operation = RequestRouter.ApiOperation.SocialMediaMessageByGuid;
                                                                                                                                url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                                                                            }
                                                                                                                            else
                                                                                                                            {
                                                                                                                                // Precedence groups this test as (Status or
                                                                                                                                // ChannelGuid with "=") or (TriggerAt with > or >=
                                                                                                                                // while operation is None or SocialMediaMessages).
                                                                                                                                // Status and ChannelGuid conditions therefore pass
                                                                                                                                // whatever operation holds. TriggerAt is accepted
                                                                                                                                // only as a lower bound, and only in the list
                                                                                                                                // context, so "TriggerAt < x" throws.
                                                                                                                                flag = (((TextUtil.L(column, "Status") || TextUtil.L(column, "ChannelGuid")) && oper.Equals("=")) || (TextUtil.L(column, "TriggerAt") && (oper.Equals(">") || oper.Equals(">=")) && (operation == RequestRouter.ApiOperation.None || operation == RequestRouter.ApiOperation.SocialMediaMessages)));
                                                                                                                                if (flag)
                                                                                                                                {
                                                                                                                                    operation = RequestRouter.ApiOperation.SocialMediaMessages;
                                                                                                                                    // The endpoint and "?" go to mk only while url.y()
                                                                                                                                    // is zero, and each accepted condition then adds one
                                                                                                                                    // parameter. Example: "Status = 'DRAFT' AND
                                                                                                                                    // TriggerAt >= '1970-01-02'" passes the endpoint
                                                                                                                                    // with "?", then "status=DRAFT&" and
                                                                                                                                    // "since=86400000&", provided StringHelper.Pi leaves
                                                                                                                                    // DRAFT unchanged.
                                                                                                                                    flag = url.y() == 0;
                                                                                                                                    if (flag)
                                                                                                                                    {
                                                                                                                                        url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                                                                                                                    }
                                                                                                                                    flag = TextUtil.L(column, "Status");
                                                                                                                                    if (flag)
                                                                                                                                    {
                                                                                                                                        url.mk("status=" + StringHelper.Pi(value) + "&");
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                    {
                                                                                                                                        flag = TextUtil.L(column, "ChannelGuid");
                                                                                                                                        if (flag)
                                                                                                                                        {
                                                                                                                                            url.mk("channelGuid=" + StringHelper.Pi(value) + "&");
                                                                                                                                        }
                                                                                                                                        else
                                                                                                                                        {
                                                                                                                                            flag = TextUtil.L(column, "TriggerAt");
                                                                                                                                            if (flag)
                                                                                                                                            {
                                                                                                                                                // TriggerAt is sent as a millisecond count without
                                                                                                                                                // going through StringHelper.Pi. Both > and >=
                                                                                                                                                // become the same since parameter.
                                                                                                                                                url.mk("since=" + ToUnixMilliseconds(value) + "&");
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                                else
                                                                                                                                {
                                                                                                                                    throw new ConnectorException("Unable to understand the query. When querying SocialMediaMessages, data may only be filtered by MessageGuid, Status, CreatedAt, or ChannelGuid. Please consult the help to see what queries are valid.");
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                        else
                                                                                                                        {
                                                                                                                            // Templates follows the Blogs pattern, with
                                                                                                                            // TemplateById and Templates.
                                                                                                                            flag = TextUtil.L(table, "Templates");
                                                                                                                            if (flag)
                                                                                                                            {
                                                                                                                                flag = TextUtil.L(column, "Id") && oper.Equals("=");
                                                                                                                                if (flag)
                                                                                                                                {
                                                                                                                                    operation = RequestRouter.ApiOperation.TemplateById;
                                                                                                                                    url.c(0);
                                                                                                                                    url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                                                                                }
                                                                                                                                else
                                                                                                                                {
                                                                                                                                    flag = operation == RequestRouter.ApiOperation.None;
                                                                                                                                    if (flag)
                                                                                                                                    {
                                                                                                                                        operation = RequestRouter.ApiOperation.Templates;
                                                                                                                                        url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                            else
                                                                                                                            {
                                                                                                                                // UrlMappings follows the Blogs pattern, with
                                                                                                                                // UrlMappingById and UrlMappings.
                                                                                                                                flag = TextUtil.L(table, "UrlMappings");
                                                                                                                                if (flag)
                                                                                                                                {
                                                                                                                                    flag = TextUtil.L(column, "Id") && oper.Equals("=");
                                                                                                                                    if (flag)
                                                                                                                                    {
                                                                                                                                        operation = RequestRouter.ApiOperation.UrlMappingById;
                                                                                                                                        url.c(0);
                                                                                                                                        url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                    {
                                                                                                                                        flag = operation == RequestRouter.ApiOperation.None;
                                                                                                                                        if (flag)
                                                                                                                                        {
                                                                                                                                            operation = RequestRouter.ApiOperation.UrlMappings;
                                                                                                                                            url.mk(RequestRouter.GetEndpointUrl(operation) + "?");
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                                else
                                                                                                                                {
                                                                                                                                    // Workflows behaves like Forms. Only "Id =" is
                                                                                                                                    // accepted; the first such condition writes
                                                                                                                                    // WorkflowById with the value as a path segment, and
                                                                                                                                    // repeats pass without writing anything.
                                                                                                                                    flag = TextUtil.L(table, "Workflows");
                                                                                                                                    if (flag)
                                                                                                                                    {
                                                                                                                                        flag = TextUtil.L(column, "Id") && oper.Equals("=");
                                                                                                                                        if (flag)
                                                                                                                                        {
                                                                                                                                            flag = operation == RequestRouter.ApiOperation.None;
                                                                                                                                            if (flag)
                                                                                                                                            {
                                                                                                                                                operation = RequestRouter.ApiOperation.WorkflowById;
                                                                                                                                                url.mk(RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.Pi(value) + "?");
                                                                                                                                            }
                                                                                                                                            flag = operation == RequestRouter.ApiOperation.WorkflowById;
                                                                                                                                            if (!flag)
                                                                                                                                            {
                                                                                                                                                throw new ConnectorException("Unable to understand the query. When querying Workflows, data may only be filtered by Id. Please consult the help to see what queries are valid.");
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                        else
                                                                                                                                        {
                                                                                                                                            throw new ConnectorException("Unable to understand the query. When querying Workflows, data may only be filtered by Id. Please consult the help to see what queries are valid.");
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                    {
                                                                                                                                        // Any table not handled above rejects every WHERE
                                                                                                                                        // condition other than ExtraUrlParameters. This
                                                                                                                                        // includes Settings, EmailSubscriptionTypes and
                                                                                                                                        // names the chain does not know.
                                                                                                                                        throw new ConnectorException("No filters can be used with " + table + " in the HubSpot API.");
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The filter-parameter step runs for each comparison leaf that was not an
                // ExtraUrlParameters condition and got through its table branch. It acts only when
                // operation is one of the eleven list operations of the Blogs-pattern tables. It
                // therefore covers both the condition that started the list endpoint and the ones
                // after it, and does nothing for ById operations or for any other table.
                flag = (operation == RequestRouter.ApiOperation.BlogAuthors || operation == RequestRouter.ApiOperation.BlogPosts || operation == RequestRouter.ApiOperation.BlogTopics || operation == RequestRouter.ApiOperation.Blogs || operation == RequestRouter.ApiOperation.Comments || operation == RequestRouter.ApiOperation.Domains || operation == RequestRouter.ApiOperation.Files || operation == RequestRouter.ApiOperation.Folders || operation == RequestRouter.ApiOperation.Pages || operation == RequestRouter.ApiOperation.Templates || operation == RequestRouter.ApiOperation.UrlMappings);
                if (flag)
                {
                    string filters = "";
                    string outputName = "";
                    string dataType = "";
                    // Finds the condition's mapped column among the metadata rows by "ColumnName",
                    // taking the data type, allowed operators and output name from the first
                    // matching row. Rows with a null "ColumnName" are skipped. With no match, all
                    // three stay "".
                    using (var enumerator2 = columns.L())
                    {
                        while (enumerator2.MoveNext())
                        {
                            var current2 = enumerator2.Current;
                            flag = (current2.md("ColumnName") != null && TextUtil.L(column, current2.md("ColumnName")));
                            if (flag)
                            {
                                dataType = current2.md("systemdatatype");
                                filters = current2.md("other:filters");
                                outputName = current2.md("other:outputname");
                                break;
                            }
                        }
                    }
                    // When StringHelper.Pc holds on the filters entry, for example when no row
                    // matched, the condition contributes nothing and raises no error.
                    flag = !StringHelper.Pc(filters);
                    if (flag)
                    {
                        // The "other:filters" entry lists the operators allowed for this column.
                        // StringHelper.VJ(filters, ",") yields the pieces, and the upper-cased
                        // oper must equal one of them exactly.
                        string[] operators = StringHelper.VJ(filters, ",");
                        bool supported = false;
                        int i = 0;
                        while (i < operators.Length)
                        {
                            flag = oper.Equals(operators[i]);
                            if (flag)
                            {
                                supported = true;
                                break;
                            }
                            i++;
                        }
                        // An operator that is not listed drops the condition without an error,
                        // unlike the table branches above, which throw on conditions they do not
                        // understand.
                        flag = supported;
                        if (flag)
                        {
                            // "=" keeps the bare output name; the branches below add one suffix
                            // per operator. An operator that the metadata allows but that is not
                            // in this chain also keeps the bare name, exactly like "=". Example:
                            // output name "created" with ">=" becomes "created__gte".
                            flag = oper.Equals("=");
                            if (!flag)
                            {
                                flag = oper.Equals(">");
                                if (flag)
                                {
                                    outputName += "__gt";
                                }
                                else
                                {
                                    flag = oper.Equals(">=");
                                    if (flag)
                                    {
                                        outputName += "__gte";
                                    }
                                    else
                                    {
                                        flag = oper.Equals("<");
                                        if (flag)
                                        {
                                            outputName += "__lt";
                                        }
                                        else
                                        {
                                            flag = oper.Equals("<=");
                                            if (flag)
                                            {
                                                outputName += "__lte";
                                            }
                                            else
                                            {
                                                flag = oper.Equals("<>");
                                                if (flag)
                                                {
                                                    outputName += "__ne";
                                                }
                                                else
                                                {
                                                    // LIKE strips every "%" from the value, so '%news%'
                                                    // and 'news' send the same text.
                                                    flag = oper.Equals("LIKE");
                                                    if (flag)
                                                    {
                                                        value = value.Replace("%", "");
                                                        // Comments have one special case: a LIKE on the
                                                        // column whose output name is "comment" is sent as
                                                        // "query" instead of "comment__contains".
                                                        flag = (operation == RequestRouter.ApiOperation.Comments && outputName.Equals("comment"));
                                                        if (flag)
                                                        {
                                                            outputName = "query";
                                                        }
                                                        else
                                                        {
                                                            outputName += "__contains";
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Datetime columns are converted to milliseconds after the suffix has
                            // been chosen. The test is an exact, case-sensitive comparison with
                            // "datetime". Example: a datetime column "created" with ">
                            // '1970-01-02'" sends "created__gt" with 86400000, provided
                            // ToUnixMilliseconds maps that text to one day after the epoch.
                            flag = dataType.Equals("datetime");
                            if (flag)
                            {
                                value = ToUnixMilliseconds(value) + "";
                            }
                            // Each accepted condition passes "name=value&" to mk, so several
                            // conditions add several pairs. Repeated names are not rejected on
                            // this path, unlike the parameters of EmailCampaignEvents.
                            url.mk(string.Concat(outputName, "=", StringHelper.Pi(value), "&"));
                        }
                    }
                }
            }
        }
    }
}
