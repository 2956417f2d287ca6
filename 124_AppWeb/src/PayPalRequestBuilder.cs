/*
 * Turns a parsed query into the request string that PayPal calls need. ResolveParameter answers
 * PAYPAL_SELECT by running BuildSelect, which rebuilds the parameter list from the row limit, the
 * filter tree and the sort order and checks the combinations PayPal accepts. It then picks a
 * result shape by table: a bare search path for invoice searches, an '&'-joined list for the
 * classic transactions tables, or a REST path with its placeholders filled plus a query string.
 * BuildSelect sets isById and relativePath through GetEndpointPath, and the PAYPAL_ISBYID and
 * PAYPAL_RELATIVEXPATH answers simply return those fields.
 */
using System;

namespace App.Web
{
    internal class PayPalRequestBuilder : RequestParameterBase
    {
        /// <summary>
        /// One name/value pair of the request; its place in the list is its place in any query
        /// string built from it.
        /// </summary>
        public sealed class QueryParameter
        {
            public string Name;

            public string Value;

            public QueryParameter(string name, string value)
            {
                this.Name = name;
                this.Value = value;
            }
        }

        /// <summary>
        /// The one column whose single leftover value is appended as a path segment instead of a
        /// query parameter; a filter may use it at most once.
        /// </summary>
        private string idColumn = "id";

        /// <summary>
        /// Set by GetEndpointPath per table (payments, items, invoices, webhooks or empty) and
        /// returned for PAYPAL_RELATIVEXPATH.
        /// </summary>
        private string relativePath = "";

        /// <summary>
        /// Created afresh by each BuildSelect; HasParameter and both query-string builders read it,
        /// so they must not run before BuildSelect has created it.
        /// </summary>
        private ItemList<PayPalRequestBuilder.QueryParameter> parameters;

        /// <summary>
        /// True when the chosen endpoint addresses one record through {id}; set by GetEndpointPath
        /// and returned as text for PAYPAL_ISBYID.
        /// </summary>
        private bool isById;

        /// <summary>
        /// The only parameter names allowed when invoices are searched without an id; BuildSelect
        /// throws for any other name. page_size is also the name BuildSelect adds for a row limit
        /// on invoices, so a limit passes this check.
        /// </summary>
        private static string[] invoiceSearchFields = new string[]
        {
        "email",
        "recipient_first_name",
        "recipient_last_name",
        "recipient_business_name",
        "status",
        "lower_total_amount",
        "upper_total_amount",
        "start_invoice_date",
        "end_invoice_date",
        "start_due_date",
        "end_due_date",
        "start_payment_date",
        "end_payment_date",
        "start_creation_date",
        "end_creation_date",
        "page",
        "page_size",
        "total_count_required"
        };
        public override ItemList<string> GetParameterNames()
        {
            ItemList<string> names = base.GetParameterNames();
            names.Add("PAYPAL_SELECT");
            return names;
        }

        /// <summary>
        /// Only a non-empty answer from GetParameterValue is used; null or empty falls back to the
        /// base class, so unknown names and an empty relativePath are resolved by the base.
        /// </summary>
        public override string ResolveParameter(string name, RequestInfo request)
        {
            string value = this.GetParameterValue(name, request);
            if (value == null || value.Length == 0)
            {
                value = base.ResolveParameter(name, request);
            }
            return value;
        }

        /// <summary>
        /// Gives the value to compare against. When filter.T.b() holds and values is non-null, it
        /// is the value stored for filter.T.P in values, or the empty string if that entry is
        /// absent or null. Otherwise it is filter.T.P itself.
        /// </summary>
        private static string GetFilterValue(ComparisonFilter filter, ItemList<ColumnValue> values)
        {
            string text = "";
            string result;
            if (filter.T.b() && values != null)
            {
                ColumnValue columnValue = ValueLookup.l(values, filter.T.P);
                if (columnValue != null && columnValue.E != null)
                {
                    text = string.Concat(columnValue.E);
                }
                result = text;
            }
            else
            {
                result = filter.T.P;
            }
            return result;
        }

        /// <summary>
        /// Answers the three PAYPAL_ names; every other name yields the empty string, so
        /// ResolveParameter hands it to the base.
        /// </summary>
        private string GetParameterValue(string name, RequestInfo request)
        {
            // Tries the four criteria sources on request.J in this fixed order; a later source is
            // consulted only when every earlier one gave null.
            QueryCriteria criteria = request.J.h();
            string result;
            if (criteria == null)
            {
                criteria = request.J.z();
                if (criteria == null)
                {
                    criteria = request.J.p();
                    if (criteria == null)
                    {
                        criteria = request.J.u();
                    }
                }
            }
            // Only PAYPAL_SELECT runs BuildSelect. The other two names return fields that
            // BuildSelect last set, so PAYPAL_SELECT must be resolved first on the same instance
            // for their answers to be current.
            if (StringHelper.p(name, "PAYPAL_SELECT"))
            {
                result = this.BuildSelect(criteria, request);
            }
            else
            {
                if (StringHelper.p(name, "PAYPAL_RELATIVEXPATH"))
                {
                    result = this.relativePath;
                }
                else
                {
                    if (StringHelper.p(name, "PAYPAL_ISBYID"))
                    {
                        result = this.isById.ToString();
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Joins the parameters as '?name=value&amp;name=value' without escaping, and an empty list
        /// gives the empty string. For example [(StartDate, X), (count, 5)] becomes
        /// '?StartDate=X&amp;count=5'.
        /// </summary>
        private string BuildQueryString()
        {
            string text = "";
            int count = this.parameters.o();
            if (count > 0)
            {
                text += "?";
            }
            for (int i = 0; i < count; i++)
            {
                string pair = this.parameters.i(i).Name + "=" + this.parameters.i(i).Value;
                if (i == count - 1)
                {
                    text += pair;
                }
                else
                {
                    text = text + pair + "&";
                }
            }
            return text;
        }

        /// <summary>
        /// Has the same shape as BuildQueryString, but each value goes through Uri.EscapeDataString
        /// and a null value counts as empty, so (email, 'a b') becomes '?email=a%20b'.
        /// </summary>
        private string BuildUrlQueryString()
        {
            string text = "";
            for (int i = 0; i < this.parameters.o(); i++)
            {
                string value = Uri.EscapeDataString(this.parameters.i(i).Value ?? "");
                text += (i == 0 ? "?" : "&") + this.parameters.i(i).Name + "=" + value;
            }
            return text;
        }

        /// <summary>
        /// Fills '{name}' placeholders from parameters whose lower-cased name matches, removing
        /// each parameter it uses so that it is not repeated in the query string. For example, path
        /// 'payments/payment/{id}' with [(id, P1)] becomes 'payments/payment/P1' and leaves no
        /// parameters.
        /// </summary>
        private string ReplaceUrlParameters(string path)
        {
            int i = 0;
            // i advances only on a miss, because Remove moves the next parameter into slot i.
            while (i < this.parameters.o())
            {
                PayPalRequestBuilder.QueryParameter value = this.parameters.i(i);
                string text = "{" + value.Name.ToLower() + "}";
                if (path.IndexOf(text) != -1)
                {
                    //Replace the URL param
                    path = path.Replace(text, value.Value);
                    this.parameters.Remove(value);
                }
                else
                {
                    i++;
                }
            }
            // A brace pair still left in the path means a placeholder had no matching parameter,
            // for example notifications without a webhookid filter, so the request is refused.
            if (path.IndexOf('{') != -1 && path.IndexOf('}') != -1)
            {
                throw PayPalErrorHelper.CreateError("500", "Not enough parameters in the condition", new object[0]);
            }
            string result;
            // When exactly one parameter is left and it is the id column, it becomes a trailing
            // path segment: webhooks with [(id, W1)] gives 'notifications/webhooks/W1'. Any other
            // remainder is appended as an escaped query string.
            if (this.parameters.o() == 1 && StringUtility.b(this.parameters.i(0).Name, this.idColumn))
            {
                result = path + "/" + this.parameters.i(0).Value;
            }
            else
            {
                result = path + this.BuildUrlQueryString();
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the parameters from scratch for one query and returns the select string for its
        /// table. It throws a ConnectorException built by PayPalErrorHelper for each rejected
        /// combination below.
        /// </summary>
        private string BuildSelect(QueryCriteria criteria, RequestInfo request)
        {
            this.parameters = new ItemList<PayPalRequestBuilder.QueryParameter>();
            // A criteria.W of -1 means no row limit; any other value becomes page_size for
            // invoices and count for every other table.
            int limit = criteria.W;
            if (limit != -1)
            {
                if (StringUtility.b(criteria.L, "invoices"))
                {
                    this.parameters.Add(new PayPalRequestBuilder.QueryParameter("page_size", limit.ToString()));
                }
                else
                {
                    this.parameters.Add(new PayPalRequestBuilder.QueryParameter("count", limit.ToString()));
                }
            }
            // Flattens the filter tree in criteria.bsh into name=value parameters; request.g is
            // the list GetFilterValue looks values up in.
            if (criteria.bsh != null)
            {
                this.AddFilter(criteria.bsh, request.g);
            }
            // GetSortOrder returns 'column|direction', so split part 0 becomes sort_by and part 1
            // becomes sort_order; an empty string adds neither.
            string sortOrder = this.GetSortOrder(criteria, request);
            if (!StringUtility.oE(sortOrder))
            {
                string[] sortParts = StringHelper.J(sortOrder, "|");
                this.parameters.Add(new PayPalRequestBuilder.QueryParameter("sort_by", sortParts[0]));
                this.parameters.Add(new PayPalRequestBuilder.QueryParameter("sort_order", sortParts[1]));
            }
            // Each date range needs both of its ends. The else-chain checks only the first family
            // found, in the order invoice, due, payment, creation.
            if (this.HasParameter("start_invoice_date") || this.HasParameter("end_invoice_date"))
            {
                if (!this.HasParameter("end_invoice_date"))
                {
                    throw PayPalErrorHelper.CreateError("500", "Column {0} is required", new object[]
                    {
                        "end_invoice_date"
                    });
                }
                if (!this.HasParameter("start_invoice_date"))
                {
                    throw PayPalErrorHelper.CreateError("500", "Column {0} is required", new object[]
                    {
                        "start_invoice_date"
                    });
                }
            }
            else
            {
                if (this.HasParameter("start_due_date") || this.HasParameter("end_due_date"))
                {
                    if (!this.HasParameter("end_due_date"))
                    {
                        throw PayPalErrorHelper.CreateError("500", "Column {0} is required", new object[]
                        {
                            "end_due_date"
                        });
                    }
                    if (!this.HasParameter("start_due_date"))
                    {
                        throw PayPalErrorHelper.CreateError("500", "Column {0} is required", new object[]
                        {
                            "start_due_date"
                        });
                    }
                }
                else
                {
                    if (this.HasParameter("start_payment_date") || this.HasParameter("end_payment_date"))
                    {
                        if (!this.HasParameter("end_payment_date"))
                        {
                            throw PayPalErrorHelper.CreateError("500", "Column {0} is required", new object[]
                            {
                                "end_payment_date"
                            });
                        }
                        if (!this.HasParameter("start_payment_date"))
                        {
                            throw PayPalErrorHelper.CreateError("500", "Column {0} is required", new object[]
                            {
                                "start_payment_date"
                            });
                        }
                    }
                    else
                    {
                        if (this.HasParameter("start_creation_date") || this.HasParameter("end_creation_date"))
                        {
                            if (!this.HasParameter("end_creation_date"))
                            {
                                throw PayPalErrorHelper.CreateError("500", "Column {0} is required", new object[]
                                {
                                    "end_creation_date"
                                });
                            }
                            if (!this.HasParameter("start_creation_date"))
                            {
                                throw PayPalErrorHelper.CreateError("500", "Column {0} is required", new object[]
                                {
                                    "start_creation_date"
                                });
                            }
                        }
                    }
                }
            }
            // Counts the parameters that limit one another; AddFilter adds one entry per equality,
            // so a name repeated in an AND chain is counted each time.
            int idCount = 0;
            int startTimeCount = 0;
            int endTimeCount = 0;
            int startIdCount = 0;
            foreach (PayPalRequestBuilder.QueryParameter parameter in this.parameters)
            {
                if (parameter.Name.Equals(this.idColumn ))
                {
                    idCount++;
                }
                if (parameter.Name.Equals("end_time"))
                {
                    endTimeCount++;
                }
                if (parameter.Name.Equals("start_time"))
                {
                    startTimeCount++;
                }
                if (parameter.Name.Equals("start_id"))
                {
                    startIdCount++;
                }
            }
            // An id filter excludes start_time and end_time and may appear only once. Without an
            // id, each time bound may appear at most once, whether or not start_id is present.
            if (idCount > 0)
            {
                if (startTimeCount > 0 || endTimeCount > 0)
                {
                    throw PayPalErrorHelper.CreateError("500", "Cannot filter by time and id", new object[0]);
                }
                if (idCount > 1)
                {
                    throw PayPalErrorHelper.CreateError("500", "Cannot filter by multiple ids", new object[0]);
                }
            }
            else
            {
                if (startIdCount > 0)
                {
                    if (startTimeCount > 1 || endTimeCount > 1)
                    {
                        throw PayPalErrorHelper.CreateError("500", "Start time and end time cannot be set more than once", new object[0]);
                    }
                }
                else
                {
                    if (startTimeCount > 1 || endTimeCount > 1)
                    {
                        throw PayPalErrorHelper.CreateError("500", "Start time and end time cannot be set more than once", new object[0]);
                    }
                }
            }
            // GetEndpointPath runs here, after all parameters exist, because it looks for an id
            // parameter and resets isById and relativePath for this table.
            string table = criteria.L;
            string endpointPath = this.GetEndpointPath(table);
            string result;
            // A non-id invoice search returns only 'invoicing/search'; its parameters are checked
            // against invoiceSearchFields but are not placed in the returned string.
            if (StringUtility.b(table, "invoices") && !this.isById)
            {
                foreach (PayPalRequestBuilder.QueryParameter parameter in this.parameters)
                {
                    bool allowed = false;
                    string[] array = PayPalRequestBuilder.invoiceSearchFields;
                    for (int i = 0; i < array.Length; i++)
                    {
                        string field = array[i];
                        if (StringUtility.b(parameter.Name, field))
                        {
                            allowed = true;
                            break;
                        }
                    }
                    if (!allowed)
                    {
                        throw PayPalErrorHelper.CreateError("500", "Cannot filter by {0}.", new object[]
                        {
                            parameter.Name
                        });
                    }
                }
                result = endpointPath;
            }
            else
            {
                // The classic transactions tables get the '&'-joined list with '?' removed, for
                // example 'StartDate=X&count=5'; SelectOperation splits this on '&' to build its
                // SOAP body.
                if (StringUtility.b(table, "transactions"))
                {
                    if (this.HasParameter("StartDate"))
                    {
                        result = this.BuildQueryString().Replace("?", "");
                    }
                    else
                    {
                        throw PayPalErrorHelper.CreateError("500", "Column {0} is required", new object[]
                        {
                            "StartDate"
                        });
                    }
                }
                else
                {
                    if (StringUtility.b(table, "transactiondetails"))
                    {
                        if (this.HasParameter("TransactionID"))
                        {
                            // TransactionID must be the only parameter, so a row limit (which adds
                            // count) or any other filter makes this request fail.
                            if (this.parameters.o() == 1)
                            {
                                result = this.BuildQueryString().Replace("?", "");
                            }
                            else
                            {
                                throw PayPalErrorHelper.CreateError("500", "Only {0} can be used to get {1}.", new object[]
                                {
                                    "TransactionID",
                                    "TransactionDetails"
                                });
                            }
                        }
                        else
                        {
                            throw PayPalErrorHelper.CreateError("500", "Column {0} is required", new object[]
                            {
                                "TransactionID"
                            });
                        }
                    }
                    else
                    {
                        // GetEndpointPath is called again with unchanged parameters and so gives
                        // the same path and flags. A table with no mapping falls back to the table
                        // name plus an escaped query string.
                        if (!StringUtility.oE(this.GetEndpointPath(table)))
                        {
                            result = this.ReplaceUrlParameters(endpointPath);
                        }
                        else
                        {
                            result = table + this.BuildUrlQueryString();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns '' when there is no ordering, otherwise 'column|asc' or 'column|desc'. Ordering
        /// is allowed only for payments, on one column that is create_time or update_time. The
        /// column comes from request.J.bsx.C and the direction from the first entry of criteria.C,
        /// which is ascending when that list is empty. For example, one sort on update_time with a
        /// descending first entry gives 'update_time|desc'.
        /// </summary>
        private string GetSortOrder(QueryCriteria criteria, RequestInfo request)
        {
            ItemList<SortItem> sortItems = request.J.bsx.C;
            if (sortItems.o() == 0)
            {
                return "";
            }
            if (!StringUtility.b(criteria.L, "payments"))
            {
                throw PayPalErrorHelper.CreateError("500", "This table does not support ordering", new object[0]);
            }
            if (sortItems.o() > 1)
            {
                throw PayPalErrorHelper.CreateError("500", "You can order only using one column", new object[0]);
            }
            if (!StringUtility.b(sortItems.i(0).v, "create_time") && !StringUtility.b(sortItems.i(0).v, "update_time"))
            {
                throw PayPalErrorHelper.CreateError("500", "Column {0} is required", new object[]
                {
                    "create_time or update_time"
                });
            }
            string column = sortItems.i(0).v.ToLower() + "|";
            if (criteria.C.o() == 0)
            {
                return column + "asc";
            }
            SortItem first = criteria.C.i(0);
            if (first.a == SortDirection.Ascending)
            {
                return column + "asc";
            }
            return column + "desc";
        }

        /// <summary>
        /// Walks the filter tree depth-first: a composite adds its left side, then requires And,
        /// then adds its right side, so parameters follow the left-to-right order of the filter.
        /// </summary>
        private void AddFilter(FilterNode filter, ItemList<ColumnValue> values)
        {
            if (filter is CompositeFilter)
            {
                CompositeFilter composite = (CompositeFilter)filter;
                this.AddFilter(composite.E, values);
                if (composite.X != FilterOperator.And)
                {
                    throw PayPalErrorHelper.CreateError("500", "Operator {0} not supported", new object[]
                    {
                        composite.X
                    });
                }
                this.AddFilter(composite.y, values);
                return;
            }
            else
            {
                // Anything that is not a CompositeFilter is cast to ComparisonFilter, and every
                // column accepts only the '=' operator.
                ComparisonFilter comparison = (ComparisonFilter)filter;
                string column = comparison.V.P;
                string op = comparison.M;
                string value = PayPalRequestBuilder.GetFilterValue(comparison, values);
                // start_time and end_time values are parsed by DateHelper and written out again in
                // this format; all other columns keep their value as text.
                string format = "yyyy-MM-dd'T'HH:mm:ssZ";
                DateHelper date = null;
                if (StringUtility.b(column, "start_id"))
                {
                    if (op.Equals("="))
                    {
                        this.parameters.Add(new PayPalRequestBuilder.QueryParameter("start_id", value));
                        return;
                    }
                    else
                    {
                        throw PayPalErrorHelper.CreateError("500", "Operator {0} not supported", new object[]
                        {
                            op
                        });
                    }
                }
                else
                {
                    if (StringUtility.b(column, "start_index"))
                    {
                        if (op.Equals("="))
                        {
                            this.parameters.Add(new PayPalRequestBuilder.QueryParameter("start_index", value));
                            return;
                        }
                        else
                        {
                            throw PayPalErrorHelper.CreateError("500", "Operator {0} not supported", new object[]
                            {
                                op
                            });
                        }
                    }
                    else
                    {
                        if (StringUtility.b(column, "start_time"))
                        {
                            if (op.Equals("="))
                            {
                                date = DateHelper.v(value);
                                this.parameters.Add(new PayPalRequestBuilder.QueryParameter("start_time", date.y().C(format)));
                                return;
                            }
                            else
                            {
                                throw PayPalErrorHelper.CreateError("500", "Operator {0} not supported", new object[]
                                {
                                    op
                                });
                            }
                        }
                        else
                        {
                            if (StringUtility.b(column, "end_time"))
                            {
                                if (op.Equals("="))
                                {
                                    date = DateHelper.v(value);
                                    this.parameters.Add(new PayPalRequestBuilder.QueryParameter("end_time", date.y().C(format)));
                                    return;
                                }
                                else
                                {
                                    throw PayPalErrorHelper.CreateError("500", "Operator {0} not supported", new object[]
                                    {
                                        op
                                    });
                                }
                            }
                            else
                            {
                                // Any other column becomes a parameter under its own name, and
                                // BuildSelect later checks it against the rules for its table.
                                if (op.Equals("="))
                                {
                                    this.parameters.Add(new PayPalRequestBuilder.QueryParameter(column, value));
                                    return;
                                }
                                else
                                {
                                    throw PayPalErrorHelper.CreateError("500", "Operator {0} not supported", new object[]
                                    {
                                        op
                                    });
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a table to its REST path, resetting isById and relativePath first so values from an
        /// earlier table do not carry over. Detail tables always address one record. payments,
        /// creditcarddetails and invoices switch to the {id} form only when an id parameter already
        /// exists, so the parameters must be built before this runs.
        /// </summary>
        public string GetEndpointPath(string table)
        {
            this.isById = false;
            this.relativePath = "";
            string result;
            // For these four tables the 'details' suffix is dropped from the lower-cased name, so
            // 'saledetails' gives 'payments/sale/{id}' and 'capturedetails' gives
            // 'payments/capture/{id}'.
            if (StringUtility.b(table, "saledetails") || StringUtility.b(table, "refunddetails") || StringUtility.b(table, "authorizationdetails") || StringUtility.b(table, "capturedetails"))
            {
                this.isById = true;
                result = "payments/" + table.ToLower().Replace("details", "") + "/{id}";
            }
            else
            {
                if (StringUtility.b(table, "orderdetails"))
                {
                    this.isById = true;
                    result = "payments/orders/{id}";
                }
                else
                {
                    if (StringUtility.b(table, "payments"))
                    {
                        if (this.HasParameter("id"))
                        {
                            this.isById = true;
                            result = "payments/payment/{id}";
                        }
                        else
                        {
                            this.relativePath = "payments";
                            result = "payments/payment";
                        }
                    }
                    else
                    {
                        if (StringUtility.b(table, "creditcarddetails"))
                        {
                            if (this.HasParameter("id"))
                            {
                                this.isById = true;
                                result = "vault/credit-cards/{id}";
                            }
                            else
                            {
                                this.relativePath = "items";
                                result = "vault/credit-cards";
                            }
                        }
                        else
                        {
                            if (StringUtility.b(table, "invoices"))
                            {
                                if (this.HasParameter("id"))
                                {
                                    this.isById = true;
                                    result = "invoicing/invoices/{id}";
                                }
                                else
                                {
                                    this.relativePath = "invoices";
                                    result = "invoicing/search";
                                }
                            }
                            else
                            {
                                // notifications leaves isById false and needs a webhookid filter
                                // to fill its placeholder, or ReplaceUrlParameters throws.
                                if (StringUtility.b(table, "notifications"))
                                {
                                    result = "notifications/webhooks/{webhookid}/event-types";
                                }
                                else
                                {
                                    if (StringUtility.b(table, "webhooks"))
                                    {
                                        this.relativePath = "webhooks";
                                        result = "notifications/webhooks";
                                    }
                                    else
                                    {
                                        // An empty path tells BuildSelect to use the table name
                                        // itself as the path.
                                        result = "";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A linear scan that matches names with StringUtility.b; it needs the parameter list that
        /// BuildSelect creates.
        /// </summary>
        private bool HasParameter(string name)
        {
            foreach (PayPalRequestBuilder.QueryParameter parameter in this.parameters)
            {
                if (StringUtility.b(parameter.Name, name))
                {
                    return true;
                }
            }
            return false;
        }
    }

}
