/*
 * Select for the query table, built on FNH. For messages, files, conversations and events it
 * builds the Graph request itself. It chooses a resource path from the userid, groupid,
 * parentfolderid or id inputs, then uses either the continuation URL from rows@next or OData
 * options collected in queryParams. It adds aggregate column metadata and sends a GET through
 * cki.uQ with a new Fbr. Any other table is passed to R. BuildQueryString reads queryParams, so vs
 * resets the list before adding options and calls it only after they are in.
 */
using System;
using evdefen.tds;
using evdefen.tdsutil;
using evdefen.util;

namespace cx160D
{
    class SelectOperation : FNH,
        cr
    {
        /// <summary>
        /// Static per thread and rebuilt on each call, so concurrent selects each keep their own list.
        /// </summary>
        [ThreadStatic]
        internal static FoG<QueryParam> queryParams;

        /// <summary>
        /// One OData option. Values are passed through FKy.Oi before they are stored here.
        /// </summary>
        public sealed class QueryParam
        {
            public QueryParam (string name, string value)
            {
                Name = name;
                Value = value;
            }

            public string Name;
            public string Value;
        }

        /// <summary>
        /// Joins the options in list order: [$top=10, $select=subject] gives
        /// "?$top=10&amp;$select=subject". An empty list gives "", so no stray '?' is appended.
        /// </summary>
        private static string BuildQueryString()
        {
            FDx s = new FDx();
            int count = queryParams.S();

            if (count > 0)
                s.jO('?');

            for (int i = 0; i < count; i++)
            {
                s.jO(queryParams.a(i).Name + "=" + queryParams.a(i).Value);
                if (i != count - 1)
                    s.jO('&');
            }

            string q = s.ToString();
            return q;
        }

        public void vs(Fia context)
        {
            L(context);

            L(context);
            GraphOperationBase.ApplyDefaults(context, n);
            FJv language = (FJv)context.jK("language.service");
            Fxq query = language.sw("_query");
            string table = query.GetAttr("table");
            FDx url = new FDx();
            queryParams = new FoG<QueryParam>();

            // -1 marks Limit or Offset as not given. No $top or $skip is added, and "limit" is
            // sent as "-1".
            int limit = -1;
            int offset = -1;
            string resultsSoFar = "0";
            string select = "";
            string filter = "";
            string orderBy = "";
            string path = "";
            string suffix = "";
            string userId = "";
            string idPart = "";
            bool isGraphTable = false;
            string[] nextParts;
            Fxq[] columns;
            int index;
            string aggregate;

            if (FKy.Yb (table, "messages") || FKy.Yb (table, "files") ||
                FKy.Yb (table, "conversations") || FKy.Yb (table, "events"))
                isGraphTable = true;

            if (isGraphTable) {
                // For files, userid wins over id. userid "u1" gives
                // "users/u1/drive/root/children", id "i9" gives "me/drive/items/i9", and neither
                // gives "me/drive/root/children".
                if (FKy.Yb (table, "files")) {
                    if (!FKy.Ov (cki.se ("userid"))) {
                        userId = cki.se ("userid");
                        path = "users/" + userId + "/drive/root/children";
                    }
                    else if (!FKy.Ov (cki.se ("id"))) {
                        idPart = cki.se ("id");
                        path = "me/drive/items/";
                    }
                    else
                        path = "me/drive/root/children";
                }
                else {
                    // Inputs are tried in the order userid, groupid, parentfolderid. Table
                    // "events" with groupid "g1" and id "e5" gives "groups/g1/events/e5".
                    // Parentfolderid "f2" with table "messages" gives
                    // "me/mailfolders/f2/messages". With none set, id "m1" gives "me/messages/m1".
                    if (!FKy.Ov (cki.se ("userid"))) {
                        userId = cki.se ("userid");
                        path = "users/" + userId + '/' + table;
                    }
                    else if (!FKy.Ov (cki.se ("groupid"))) {
                        idPart = cki.se ("groupid");
                        path = "groups/";
                        suffix = "/" + table;
                        if (!FKy.Ov (cki.se ("id")))
                            suffix = suffix + '/' + cki.se ("id");
                    }
                    else if (!FKy.Ov (cki.se ("parentfolderid"))) {
                        idPart = cki.se ("parentfolderid");
                        path = "me/mailfolders/";
                        suffix = '/' + table;
                    }
                    else {
                        if (!FKy.Ov (cki.se ("id")))
                            idPart = '/' + cki.se ("id");

                        path = "me/" + table;
                        // Conversations reach this branch only when userid, groupid and
                        // parentfolderid are all unset; a 500 error asking for GroupId is then
                        // thrown.
                        if (FKy.Yb (table, "conversations"))
                            throw FbW.U ("500", "Column {0} is required", new object[] { "GroupId" });
                    }
                }

                url.jO (n.GetAttr ("url") + path + idPart + suffix);
                ckj = url.ToString ();
            }

            // rows@next holds the next URL and the running count joined by '|'. "URL|50" replaces
            // the built URL and sets resultsSoFar to "50". The option branch is skipped, so
            // queryParams stays empty and nothing is appended to that URL.
            if (!FKy.Ov (cki.se ("rows@next"))) {
                nextParts = FKy.Yz (cki.se ("rows@next"), "|");
                resultsSoFar = nextParts[1];
                url = new FDx ();
                url.jO (nextParts[0]);
            }
            else if (isGraphTable) {
                // int.Parse throws FormatException on a non-numeric Limit or Offset.
                if (!FKy.Ov (query.GetAttr ("Limit")))
                    limit = int.Parse (query.GetAttr ("Limit"));

                if (!FKy.Ov (query.GetAttr ("Offset")))
                    offset = int.Parse (query.GetAttr ("Offset"));

                select = query.GetAttr ("ODataSelect");
                query.GetAttr ("OFFICE365_SET_APPEND_IS_TRUE_TO_LIKE");
                filter = query.GetAttr ("ODataFilter");
                orderBy = query.GetAttr ("ODataOrderBy");

                if (limit != -1)
                    queryParams.Add (new QueryParam ("$top", FKy.Oi ("" + limit)));

                if (offset != -1)
                    queryParams.Add (new QueryParam ("$skip", FKy.Oi ("" + offset)));

                if (!FKy.Ov (select))
                    queryParams.Add (new QueryParam ("$select", FKy.Oi (select)));

                // The filter is kept out of $filter in three cases: messages and conversations,
                // any filter containing endswith, and files filters containing contains. In those
                // cases only OFFICE365_SELECT is read.
                if (!FKy.Ov (filter)) {
                    if (FKy.Yb (table, "messages") || FKy.Yb (table, "conversations") || filter.Contains ("endswith")) {
                        query.GetAttr ("OFFICE365_SELECT");
                    }
                    else if (FKy.Yb (table, "files") && filter.Contains ("contains")) {
                        query.GetAttr ("OFFICE365_SELECT");
                    }
                    else
                        queryParams.Add (new QueryParam ("$filter", FKy.Oi (filter)));
                }

                if (!FKy.Ov (orderBy))
                    queryParams.Add (new QueryParam ("$orderby", FKy.Oi (orderBy)));
            }

            if (isGraphTable) {
                n.SetAttr ("query:table", table);
                n.SetAttr ("sysresults", "TRUE");
                n.SetAttr ("connectionobject", this.m.GetAttr("connectionobject"));
                columns = cki.uH (new cH(), n);

                // Each column with other:aggregate adds one aggregatexpaths# value and one
                // aggregatenames# value on n.
                for (index = 0; index < columns.Length; index++) {
                    aggregate = columns[index].GetAttr ("other:aggregate");
                    if (!FKy.Ov (aggregate)) {
                        n.SetAttr ("aggregatexpaths#", aggregate);
                        n.SetAttr ("aggregatenames#", columns[index].GetAttr ("columnname"));
                    }
                }

                // queryById gets idPart, which depends on the path chosen above: the raw item id,
                // the group id, the folder id, or "/" plus the id.
                n.SetAttr ("queryById", idPart);
                url.jO (BuildQueryString());
                n.SetAttr ("url", url.ToString ());
                n.SetAttr ("resultsSoFar", resultsSoFar);
                n.SetAttr ("limit", "" + limit);
                n.SetAttr ("requesttype", "GET");
                cki.uQ (new Fbr(), n);
            }
            else
                R (context);
        }
    }
}
