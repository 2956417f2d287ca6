/*
 * Holds two static helpers for a data connector. ApiEndpoints builds, once in its static
 * constructor, a two-level OdG that pairs each table name with a second OdG, which pairs operation
 * names ("Select", "Insert", "Update", "Delete") with arrays of relative REST path templates.
 * ConcurUtil reads connection properties and a per-connection HlT cache, and picks an
 * authentication branch from the "AuthScheme" property. It also builds SQL fragments that filter
 * on users, doubling single quotes in each name, id or expression value placed inside a literal.
 * SetDisableQuerySlicing and TakeDisableQuerySlicing form a pair: the first stores a table and
 * column under one cache key, and the second later compares against that stored pair.
 */
namespace fn230e
{
	/// <summary>
	/// Static-only holder. Because the type has a static constructor, any access to Endpoints or
	/// SyncRoot from outside runs that constructor first, so callers never reach the fields before
	/// the map is built.
	/// </summary>
	internal class ApiEndpoints
	{

        /// <summary>
        /// The outer key is a lowercase table name such as "entries" or "tripbookings", the inner
        /// key is an operation name, and the value holds the path templates for that operation. A
        /// table has only the operations added for it. For example, "lists" gets no "Delete", and
        /// "receiptimages" gets only "Select" and "Delete".
        /// </summary>
        public static OdG<string, OdG<string, string[]>> Endpoints;

        /// <summary>
        /// The constructor holds this lock while it builds the map. Because the field is public,
        /// other code can lock on the same object.
        /// </summary>
        public static object SyncRoot;
        static ApiEndpoints()
        {
            SyncRoot = new object();
            // The map is built under SyncRoot, and Endpoints is assigned only after the last table
            // is added, so Endpoints never refers to a half-filled map.
            lock (SyncRoot)
            {
            // dictionary collects the tables. dictionary2 is replaced by a fresh OdG after each
            // table is passed to dW, so no two tables share one inner OdG.
            var dictionary = new OdG<string, OdG<string, string[]>>();
            var dictionary2 = new OdG<string, string[]>();
            // Most v3.0 tables follow this shape. Select has the collection path plus the same
            // path with {id} for a single item, Insert uses the collection path, and Update and
            // Delete use the {id} path.
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/entries",
                "v3.0/expense/entries/{id}"
            });
            dictionary2.dW("Insert", new string[]
            {
                "v3.0/expense/entries"
            });
            dictionary2.dW("Update", new string[]
            {
                "v3.0/expense/entries/{id}"
            });
            dictionary2.dW("Delete", new string[]
            {
                "v3.0/expense/entries/{id}"
            });
            dictionary.dW("entries", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/common/listitems",
                "v3.0/common/listitems/{id}"
            });
            dictionary2.dW("Insert", new string[]
            {
                "v3.0/common/listitems"
            });
            dictionary2.dW("Update", new string[]
            {
                "v3.0/common/listitems/{id}"
            });
            // Unlike the other Delete templates, this one also carries a {listid} query
            // placeholder, so deleting a list item needs the list id as well as the item id.
            dictionary2.dW("Delete", new string[]
            {
                "v3.0/common/listitems/{id}?listId={listid}"
            });
            dictionary.dW("listitems", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/common/lists",
                "v3.0/common/lists/{id}"
            });
            dictionary2.dW("Insert", new string[]
            {
                "v3.0/common/lists"
            });
            dictionary2.dW("Update", new string[]
            {
                "v3.0/common/lists/{id}"
            });
            dictionary.dW("lists", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/attendeetypes",
                "v3.0/expense/attendeetypes/{id}"
            });
            dictionary2.dW("Insert", new string[]
            {
                "v3.0/expense/attendeetypes"
            });
            dictionary2.dW("Update", new string[]
            {
                "v3.0/expense/attendeetypes/{id}"
            });
            dictionary.dW("attendeetypes", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/attendees",
                "v3.0/expense/attendees/{id}"
            });
            dictionary2.dW("Insert", new string[]
            {
                "v3.0/expense/attendees"
            });
            dictionary2.dW("Update", new string[]
            {
                "v3.0/expense/attendees/{id}"
            });
            dictionary2.dW("Delete", new string[]
            {
                "v3.0/expense/attendees/{id}"
            });
            dictionary.dW("attendees", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/entryattendeeassociations",
                "v3.0/expense/entryattendeeassociations/{id}"
            });
            dictionary2.dW("Insert", new string[]
            {
                "v3.0/expense/entryattendeeassociations"
            });
            dictionary2.dW("Update", new string[]
            {
                "v3.0/expense/entryattendeeassociations/{id}"
            });
            dictionary2.dW("Delete", new string[]
            {
                "v3.0/expense/entryattendeeassociations/{id}"
            });
            dictionary.dW("entryattendeeassociations", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/itemizations",
                "v3.0/expense/itemizations/{id}"
            });
            dictionary2.dW("Insert", new string[]
            {
                "v3.0/expense/itemizations"
            });
            dictionary2.dW("Update", new string[]
            {
                "v3.0/expense/itemizations/{id}"
            });
            dictionary2.dW("Delete", new string[]
            {
                "v3.0/expense/itemizations/{id}"
            });
            dictionary.dW("itemizations", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/invoice/purchaseorderreceipts",
                "v3.0/invoice/purchaseorderreceipts/{id}"
            });
            dictionary2.dW("Insert", new string[]
            {
                "v3.0/invoice/purchaseorderreceipts"
            });
            dictionary2.dW("Update", new string[]
            {
                "v3.0/invoice/purchaseorderreceipts/{id}"
            });
            dictionary2.dW("Delete", new string[]
            {
                "v3.0/invoice/purchaseorderreceipts/{id}"
            });
            dictionary.dW("purchaseorderreceipts", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/quickexpenses",
                "v3.0/expense/quickexpenses/{id}"
            });
            dictionary2.dW("Insert", new string[]
            {
                "v3.0/expense/quickexpenses"
            });
            dictionary2.dW("Update", new string[]
            {
                "v3.0/expense/quickexpenses/{id}"
            });
            dictionary2.dW("Delete", new string[]
            {
                "v3.0/expense/quickexpenses/{id}"
            });
            dictionary.dW("quickexpenses", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/receiptimages",
                "v3.0/expense/receiptimages/{id}"
            });
            dictionary2.dW("Delete", new string[]
            {
                "v3.0/expense/receiptimages/{id}"
            });
            dictionary.dW("receiptimages", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/reports",
                "v3.0/expense/reports/{id}"
            });
            dictionary2.dW("Insert", new string[]
            {
                "v3.0/expense/reports"
            });
            dictionary2.dW("Update", new string[]
            {
                "v3.0/expense/reports/{id}"
            });
            dictionary2.dW("Delete", new string[]
            {
                "v3.0/expense/reports/{id}"
            });
            dictionary.dW("reports", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            // From here on, many tables get only a "Select" entry, so they expose reads only.
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/allocations",
                "v3.0/expense/allocations/{id}"
            });
            dictionary.dW("allocations", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/expensegroupconfigurations",
                "v3.0/expense/expensegroupconfigurations/{id}"
            });
            dictionary.dW("expensegroupconfigurations", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/common/locations",
                "v3.0/common/locations/{id}"
            });
            dictionary.dW("locations", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/insights/opportunities",
                "v3.0/insights/opportunities/{id}"
            });
            dictionary.dW("opportunities", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/common/suppliers",
                "v3.0/common/suppliers/{id}"
            });
            dictionary.dW("suppliers", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/common/users",
                "v3.0/common/users/{id}"
            });
            dictionary.dW("users", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            // Paths outside v3.0 use other versioned prefixes, such as user/v1.0,
            // travel/trip/v1.1, expense/expensereport/v2.0 and profile/identity/v4. They mostly
            // give a single Select template.
            dictionary2.dW("Select", new string[]
            {
                "user/v1.0/user/"
            });
            dictionary.dW("usersdetails", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/expensegroupconfigurations",
                "v3.0/expense/expensegroupconfigurations/{id}"
            });
            dictionary.dW("expensegroupconfigurations", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/digitaltaxinvoices",
                "v3.0/expense/digitaltaxinvoices/{id}"
            });
            dictionary.dW("digitaltaxinvoices", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            // The four expensegroupconfiguration child tables below all read the same
            // {expensegroupconfigurationid} path. They differ only in table name, so each name
            // maps to one parent resource URL.
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/expensegroupconfigurations/{expensegroupconfigurationid}"
            });
            dictionary.dW("expensegroupconfigurationpaymenttypes", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/expensegroupconfigurations/{expensegroupconfigurationid}"
            });
            dictionary.dW("expensegroupconfigurationpolicies", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/expensegroupconfigurations/{expensegroupconfigurationid}"
            });
            dictionary.dW("expensegroupconfigurationpolicyexpensetypes", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/expense/expensegroupconfigurations/{expensegroupconfigurationid}"
            });
            dictionary.dW("expensegroupconfigurationattendeetypes", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            // The query string is part of the template, so this table's Select path always carries
            // status=FAILED.
            dictionary2.dW("Select", new string[]
            {
                "platform/notifications/v1.0/notification?status=FAILED"
            });
            dictionary.dW("notifications", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "expense/expensereport/v1.1/report/Forms/"
            });
            dictionary.dW("forms", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "expense/expensereport/v1.1/report/Form/{formid}/Fields"
            });
            dictionary.dW("formfields", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "travel/trip/v1.1/"
            });
            // Besides the v3.0 tables, trips is the one table given a Delete template, and here
            // the {id} sits in a tripId query parameter.
            dictionary2.dW("Delete", new string[]
            {
                "travel/trip/v1.1/cancel?tripId={id}"
            });
            dictionary.dW("trips", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            // The five tripbooking tables share the {tripid} template, just as the seven
            // reportdetails tables below share {reportid}. They name distinct tables over one
            // resource path.
            dictionary2.dW("Select", new string[]
            {
                "travel/trip/v1.1/{tripid}"
            });
            dictionary.dW("tripbookings", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "travel/trip/v1.1/{tripid}"
            });
            dictionary.dW("tripbookingsegments", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "travel/trip/v1.1/{tripid}"
            });
            dictionary.dW("tripbookingsegmentcharges", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "travel/trip/v1.1/{tripid}"
            });
            dictionary.dW("tripbookingsegmentseats", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "travel/trip/v1.1/{tripid}"
            });
            dictionary.dW("tripbookingpassengers", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "expense/paymentbatch/v1.1/batchlist/"
            });
            dictionary.dW("paymentbatches", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "expense/expensereport/v1.1/Delegators"
            });
            dictionary.dW("expensedelegators", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "expense/expensereport/v1.1/CardCharges/"
            });
            dictionary.dW("companycardtransactions", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "expense/expensereport/v2.0/report/{reportid}"
            });
            dictionary.dW("reportdetails", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "expense/expensereport/v2.0/report/{reportid}"
            });
            dictionary.dW("reportdetailsexpenseentry", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "expense/expensereport/v2.0/report/{reportid}"
            });
            dictionary.dW("reportdetailsexpenseentryitemization", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "expense/expensereport/v2.0/report/{reportid}"
            });
            dictionary.dW("reportdetailsexpenseentryitemizationallocation", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "expense/expensereport/v2.0/report/{reportid}"
            });
            dictionary.dW("reportdetailsexpenseentryitemizationallocationjournalentry", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "expense/expensereport/v2.0/report/{reportid}"
            });
            dictionary.dW("reportdetailsexpenseentryitemizationallocationvatdata", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "expense/expensereport/v2.0/report/{reportid}"
            });
            dictionary.dW("reportdetailsexpenseentryitemizationattendee", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "v3.0/invoice/paymentrequestdigests",
                "v3.0/invoice/paymentrequestdigests/{id}"
            });
            dictionary.dW("paymentrequestdigests", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            // This v3.0 table has a single Select template that needs an {id}, with no collection
            // path.
            dictionary2.dW("Select", new string[]
            {
                "v3.0/invoice/paymentrequest/{id}"
            });
            dictionary.dW("invoice", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "profile/identity/v4/Users",
                "profile/identity/v4/Users/{id}"
            });
            dictionary.dW("usersv4", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            // The v4 expense report templates need user, context type and report placeholders,
            // whose letter case differs between entries. reportcomments also carries
            // includeAllComments=true in its query string.
            dictionary2.dW("Select", new string[]
            {
                "expensereports/v4/users/{userid}/context/{contexttype}/reports/{reportid}/comments?includeAllComments=true"
            });
            dictionary.dW("reportcomments", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "expensereports/v4/users/{userID}/context/{contextType}/reports/{reportId}/expenses"
            });
            dictionary.dW("expenses", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "expensereports/v4/users/{userID}/context/{contextType}/reports/{reportId}/expenses/{expenseId}"
            });
            dictionary.dW("expensedetails", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            // listitemsv4 has three Select templates: one by item {id}, one for a list's children
            // by {listId}, and one for an item's children that needs both.
            dictionary2.dW("Select", new string[]
            {
                "list/v4/items/{id}",
                "list/v4/lists/{listId}/children",
                "list/v4/lists/{listId}/items/{id}/children"
            });
            dictionary.dW("listitemsv4", dictionary2);
            dictionary2 = new OdG<string, string[]>();
            dictionary2.dW("Select", new string[]
            {
                "list/v4/lists"
            });
            dictionary.dW("listv4", dictionary2);
            Endpoints = dictionary;
            }
        }
	}

    /// <summary>
    /// Static helpers with no state of their own. All state they touch lives in connection
    /// properties and in the HlT objects obtained from the connection or the context.
    /// </summary>
    internal class ConcurUtil
    {
        /// <summary>
        /// Returns a user id. The starting value is "userid" from GetCachedProperty, using the
        /// object that context.iW("connection") yields, cast to yx. Under company-level auth that
        /// value is returned as is. Otherwise, when aB.yj does not hold for it, it is returned as
        /// well. When aB.yj does hold, the HlT from Qu.xr(context) is fetched, ndQ.m runs on the
        /// context, and the "userid" entry of that HlT is returned.
        /// </summary>
        public static string ResolveUserId(Ofn context)
        {
            string text = "";
            yx connection = (yx)context.iW("connection");
            text = ConcurUtil.GetCachedProperty(connection, "userid");
            string result;
            // Company-level auth skips the lookup below, so its result is whatever
            // GetCachedProperty gave, even when aB.yj holds for it.
            if (!ConcurUtil.IsCompanyLevelAuth(connection))
            {
                if (!aB.yj(text))
                {
                    result = text;
                    return result;
                }
                // The cache object is taken before ndQ.m runs and read after it, so the read sees
                // the "userid" entry as it stands once m returns. The (string) cast throws
                // InvalidCastException if another type is stored there.
                HlT cache = Qu.xr(context);
                new ndQ().m(context);
                text = (string)Qu.Oh(cache, "userid");
            }
            result = text;
            return result;
        }
        /// <summary>
        /// The connection property comes first and the cache second. The property value under name
        /// is passed through aB.MK with "" and checked with aB.yj. If aB.yj does not hold, the
        /// value is stored into the connection's HlT under the same name and returned. If aB.yj
        /// holds, the cached entry under name is returned instead.
        /// </summary>
        public static string GetCachedProperty(yx connection, string name)
        {
            string text = aB.MK(connection.kE(name), "");
            HlT cache = connection.Ec();
            string result;
            if (aB.yj(text))
            {
                // The (string) cast throws InvalidCastException if something other than a string
                // is stored under name.
                text = (string)Qu.Oh(cache, name);
                result = text;
            }
            else
            {
                Qu.U(cache, name, text);
                result = text;
            }
            return result;
        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example,
        /// O'Brien becomes O''Brien. A null value passes through as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Builds a condition on UsersV4 from one of userName and userId. When aB.yj gives the same
        /// answer for both, fallback is returned unchanged. Otherwise the argument for which aB.yj
        /// does not hold is used. Modes 0 and 1 give prefix plus a comparison on
        /// [UsersV4].[Username] or [UsersV4].[id]. Mode 2 drops prefix and compares
        /// [UsersV4].UserName with the name, or with a subselect that maps the id to a Username.
        /// </summary>
        public static string BuildUserFilter(string userName, string userId, int mode, string prefix, string fallback)
        {
            string text;
            string arg;
            string result;
            if (!ConcurUtil.HasSameEmptiness(userName, userId))
            {
                text = "";
                arg = "";
                // Since HasSameEmptiness was false, aB.yj holds for exactly one argument, so this
                // test always passes.
                if (!aB.yj(userName) || !aB.yj(userId))
                {
                    // Modes 0 and 1 test opposite arguments, but because aB.yj holds for only one
                    // of them, they pick the same column and value. For example, if aB.yj holds
                    // for userName, userId is "42" and prefix is "P ", both modes give "P
                    // [UsersV4].[id] = '42'".
                    if (mode != 0)
                    {
                        if (mode != 1)
                        {
                            // A mode other than 0, 1 or 2 leaves text and arg as "", so the result
                            // becomes prefix + " = ''".
                            if (mode == 2)
                            {
                                // Mode 2 returns at once without prefix. The subselect form is
                                // chosen when aB.yj holds for userName, so a user given only by id
                                // is matched through its Username.
                                result = "[UsersV4].UserName = " + (aB.yj(userName) ? ("(SELECT [UsersV4].[Username] FROM [UsersV4] WHERE [UsersV4].[id] = '" + EscapeSqlLiteral(userId) + "')") : ("'" + EscapeSqlLiteral(userName) + "'"));
                                return result;
                            }
                        }
                        else
                        {
                            if (aB.yj(userId))
                            {
                                text = "[UsersV4].[Username]";
                                arg = userName;
                            }
                            else
                            {
                                text = "[UsersV4].[id]";
                                arg = userId;
                            }
                        }
                    }
                    else
                    {
                        if (aB.yj(userName))
                        {
                            text = "[UsersV4].[id]";
                            arg = userId;
                        }
                        else
                        {
                            text = "[UsersV4].[Username]";
                            arg = userName;
                        }
                    }
                }
                result = prefix + text + " = '" + EscapeSqlLiteral(arg) + "'";
            }
            else
            {
                result = fallback;
            }
            return result;
        }
        /// <summary>
        /// Builds a [LoginId] condition that prefers userName. When aB.yj does not hold for
        /// userName, its escaped value is compared directly. Otherwise the escaped userId is turned
        /// into a Username by a subselect on UsersV4. When aB.yj holds for both, fallback is
        /// returned instead.
        /// </summary>
        public static string BuildLoginIdFilter(string userName, string userId, string prefix, string fallback)
        {
            nnx builder = new nnx();
            builder.Wi(prefix);
            bool flag = aB.yj(userName);
            string result;
            if (flag)
            {
                flag = aB.yj(userId);
                if (flag)
                {
                    // The prefix already given to the builder is dropped here, since fallback is
                    // returned rather than builder.ToString().
                    result = fallback;
                    return result;
                }
                builder.Wi("[LoginId] = (").Wi("SELECT [UsersV4].[Username] FROM [UsersV4] WHERE [UsersV4].[id] = '").Wi(EscapeSqlLiteral(userId)).Wi("')");
            }
            else
            {
                builder.Wi("[LoginId]='").Wi(EscapeSqlLiteral(userName)).Wi("'");
            }
            result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Mirror of BuildLoginIdFilter for [UserId]. userId is preferred and compared directly,
        /// and a userName alone is mapped to an id by a subselect on UsersV4. When aB.yj holds for
        /// both, fallback is returned, without prefix.
        /// </summary>
        public static string BuildUserIdFilter(string userName, string userId, string prefix, string fallback)
        {
            nnx builder = new nnx();
            builder.Wi(prefix);
            bool flag = aB.yj(userId);
            string result;
            if (flag)
            {
                flag = aB.yj(userName);
                if (flag)
                {
                    result = fallback;
                    return result;
                }
                builder.Wi("[UserId] = (").Wi("SELECT [UsersV4].[id] FROM [UsersV4] WHERE [UsersV4].[Username] = '").Wi(EscapeSqlLiteral(userName)).Wi("')");
            }
            else
            {
                builder.Wi("[UserId]='").Wi(EscapeSqlLiteral(userId)).Wi("'");
            }
            result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Turns the q() value of an expression into single-quoted SQL literal text. An HQn gives
        /// one literal from rz().w(""). An Huk gives one literal per HGz from v(), in array order,
        /// with builder.G() choosing ",'" over "'" as the opening piece. Each value passes through
        /// EscapeSqlLiteral. If q() is neither type, nothing is passed to Wi before ToString.
        /// </summary>
        public static string GetQuotedValues(Hua expression)
        {
            nnx builder = new nnx();
            bool flag = expression.q() is HQn;
            if (flag)
            {
                builder.Wi("'").Wi(EscapeSqlLiteral(expression.q().rz().w(""))).Wi("'");
            }
            else
            {
                flag = expression.q() is Huk;
                if (flag)
                {
                    HGz[] array = ((Huk)expression.q()).v();
                    HGz[] array2 = array;
                    for (int i = 0; i < array2.Length; i++)
                    {
                        HGz value = array2[i];
                        flag = builder.G() != 0;
                        if (flag)
                        {
                            builder.Wi(",'");
                        }
                        else
                        {
                            builder.Wi("'");
                        }
                        builder.Wi(EscapeSqlLiteral(value.rz().w(""))).Wi("'");
                    }
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// True when aB.yj gives the same answer for both arguments. BuildUserFilter uses it to
        /// return fallback whenever it cannot single out one argument.
        /// </summary>
        public static bool HasSameEmptiness(string first, string second)
        {
            bool result = aB.yj(first) == aB.yj(second);
            return result;
        }
        /// <summary>
        /// Stores the array [table, column] under the key "DisableQuerySlicing" in the connection's
        /// HlT, for TakeDisableQuerySlicing on the same connection to read. The cast to yx throws
        /// InvalidCastException if connection is another kind of ME.
        /// </summary>
        public static void SetDisableQuerySlicing(ME connection, string table, string column)
        {
            HlT cache = ((yx)connection).Ec();
            Qu.U(cache, "DisableQuerySlicing", new string[]
            {
                table,
                column
            });
        }
        /// <summary>
        /// Returns true only when a pair stored by SetDisableQuerySlicing is found and aB.MC holds
        /// for table against its first element and for column against its second. When a pair is
        /// found, Qu.Ok is called on the key after the comparison, whether or not it matched. With
        /// no pair, it returns false without calling Ok.
        /// </summary>
        public static bool TakeDisableQuerySlicing(ME connection, string table, string column)
        {
            bool result = false;
            HlT cache = ((yx)connection).Ec();
            string[] array = (string[])Qu.Oh(cache, "DisableQuerySlicing");
            bool flag = array != null;
            if (flag)
            {
                result = (aB.MC(table, array[0]) && aB.MC(column, array[1]));
                Qu.Ok(cache, "DisableQuerySlicing");
            }
            return result;
        }
        /// <summary>
        /// Returns true for ReportComments, Expenses and ExpenseDetails under any auth scheme,
        /// given aB.MN holds for them. UsersV4 counts only when IsOAuth holds for the connection.
        /// Every other table gives false.
        /// </summary>
        public static bool IsUserScopedTable(Ofn context, string table)
        {
            bool result = false;
            yx connection = (yx)context.iW("connection");
            string[] array = new string[]
            {
                "ReportComments",
                "Expenses",
                "ExpenseDetails"
            };
            bool flag = aB.MN(array, table);
            if (flag)
            {
                result = true;
            }
            else
            {
                flag = (aB.MC(table, "UsersV4") && ConcurUtil.IsOAuth(connection));
                if (flag)
                {
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Qualifies each column with the table in bracket form. For each column, the pieces "[",
        /// table, "].[", column, "]" go to Wi, preceded by "," when builder.G() is above zero. An
        /// empty columns array passes nothing to Wi before ToString.
        /// </summary>
        public static string JoinQualifiedColumns(string[] columns, string table)
        {
            nnx builder = new nnx();
            string[] array = columns;
            for (int i = 0; i < array.Length; i++)
            {
                string text = array[i];
                bool flag = builder.G() > 0;
                if (flag)
                {
                    builder.Wi(",");
                }
                builder.Wi("[").Wi(table).Wi("].[").Wi(text).Wi("]");
            }
            return builder.ToString();
        }
        /// <summary>
        /// Shorthand for Log with level SE.G.
        /// </summary>
        public static void LogDebug(ME connection, string message)
        {
            ConcurUtil.Log(connection, message, SE.G);
        }
        /// <summary>
        /// Sends message through the logger from connection.ka(). When ka() returns null, the
        /// message is dropped without error. J receives 1, the level cast from SE to SW, the
        /// message and an empty argument array.
        /// </summary>
        public static void Log(ME connection, string message, SE level)
        {
            ER logger = connection.ka();
            if (logger != null)
            {
                logger.J(1, (SW)level, message, new object[0]);
            }
        }
        /// <summary>
        /// Returns true at the first pattern for which aB.gn(value, pattern, ignoreCase) holds, and
        /// checks no further patterns. An empty patterns array gives false, and a null array throws
        /// NullReferenceException in the foreach.
        /// </summary>
        public static bool MatchesAny(string value, string[] patterns, bool ignoreCase)
        {
            bool result;
            foreach (string pattern in patterns)
            {
                bool flag = aB.gn(value, pattern, ignoreCase);
                if (flag)
                {
                    result = true;
                    return result;
                }
            }
            result = false;
            return result;
        }
        /// <summary>
        /// Compares the connection's "AuthScheme" property with "CompanyLevelAuth" using aB.MC.
        /// ResolveUserId uses this result to skip its lookup step.
        /// </summary>
        public static bool IsCompanyLevelAuth(yx connection)
        {
            bool result = aB.MC(connection.kE("AuthScheme"), "CompanyLevelAuth");
            return result;
        }
        /// <summary>
        /// Same test as IsCompanyLevelAuth, against "OAuthPassword".
        /// </summary>
        public static bool IsOAuthPassword(yx connection)
        {
            bool result = aB.MC(connection.kE("AuthScheme"), "OAuthPassword");
            return result;
        }
        /// <summary>
        /// Same test against "OAuth". IsUserScopedTable relies on it to decide whether UsersV4
        /// counts as user-scoped.
        /// </summary>
        public static bool IsOAuth(yx connection)
        {
            bool result = aB.MC(connection.kE("AuthScheme"), "OAuth");
            return result;
        }
    }



}
